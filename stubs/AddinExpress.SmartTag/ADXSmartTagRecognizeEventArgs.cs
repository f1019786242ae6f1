// Stand-in for AddinExpress.SmartTag.ADXSmartTagRecognizeEventArgs (Add-in Express smart tag framework). The text to scan; CommitProc reports a term (1-based start) to Word.
using System;
using Add_inExpress.Microsoft_Word_XP.SmartTags;

namespace AddinExpress.SmartTag
{
	public class ADXSmartTagRecognizeEventArgs : EventArgs
	{
		private readonly string smartTagName;
		private readonly ISmartTagRecognizerSite site;

		public ADXSmartTagRecognizeEventArgs(string text, string smartTagName, ISmartTagRecognizerSite site)
		{
			Text = text;
			this.smartTagName = smartTagName;
			this.site = site;
		}

		public string Text { get; private set; }

		public void CommitProc(int start, int length)
		{
			site.CommitSmartTag(smartTagName, start, length);
		}
	}
}
