// Stand-in for mshtml.HTMLStyle (the Internet Explorer HTML document object model, Microsoft.mshtml). The inline style of an element.
namespace mshtml
{
	public class HTMLStyle : IHTMLStyle
	{
		public object color { get; set; }

		public object backgroundColor { get; set; }
	}
}
