// Stand-in for mshtml.IHTMLDOMNode (the Internet Explorer HTML document object model, Microsoft.mshtml). A node of the document tree.
namespace mshtml
{
	public interface IHTMLDOMNode
	{
		string nodeName { get; }
		object nodeValue { get; set; }
		IHTMLDOMNode parentNode { get; }
		object childNodes { get; }
		bool hasChildNodes();
		IHTMLDOMNode cloneNode(bool fDeep);
		IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
		IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild);
		IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
	}
}
