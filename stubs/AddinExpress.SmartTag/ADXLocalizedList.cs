// Stand-in for AddinExpress.SmartTag.ADXLocalizedList (Add-in Express smart tag framework). Texts by locale ID.
using System.Collections.Generic;

namespace AddinExpress.SmartTag
{
	public class ADXLocalizedList
	{
		private readonly Dictionary<int, string> texts = new Dictionary<int, string>();

		public void Add(int localeID, string text)
		{
			texts[localeID] = text;
		}

		public string this[int localeID]
		{
			get
			{
				string text;
				return texts.TryGetValue(localeID, out text) ? text : null;
			}
			set { texts[localeID] = value; }
		}
	}
}
