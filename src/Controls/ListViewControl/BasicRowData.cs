/*
 * A basic row with flags for selection, focus, multi-select exclusion and context menu state. It
 * has a generated primary key and placeholder label and data members.
 */
namespace SyriFen.Controls.ListViewControl
{
	public class BasicRowData : IRowData
	{
        public BasicRowData()
        {
            // Appends the static counter to the empty key and then increments it, so successive
            // instances get keys "0", "1", "2" and so on; all instances share the counter.
            this.primaryKey += PrimaryKeyId++;
        }

		public bool IsSelected
		{
			get{return isSelected;}
			set{isSelected = value;}
        }

        public string PrimaryKey
        {
            get{ return primaryKey; }
        }

        public virtual string Label
        {
            // Fixed text, and the setter discards its value, so a subclass must override Label to
            // show a real label.
            get{ return "No Label Yet";}
            set{}
        }

        bool isSelected = false;

		public bool IsFocused
		{
			get{return isFocused;}
			set{isFocused = value;}
		}

        bool isFocused = false;

        public object DragData
        {
            // The drag payload is the row itself, and the setter ignores its value.
            get{ return this; }
            set{ }
        }

        protected string primaryKey = "";
        static long PrimaryKeyId;

		public object Data
		{
			get{return this;}
			set{}
        }

        #region IRowData Members

        public bool ExcludeFromMultiSelect
        {
            get
            {
                return this.isExcluded;
            }
            set
            {
                this.isExcluded = value;
            }
        }

        bool isExcluded = false;

        #endregion

        #region IRowData Members

        public bool IsContextMenuShowing
        {
            get
            {
                return this.isContextMenuShowing;
            }
            set
            {
                this.isContextMenuShowing = value;
            }
        }

        bool isContextMenuShowing = false;
        protected object data;

        #endregion
    }
}
