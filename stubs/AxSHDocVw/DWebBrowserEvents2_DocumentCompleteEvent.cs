// Stand-in for AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent (the Windows Forms wrapper of the Internet Explorer browser control). The arguments of DocumentComplete.
namespace AxSHDocVw
{
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}
}
