namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// How a list view's event monitor turns clicks and keys into selections. The first member is
	/// what a controller given no mode selects with (the quick conferences' list, whose Delete
	/// takes several rows); a list that must not select sets None.
	/// </summary>
	public enum SelectionMode
	{
		MultiSelection,
		SingleSelection,
		None
	}
}
