namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// Raised by a list view when it creates (RowAdded) or drops (RowRemoved) a row control.
	/// </summary>
	public delegate void ListViewRowEventHandler(object sender, ListViewRowEventArgs e);
}
