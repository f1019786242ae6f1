namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// One row of a list view: the object it shows plus the selection and focus flags the
	/// controller keeps in step with its SelectionManager. Rows are told apart by PrimaryKey.
	/// </summary>
	public interface IRowData
	{
		object Data { get; set; }

		bool IsSelected { get; set; }

		bool IsFocused { get; set; }

		string PrimaryKey { get; }

		string Label { get; set; }

		object DragData { get; set; }

		bool ExcludeFromMultiSelect { get; set; }

		bool IsContextMenuShowing { get; set; }
	}
}
