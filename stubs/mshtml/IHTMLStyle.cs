// Stand-in for mshtml.IHTMLStyle (the Internet Explorer HTML document object model, Microsoft.mshtml). The inline style of an element.
namespace mshtml
{
	public interface IHTMLStyle
	{
		object color { get; set; }
		object backgroundColor { get; set; }
	}
}
