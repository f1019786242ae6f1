/*
 * Feeds one container's contents table into RowEnumerator and lets RootFolder turn each row into a
 * typed item.
 */
namespace SyriFen.PIM.OutlookEx
{
	using MAPISharp;

	class ItemEnumerator : RowEnumerator
	{
		RootFolder Root;
		byte[] ContID;
		TagMap Map;

		public ItemEnumerator(RootFolder root, byte[] id)
		{
			Root = root;
			ContID = id;
		}

		protected override IMAPITable GetTable()
		{
			// This also fills Map for this table. Translate depends on Map, so it is valid only
			// after MoveNext has called GetTable.
			return Root.GetContentsTable(ContID, out Map);
		}

		protected override object Translate(MAPIRow row)
		{
			return Root.TranslateItem(row.Cells, Map);
		}

		protected override void Release(IMAPITable table)
		{
			Tools.Dispose(table);
		}
	}
}
