using Elderix;
using mshtml;
using Xunit;

namespace YA.Tests
{
	public class BrowserHelperTests
	{
		[Fact]
		public void APhoneNumberOnALoadedPageBecomesADialFromYaLink()
		{
			const string url = "http://example.test/contact";
			SHDocVw.WebBrowser.Pages[url] = "<html><body><p>Call us on 555-123-4567 today.</p></body></html>";
			SHDocVw.WebBrowser browser = new SHDocVw.WebBrowser();
			DialBHO helper = new DialBHO();
			helper.SetSite(browser);
			try
			{
				object none = null;
				browser.Navigate(url, ref none, ref none, ref none, ref none);

				IHTMLDOMNode paragraph = (IHTMLDOMNode)((IHTMLDOMChildrenCollection)((IHTMLDOMNode)((IHTMLDocument2)browser.Document).body).childNodes).item(0);
				IHTMLDOMChildrenCollection parts = (IHTMLDOMChildrenCollection)paragraph.childNodes;
				Assert.Equal(3, parts.length);
				Assert.Equal("Call us on ", ((IHTMLDOMNode)parts.item(0)).nodeValue);
				IHTMLElement link = (IHTMLElement)parts.item(1);
				Assert.Equal("A", link.tagName);
				Assert.StartsWith("dialfromya:", ((string)link.getAttribute("href", 0)).ToLowerInvariant());
				Assert.Contains("555-123-4567", (string)link.getAttribute("href", 0));
				Assert.Equal(" today.", ((IHTMLDOMNode)parts.item(2)).nodeValue);
			}
			finally
			{
				helper.SetSite(null);
				SHDocVw.WebBrowser.Pages.Remove(url);
			}
		}
	}
}
