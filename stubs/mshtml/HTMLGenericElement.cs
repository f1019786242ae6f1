// Stand-in for mshtml.HTMLGenericElement (the Internet Explorer HTML document object model, Microsoft.mshtml). An element node with its attributes, style and children.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace mshtml
{
	public class HTMLGenericElement : IHTMLDOMNode, IHTMLElement
	{
		private readonly List<IHTMLDOMNode> children = new List<IHTMLDOMNode>();
		private readonly Dictionary<string, object> attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly HTMLStyle elementStyle = new HTMLStyle();
		private readonly HTMLDocument owner;

		public HTMLGenericElement(HTMLDocument owner, string tagName)
		{
			this.owner = owner;
			this.tagName = tagName.ToUpperInvariant();
		}

		public string tagName { get; private set; }

		public string nodeName
		{
			get { return tagName; }
		}

		public object nodeValue
		{
			get { return null; }
			set { }
		}

		public IHTMLDOMNode parentNode { get; internal set; }

		public object childNodes
		{
			get { return new HTMLDOMChildrenCollection(children.ToArray()); }
		}

		public string id
		{
			get { return getAttribute("id", 0) as string; }
			set { setAttribute("id", value, 0); }
		}

		public string className
		{
			get { return getAttribute("class", 0) as string; }
			set { setAttribute("class", value, 0); }
		}

		public IHTMLStyle style
		{
			get { return elementStyle; }
		}

		public object document
		{
			get { return owner; }
		}

		public void setAttribute(string strAttributeName, object AttributeValue, int lFlags)
		{
			attributes[strAttributeName] = AttributeValue;
		}

		public object getAttribute(string strAttributeName, int lFlags)
		{
			object value;
			return attributes.TryGetValue(strAttributeName, out value) ? value : null;
		}

		public bool hasChildNodes()
		{
			return children.Count > 0;
		}

		public IHTMLDOMNode cloneNode(bool fDeep)
		{
			HTMLGenericElement clone = new HTMLGenericElement(owner, tagName);
			foreach (KeyValuePair<string, object> attribute in attributes)
				clone.attributes[attribute.Key] = attribute.Value;
			clone.elementStyle.color = elementStyle.color;
			clone.elementStyle.backgroundColor = elementStyle.backgroundColor;
			if (fDeep)
			{
				foreach (IHTMLDOMNode child in children)
					clone.appendChild(child.cloneNode(true));
			}
			return clone;
		}

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
		{
			return insertBefore(newChild, null);
		}

		/// <summary>
		/// Moves the node (out of its old parent) before refChild, or to the end when refChild is null.
		/// </summary>
		public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild)
		{
			if (newChild.parentNode != null)
				newChild.parentNode.removeChild(newChild);
			int index = refChild == null ? children.Count : children.IndexOf((IHTMLDOMNode)refChild);
			if (index < 0)
				throw new COMException("The reference node is not a child of this node.");
			children.Insert(index, newChild);
			SetParent(newChild, this);
			return newChild;
		}

		public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
		{
			if (!children.Remove(oldChild))
				throw new COMException("The node is not a child of this node.");
			SetParent(oldChild, null);
			return oldChild;
		}

		private static void SetParent(IHTMLDOMNode node, IHTMLDOMNode parent)
		{
			HTMLGenericElement element = node as HTMLGenericElement;
			if (element != null)
				element.parentNode = parent;
			HTMLDOMTextNode text = node as HTMLDOMTextNode;
			if (text != null)
				text.parentNode = parent;
		}
	}
}
