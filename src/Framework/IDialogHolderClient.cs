namespace SyriFen.Framework
{
	/// <summary>
	/// A control that wants to know which dialog holder holds the dialogs it opens.
	/// </summary>
	public interface IDialogHolderClient
	{
		void SetDialogHolder(DialogHolder dialogHolder);
	}
}
