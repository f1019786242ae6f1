using System;
using System.Windows.Forms;

namespace SyriFen.YA3.WebWindow
{
	/// <summary>
	/// Menu item for a visited address: it keeps the full address, while its text may be shortened.
	/// </summary>
	public class UrlMenuItem : MenuItem
	{
		private readonly string url;

		public UrlMenuItem(string url, string text, EventHandler onClick) : base(text, onClick)
		{
			this.url = url;
		}

		public string Url
		{
			get { return this.url; }
		}
	}
}
