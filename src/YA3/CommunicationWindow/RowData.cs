/*
 * Wraps a CommRowData in the list view's IRowData interface. Only the data, Label and
 * IsContextMenuShowing hold state; the selection, focus, multi-select and drag members are fixed.
 */
using System;
using System.Windows.Forms;

using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3.CommunicationWindow
{
	public class RowData				:	SyriFen.Controls.ListViewControl.IRowData
	{
		private CommRowData	data;
		private bool isContextMenuShowing;
		private string label = string.Empty;

		public RowData(CommRowData data)
		{
			this.data		= data;
		}

		public object Data
		{
			get { return this.data; }
			set 
			{ 
				// Null also fails the is test, so this setter rejects it even though the
				// constructor accepts null.
				if(!(value is CommRowData))
				{
					throw new ArgumentException("value must be of type CommRowData");
				}
				this.data = value as CommRowData; 
			}
		}

		public bool IsSelected
		{
			// These getters return constants and the setters discard the value, so a row never
			// reports being selected, focused, excluded or carrying drag data.
			get { return false; }
			set { }
		}

		public string PrimaryKey
		{
			// Derived from this instance's hash code, not from the wrapped data.
			get { return this.GetHashCode().ToString(); }
		}

		public bool IsFocused
		{
			get { return false; }
			set {  }
		}

		public bool ExcludeFromMultiSelect
		{
			get { return false; }
			set { }
		}

		public string Label
		{
			get { return this.label; }
			set { this.label = value; }
		}

		public object DragData
		{
			get { return null;  }
			set { }
		}

		public bool IsContextMenuShowing
		{
			get { return isContextMenuShowing; }
			set { isContextMenuShowing = value; }
		}
	}
}
