/*
 * Feeds one container's hierarchy table from RootFolder into RowEnumerator, turning each row into
 * a Folder and disposing the table when released.
 */
namespace SyriFen.PIM.OutlookEx
{
	using MAPISharp;

	class FolderEnumerator : RowEnumerator
	{
		RootFolder Root;
		byte[] ContID;

		public FolderEnumerator(RootFolder root, byte[] id)
		{
			Root = root;
			ContID = id;
		}

		protected override IMAPITable GetTable()
		{
			return Root.GetHierarchyTable(ContID);
		}

		protected override object Translate(MAPIRow row)
		{
			// The cells are sorted in place, as the base Translate also does, before Folder looks
			// its properties up in them.
			Tools.Sort(row.Cells);
			return new Folder(Root, row.Cells);
		}

		protected override void Release(IMAPITable table)
		{
			Tools.Dispose(table);
		}
	}
}
