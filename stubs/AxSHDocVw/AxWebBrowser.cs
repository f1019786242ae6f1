// Stand-in for AxSHDocVw.AxWebBrowser (the Windows Forms wrapper of the Internet Explorer browser control). It hosts the SHDocVw.WebBrowser stand-in, which does the browsing, and shows the text of each page it loads.
// Mono's AxHost can create no window (its CreateHandle throws), so the control creates none and shows the page in a
// read-only text box that it keeps over itself in its parent; ProcessMnemonic, which Mono's AxHost leaves
// unimplemented and a parent's key handling reaches, answers as a control without mnemonics does.
using System;
using System.Text;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class AxWebBrowser : AxHost
	{
		private readonly SHDocVw.WebBrowser ocx = new SHDocVw.WebBrowser();
		private readonly TextBox page = new TextBox();

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser() : base("8856f961-340a-11d0-a96b-00c04fd705a2")
		{
			ocx.DocumentComplete += new SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentComplete);
			page.Multiline = true;
			page.ReadOnly = true;
			page.ScrollBars = ScrollBars.Vertical;
		}

		protected override void CreateHandle()
		{
		}

		protected override bool ProcessMnemonic(char charCode)
		{
			return false;
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent != null)
			{
				Parent.Controls.Add(page);
				page.BringToFront();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			page.Bounds = Bounds;
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			page.Bounds = Bounds;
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
			StringBuilder text = new StringBuilder();
			AppendText(((mshtml.IHTMLDocument2)ocx.Document).body as mshtml.IHTMLDOMNode, text);
			page.Text = text.ToString().Trim();
			DWebBrowserEvents2_DocumentCompleteEventHandler handler = DocumentComplete;
			if (handler != null)
				handler(this, new DWebBrowserEvents2_DocumentCompleteEvent(pDisp, URL));
		}

		/// <summary>
		/// The text of the node's text nodes, one line per text run.
		/// </summary>
		private static void AppendText(mshtml.IHTMLDOMNode node, StringBuilder text)
		{
			if (node == null)
				return;
			if (node.nodeName == "#text")
			{
				string run = ((node.nodeValue as string) ?? string.Empty).Trim();
				if (run.Length > 0)
					text.Append(System.Net.WebUtility.HtmlDecode(run)).Append(Environment.NewLine);
				return;
			}
			foreach (mshtml.IHTMLDOMNode child in (mshtml.IHTMLDOMChildrenCollection)node.childNodes)
				AppendText(child, text);
		}
	}
}
