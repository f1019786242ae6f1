// Stand-in for AxSHDocVw.AxWebBrowser (the Windows Forms wrapper of the Internet Explorer browser control). It hosts the SHDocVw.WebBrowser stand-in, which does the browsing, and shows the text of each page it loads.
// Mono's AxHost can create no window (its CreateHandle throws), so the control creates none and shows the page in a
// scrolling link label that it keeps over itself in its parent, its links as links; a click on one goes to the page
// it names. ProcessMnemonic, which Mono's AxHost leaves unimplemented and a parent's key handling reaches, answers
// as a control without mnemonics does. As Internet Explorer does, the page hands each key pressed in it
// (TranslateAccelerator) and its right click (ShowContextMenu) to the host's IDocHostUIHandler first. Internet
// Explorer finds that handler on the client site the host gives it; Mono's AxHost hands the host no control object to
// give it to, so the host is the control that holds the browser and has the handler, matched by the interface's id
// as COM matches it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class AxWebBrowser : AxHost
	{
		private readonly SHDocVw.WebBrowser ocx = new SHDocVw.WebBrowser();
		private static readonly Guid DocHostUIHandler = new Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a");
		private readonly Panel page = new Panel();
		private readonly LinkLabel text = new LinkLabel();
		private static readonly FieldInfo focusedLink = typeof(LinkLabel).GetField("focused_index", BindingFlags.NonPublic | BindingFlags.Instance);

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser() : base("8856f961-340a-11d0-a96b-00c04fd705a2")
		{
			ocx.DocumentComplete += new SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentComplete);
			page.AutoScroll = true;
			page.BackColor = SystemColors.Window;
			page.Controls.Add(text);
			text.AutoSize = true;
			text.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);
			text.KeyDown += new KeyEventHandler(OnPageKeyDown);
			foreach (Control view in new Control[] { page, text })
			{
				view.MouseDown += new MouseEventHandler(OnPageMouseDown);
				view.MouseUp += new MouseEventHandler(OnPageMouseUp);
			}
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
			StringBuilder content = new StringBuilder();
			List<LinkLabel.Link> links = new List<LinkLabel.Link>();
			AppendText(((mshtml.IHTMLDocument2)ocx.Document).body as mshtml.IHTMLDOMNode, content, links);
			// Mono's LinkLabel keeps the index of its focused link when its links are replaced and reads the new
			// links with it (losing the focus after a page with fewer links threw), so the new page has none focused.
			if (focusedLink != null)
				focusedLink.SetValue(text, -1);
			text.Text = content.ToString();
			text.Links.Clear();
			foreach (LinkLabel.Link link in links)
				text.Links.Add(link);
			DWebBrowserEvents2_DocumentCompleteEventHandler handler = DocumentComplete;
			if (handler != null)
				handler(this, new DWebBrowserEvents2_DocumentCompleteEvent(pDisp, URL));
		}

		/// <summary>
		/// The text of the node's text nodes, one line per text run; the text of a link (A with an href)
		/// is a link to the address it names.
		/// </summary>
		private static void AppendText(mshtml.IHTMLDOMNode node, StringBuilder text, List<LinkLabel.Link> links)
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
			int start = text.Length;
			foreach (mshtml.IHTMLDOMNode child in (mshtml.IHTMLDOMChildrenCollection)node.childNodes)
				AppendText(child, text, links);
			string href = node.nodeName == "A" ? ((mshtml.IHTMLElement)node).getAttribute("href", 0) as string : null;
			if (href != null && text.Length > start)
				links.Add(new LinkLabel.Link(start, text.Length - Environment.NewLine.Length - start, href));
		}

		/// <summary>
		/// A link goes to the page it names, read from the address of the page it is on.
		/// </summary>
		private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string href = (string)e.Link.LinkData;
			Uri here;
			Uri target;
			if (Uri.TryCreate(LocationURL, UriKind.Absolute, out here) && Uri.TryCreate(here, href, out target))
				href = target.ToString();
			object none = null;
			Navigate(href, ref none, ref none, ref none, ref none);
		}

		private void OnPageMouseDown(object sender, MouseEventArgs e)
		{
			text.Focus();
		}

		/// <summary>
		/// A right click asks the host for its context menu (CONTEXT_MENU_DEFAULT, at the screen point).
		/// </summary>
		private void OnPageMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			Point at = ((Control)sender).PointToScreen(e.Location);
			CallHost("ShowContextMenu", 0, HostValue("ShowContextMenu", 1, "x", at.X, "y", at.Y), null, null);
		}

		/// <summary>
		/// A key pressed in the page goes to the host first as its WM_KEYDOWN; S_OK (0) says the host
		/// took it, and the page drops it.
		/// </summary>
		private void OnPageKeyDown(object sender, KeyEventArgs e)
		{
			object message = HostValue("TranslateAccelerator", 0, "hwnd", text.Handle, "message", 0x0100, "wParam", (IntPtr)(int)e.KeyCode);
			if (CallHost("TranslateAccelerator", message, Guid.Empty, 0) == 0)
				e.SuppressKeyPress = e.Handled = true;
		}

		/// <summary>
		/// The host's IDocHostUIHandler member of that name, or null when no control holding the browser
		/// has the handler.
		/// </summary>
		private MethodInfo HostMethod(string name, out object host)
		{
			for (Control holder = Parent; holder != null; holder = holder.Parent)
			{
				foreach (Type handler in holder.GetType().GetInterfaces())
				{
					if (handler.GUID == DocHostUIHandler)
					{
						host = holder;
						return handler.GetMethod(name);
					}
				}
			}
			host = null;
			return null;
		}

		/// <summary>
		/// A new value of the type the host's member takes as that parameter, with the named fields set.
		/// </summary>
		private object HostValue(string name, int parameter, params object[] fields)
		{
			object host;
			MethodInfo method = HostMethod(name, out host);
			if (method == null)
				return null;
			object value = Activator.CreateInstance(method.GetParameters()[parameter].ParameterType);
			for (int i = 0; i < fields.Length; i += 2)
				value.GetType().GetField((string)fields[i]).SetValue(value, fields[i + 1]);
			return value;
		}

		/// <summary>
		/// Calls the host's handler; S_FALSE (1), "not handled", when there is none.
		/// </summary>
		private int CallHost(string name, params object[] arguments)
		{
			object host;
			MethodInfo method = HostMethod(name, out host);
			return method == null ? 1 : (int)method.Invoke(host, arguments);
		}
	}
}
