// Stand-in for mshtml.IHTMLDOMChildrenCollection (the Internet Explorer HTML document object model, Microsoft.mshtml). The children of a node when they were read.
using System.Collections;

namespace mshtml
{
	public interface IHTMLDOMChildrenCollection : IEnumerable
	{
		int length { get; }
		object item(int index);
	}
}
