/*
 * Event arguments that expose the row control given at construction as read-only.
 */
namespace SyriFen.Controls.ListViewControl
{
	public class ListViewRowEventArgs
	{
        private IRowControl rowControl;

        public IRowControl RowControl
        {
            get { return rowControl; }
        }

        public ListViewRowEventArgs(IRowControl row)
		{
			rowControl = row;
		}
	}
}
