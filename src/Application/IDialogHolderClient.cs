namespace SyriFen.Application
{
	/// <summary>
	/// interface for any control who wants to know which dialog holds it
	/// </summary>
	public interface IDialogHolderClient
	{
		/// <summary>
		/// Called so a hosted control can learn which dialog holder contains it.
		/// </summary>
		void SetDialogHolder(DialogHolder dialogHolder);
	}
}
