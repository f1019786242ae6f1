using System;

namespace SyriFen.YA3.WebWindow
{
	/// <summary>
	/// Carries the address of the page the browser has finished loading.
	/// </summary>
	public class DocumentCompleteEventArgs : EventArgs
	{
		private readonly string url;

		public DocumentCompleteEventArgs(string url)
		{
			this.url = url;
		}

		public string Url
		{
			get { return this.url; }
		}
	}
}
