// Stand-in for AxSHDocVw.AxWebBrowser (the Windows Forms wrapper of the Internet Explorer browser control). It hosts the SHDocVw.WebBrowser stand-in, which does the browsing. Mono's AxHost cannot create an ActiveX window, so the control creates no window of its own.
using System;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class AxWebBrowser : AxHost
	{
		private readonly SHDocVw.WebBrowser ocx = new SHDocVw.WebBrowser();

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser() : base("8856f961-340a-11d0-a96b-00c04fd705a2")
		{
			ocx.DocumentComplete += new SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentComplete);
		}

		protected override void CreateHandle()
		{
		}

		public string LocationURL
		{
			get { return ocx.LocationURL; }
		}

		public string LocationName
		{
			get { return ocx.LocationName; }
		}

		public object Document
		{
			get { return ocx.Document; }
		}

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			ocx.Navigate(URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
		}

		public void GoBack()
		{
			ocx.GoBack();
		}

		public void GoForward()
		{
			ocx.GoForward();
		}

		public override void Refresh()
		{
			ocx.Refresh();
		}

		public void Refresh2(ref object Level)
		{
			ocx.Refresh2(ref Level);
		}

		private void OnDocumentComplete(object pDisp, ref object URL)
		{
			DWebBrowserEvents2_DocumentCompleteEventHandler handler = DocumentComplete;
			if (handler != null)
				handler(this, new DWebBrowserEvents2_DocumentCompleteEvent(pDisp, URL));
		}
	}
}
