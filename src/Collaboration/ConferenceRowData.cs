/*
 * Wraps a copy of one collaboration's settings as a list-view row, adding the selection, focus,
 * context-menu and label state the list needs; Data returns the object itself, and dragging a row
 * carries its join URL.
 */
namespace SyriFen.Collaboration
{
	using SyriFen.Controls.ListViewControl;

	public class ConferenceRowData : SyriFen.Collaboration.CollaborationSettings, IRowData
	{
		bool isSelected;
		bool isFocused;
		private string label = "";
		bool isContextMenuShowing;

		public ConferenceRowData( SyriFen.Collaboration.CollaborationSettings cs )
			: base( cs )
		{
		}

		#region IRowData Members

		public object Data
		{
			get
			{
				return this;
			}
			set
			{

			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				isSelected = value;
			}
		}

		/// <summary>
		/// The key is the object's hash code as text, and the controller's GetRowFromId matches ids
		/// against it.
		/// </summary>
		public string PrimaryKey
		{
			get
			{
				return GetHashCode().ToString();
			}
		}

		public bool IsFocused
		{
			get
			{
				return isFocused;
			}
			set
			{
				isFocused = value;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		/// <summary>
		/// The drag payload is the JoinCollabURL, and the setter ignores assignments.
		/// </summary>
		public object DragData
		{
			get
			{
				return JoinCollabURL;
			}
			set
			{

			}
		}

		public bool ExcludeFromMultiSelect
		{
			get
			{
				return false;
			}
			set
			{

			}
		}

		public bool IsContextMenuShowing
		{
			get
			{
				return isContextMenuShowing;
			}
			set
			{
				isContextMenuShowing = value;
			}
		}

		#endregion
	}
}
