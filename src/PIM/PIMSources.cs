/*
 * Static shortcuts to the singleton PIMSource of each source namespace. Each getter reads that
 * namespace's Instance on every call, and two of them are typed to their source-specific
 * interfaces.
 */
namespace SyriFen.PIM
{
	public sealed class PIMSources
	{
		private PIMSources() {}
		public static OutlookEx.IOutlookExPIMSource OutlookEx
		{
			get
			{
				return SyriFen.PIM.OutlookEx.PIMSource.Instance;
			}
		}
		public static IPIMSource WAB {
			get
			{
				return SyriFen.PIM.WAB.PIMSource.Instance;
			}
		}
        public static LotusNotes.ILotusNotesPIMSource LotusNotes
        {
            get
            {
                return SyriFen.PIM.LotusNotes.PIMSource.Instance;
            }
        }
        public static IPIMSource Act
        {
            get
            {
                return SyriFen.PIM.Act.PIMSource.Instance;
            }
        }
    }
}
