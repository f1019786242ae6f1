// Stand-in for AddinExpress.SmartTag.ADXSmartTagActionEventArgs (Add-in Express smart tag framework). The term the action was invoked on.
using System;

namespace AddinExpress.SmartTag
{
	public class ADXSmartTagActionEventArgs : EventArgs
	{
		public ADXSmartTagActionEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}
}
