// Stand-in for SHDocVw.WebBrowser (Microsoft Internet Controls, the Internet Explorer browser object). There is no network or renderer here: a page comes from Pages (URL to HTML text, filled by a test or the host) or from a local file, is built into an mshtml.HTMLDocument, and DownloadComplete and DocumentComplete are raised as Internet Explorer raises them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);
	public delegate void DWebBrowserEvents2_DownloadCompleteEventHandler();

	public class WebBrowser : IWebBrowser2
	{
		/// <summary>
		/// The pages of the web as URL and HTML text.
		/// </summary>
		public static readonly Dictionary<string, string> Pages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private readonly List<string> history = new List<string>();
		private int current = -1;
		private mshtml.HTMLDocument document;

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_DownloadCompleteEventHandler DownloadComplete;

		public string LocationURL
		{
			get { return document == null ? string.Empty : document.url; }
		}

		public string LocationName
		{
			get { return document == null ? string.Empty : (document.title.Length > 0 ? document.title : document.url); }
		}

		public object Document
		{
			get { return document; }
		}

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			if (current < history.Count - 1)
				history.RemoveRange(current + 1, history.Count - current - 1);
			history.Add(URL);
			current = history.Count - 1;
			Load(URL);
		}

		public void GoBack()
		{
			if (current <= 0)
				throw new COMException("Unspecified error", unchecked((int)0x80004005));
			current--;
			Load(history[current]);
		}

		public void GoForward()
		{
			if (current >= history.Count - 1)
				throw new COMException("Unspecified error", unchecked((int)0x80004005));
			current++;
			Load(history[current]);
		}

		public void Refresh()
		{
			if (current >= 0)
				Load(history[current]);
		}

		public void Refresh2(ref object Level)
		{
			Refresh();
		}

		private void Load(string url)
		{
			string html;
			lock (Pages)
			{
				if (!Pages.TryGetValue(url, out html))
					html = null;
			}
			if (html == null)
			{
				Uri uri;
				string path = Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : url;
				html = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
			}
			document = new mshtml.HTMLDocument(url, html);
			DWebBrowserEvents2_DownloadCompleteEventHandler download = DownloadComplete;
			if (download != null)
				download();
			DWebBrowserEvents2_DocumentCompleteEventHandler complete = DocumentComplete;
			if (complete != null)
			{
				object location = url;
				complete(this, ref location);
			}
		}
	}
}
