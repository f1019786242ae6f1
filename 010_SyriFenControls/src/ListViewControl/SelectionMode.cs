namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// How a list view's event monitor turns clicks and keys into selections.
	/// </summary>
	public enum SelectionMode
	{
		None,
		SingleSelection,
		MultiSelection
	}
}
