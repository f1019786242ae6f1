// Stand-in for mshtml.IHTMLElement (the Internet Explorer HTML document object model, Microsoft.mshtml). An element of the document.
namespace mshtml
{
	public interface IHTMLElement
	{
		string tagName { get; }
		string id { get; set; }
		string className { get; set; }
		IHTMLStyle style { get; }
		object document { get; }
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
		object getAttribute(string strAttributeName, int lFlags);
	}
}
