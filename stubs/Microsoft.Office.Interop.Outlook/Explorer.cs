// Stand-in for Microsoft.Office.Interop.Outlook.Explorer: the Outlook window whose selected items a
// drag or an action reads; Selection holds what a test or the host selects.
namespace Microsoft.Office.Interop.Outlook
{
	public class Explorer
	{
		private readonly Selection selection = new Selection();

		public Selection Selection
		{
			get { return selection; }
		}
	}
}
