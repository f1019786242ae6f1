// Stand-in for mshtml.HTMLDOMTextNode (the Internet Explorer HTML document object model, Microsoft.mshtml). A text node.
using System.Runtime.InteropServices;

namespace mshtml
{
	public class HTMLDOMTextNode : IHTMLDOMNode
	{
		public HTMLDOMTextNode(string text)
		{
			nodeValue = text;
		}

		public string nodeName
		{
			get { return "#text"; }
		}

		public object nodeValue { get; set; }

		public IHTMLDOMNode parentNode { get; internal set; }

		public object childNodes
		{
			get { return new HTMLDOMChildrenCollection(new IHTMLDOMNode[0]); }
		}

		public bool hasChildNodes()
		{
			return false;
		}

		public IHTMLDOMNode cloneNode(bool fDeep)
		{
			return new HTMLDOMTextNode(nodeValue as string);
		}

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
		{
			throw new COMException("A text node has no children.");
		}

		public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild)
		{
			throw new COMException("A text node has no children.");
		}

		public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
		{
			throw new COMException("A text node has no children.");
		}
	}
}
