using MAPISharp;

namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// This fetches all the items of a container keeping a handle to the results.
	/// </summary>
	internal class ItemEnumerator : RowEnumerator
	{
		public ItemEnumerator(PIMSource source, IMAPIContainer cont)
		{
			this.source = source;
			this.cont = cont;
		}

		/// <summary>
		/// Each enumeration opens its own table limited to the entry id column, so Translate can
		/// read cell 0.
		/// </summary>
		protected override IMAPITable GetTable()
		{
			IMAPITable itable = cont.GetContentsTable();
			itable.SetColumns(new int[] { MAPITag.PR_ENTRYID });
			return itable;
		}

		protected override object Translate(MAPIRow row)
		{
			byte[] entryid = (byte[]) row.Cells[0].Value;
			return source.GetObject(entryid);
		}

		/// <summary>
		/// Disposes the per-enumeration table opened in GetTable.
		/// </summary>
		protected override void Release(IMAPITable table)
		{
			Tools.Dispose(table);
		}

		private PIMSource source;
		private IMAPIContainer cont;
	}
}
