// Stand-in for mshtml.HTMLDOMChildrenCollection (the Internet Explorer HTML document object model, Microsoft.mshtml). The children of a node when they were read.
using System.Collections;

namespace mshtml
{
	public class HTMLDOMChildrenCollection : IHTMLDOMChildrenCollection
	{
		private readonly IHTMLDOMNode[] nodes;

		public HTMLDOMChildrenCollection(IHTMLDOMNode[] nodes)
		{
			this.nodes = nodes;
		}

		public int length
		{
			get { return nodes.Length; }
		}

		public object item(int index)
		{
			return nodes[index];
		}

		public IEnumerator GetEnumerator()
		{
			return nodes.GetEnumerator();
		}
	}
}
