// Stand-in for mshtml.IHTMLDocument2 (the Internet Explorer HTML document object model, Microsoft.mshtml). A browser document as plain node objects (see HTMLDocument).
namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLElement body { get; }
		string title { get; }
		string url { get; }
		IHTMLElement createElement(string eTag);
	}
}
