// Stand-in for Domino.NotesDocument (the Lotus Notes/Domino COM classes, Interop.Domino). Its items are plain name/value pairs.
using System;
using System.Collections.Generic;

namespace Domino
{
	public class NotesDocument : IDocument
	{
		private readonly List<NotesItem> items = new List<NotesItem>();
		private readonly NotesDatabase parent;

		public NotesDocument(NotesDatabase parent)
		{
			this.parent = parent;
			UniversalID = Guid.NewGuid().ToString("N").ToUpperInvariant();
		}

		public string UniversalID { get; internal set; }

		public string NotesURL
		{
			get { return parent.NotesURL + "/0/" + UniversalID + "?OpenDocument"; }
		}

		public bool HasItem(string ItemName)
		{
			return GetFirstItem(ItemName) != null;
		}

		public NotesItem GetFirstItem(string Name)
		{
			lock (items)
			{
				foreach (NotesItem item in items)
				{
					if (string.Equals(item.Name, Name, StringComparison.OrdinalIgnoreCase))
						return item;
				}
			}
			return null;
		}

		/// <summary>
		/// The item's values as an array; an empty array for a missing item, as Notes gives.
		/// </summary>
		public object GetItemValue(string ItemName)
		{
			NotesItem item = GetFirstItem(ItemName);
			return item != null ? item.Values : new object[0];
		}

		/// <summary>
		/// Sets the item to the value (an array sets several values), creating it if needed.
		/// </summary>
		public NotesItem ReplaceItemValue(string ItemName, object Value)
		{
			NotesItem item = GetFirstItem(ItemName);
			if (item == null)
			{
				item = new NotesItem(ItemName);
				lock (items) items.Add(item);
			}
			item.Values = Value is Array ? Value : new object[] { Value };
			return item;
		}

		public NotesRichTextItem CreateRichTextItem(string Name)
		{
			NotesRichTextItem item = new NotesRichTextItem(Name);
			lock (items) items.Add(item);
			return item;
		}
	}
}
