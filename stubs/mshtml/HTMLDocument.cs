// Stand-in for mshtml.HTMLDocument (the Internet Explorer HTML document object model, Microsoft.mshtml). A document built from HTML text or by a test with createElement/appendChild.
using System.Text.RegularExpressions;

namespace mshtml
{
	public class HTMLDocument : IHTMLDocument2
	{
		private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][\w:-]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline);
		private static readonly Regex Attribute = new Regex(@"([\w:-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
		private static readonly string[] EmptyElements = { "AREA", "BASE", "BR", "COL", "HR", "IMG", "INPUT", "LINK", "META", "PARAM" };

		private readonly HTMLGenericElement root;
		private HTMLGenericElement bodyElement;

		public HTMLDocument() : this(string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Builds the tree of the HTML text (tags, attributes and text; comments are dropped); a
		/// BODY is added when the text has none.
		/// </summary>
		public HTMLDocument(string url, string html)
		{
			this.url = url;
			root = new HTMLGenericElement(this, "HTML");
			HTMLGenericElement current = root;
			foreach (Match token in Token.Matches(html ?? string.Empty))
			{
				if (token.Value.StartsWith("<!--"))
					continue;
				if (!token.Groups[2].Success)
				{
					current.appendChild(new HTMLDOMTextNode(token.Value));
					continue;
				}
				string tag = token.Groups[2].Value.ToUpperInvariant();
				if (token.Groups[1].Value == "/")
				{
					for (HTMLGenericElement open = current; open != root; open = (HTMLGenericElement)open.parentNode)
					{
						if (open.tagName == tag)
						{
							current = (HTMLGenericElement)open.parentNode;
							break;
						}
					}
					continue;
				}
				if (tag == "HTML")
					continue;
				HTMLGenericElement element = new HTMLGenericElement(this, tag);
				foreach (Match attribute in Attribute.Matches(token.Groups[3].Value))
				{
					string value = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value;
					element.setAttribute(attribute.Groups[1].Value, value, 0);
				}
				current.appendChild(element);
				if (tag == "BODY" && bodyElement == null)
					bodyElement = element;
				if (System.Array.IndexOf(EmptyElements, tag) < 0 && !token.Groups[3].Value.EndsWith("/"))
					current = element;
			}
			if (bodyElement == null)
			{
				bodyElement = new HTMLGenericElement(this, "BODY");
				root.appendChild(bodyElement);
			}
			title = FindTitle(root) ?? string.Empty;
		}

		public string url { get; private set; }

		public string title { get; private set; }

		public IHTMLElement body
		{
			get { return bodyElement; }
		}

		public IHTMLDOMNode documentElement
		{
			get { return root; }
		}

		/// <summary>
		/// Takes a tag name or, as Internet Explorer does, a tag such as "&lt;a&gt;&lt;/a&gt;".
		/// </summary>
		public IHTMLElement createElement(string eTag)
		{
			Match tag = Regex.Match(eTag, @"^\s*<?\s*([a-zA-Z][\w:-]*)");
			return new HTMLGenericElement(this, tag.Groups[1].Value);
		}

		private static string FindTitle(IHTMLDOMNode node)
		{
			if (node.nodeName == "TITLE")
			{
				string text = string.Empty;
				foreach (IHTMLDOMNode child in (IHTMLDOMChildrenCollection)node.childNodes)
					text += child.nodeValue as string;
				return text.Trim();
			}
			foreach (IHTMLDOMNode child in (IHTMLDOMChildrenCollection)node.childNodes)
			{
				string found = FindTitle(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
