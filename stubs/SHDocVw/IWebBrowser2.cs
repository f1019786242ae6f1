// Stand-in for SHDocVw.IWebBrowser2 (Microsoft Internet Controls, the Internet Explorer browser object). The browser's navigation and its document.
namespace SHDocVw
{
	public interface IWebBrowser2
	{
		string LocationURL { get; }
		string LocationName { get; }
		object Document { get; }
		void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
		void GoBack();
		void GoForward();
		void Refresh();
		void Refresh2(ref object Level);
	}
}
