// Stand-in for Microsoft.Office.Interop.Outlook.Items (Outlook automation): the items of a folder,
// walked with GetFirst/GetNext, filtered with Restrict, raising ItemAdd, ItemChange and ItemRemove.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
	public delegate void ItemsEvents_ItemRemoveEventHandler();

	public class Items : IEnumerable
	{
		private static readonly Regex Condition = new Regex(@"^\s*\[(\w+)\]\s*(<=|>=|<>|=|<|>)\s*'([^']*)'\s*$");

		private readonly MAPIFolder parent;
		private readonly List<object> items;
		private int position;

		public event ItemsEvents_ItemAddEventHandler ItemAdd;
		public event ItemsEvents_ItemChangeEventHandler ItemChange;
		public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

		internal Items(MAPIFolder parent) : this(parent, new List<object>())
		{
		}

		private Items(MAPIFolder parent, List<object> items)
		{
			this.parent = parent;
			this.items = items;
		}

		public MAPIFolder Parent
		{
			get { return parent; }
		}

		public int Count
		{
			get { lock (items) return items.Count; }
		}

		public bool IncludeRecurrences { get; set; }

		/// <summary>
		/// Puts an item (an AppointmentItem, say) into the folder and raises ItemAdd.
		/// </summary>
		public object Add(object Item)
		{
			AppointmentItem appointment = Item as AppointmentItem;
			if (appointment != null)
				appointment.Folder = this;
			lock (items) items.Add(Item);
			ItemsEvents_ItemAddEventHandler handler = ItemAdd;
			if (handler != null)
				handler(Item);
			return Item;
		}

		/// <summary>
		/// Removes the item at the 1-based index and raises ItemRemove.
		/// </summary>
		public void Remove(int Index)
		{
			lock (items) items.RemoveAt(Index - 1);
			ItemsEvents_ItemRemoveEventHandler handler = ItemRemove;
			if (handler != null)
				handler();
		}

		internal void OnItemChange(object item)
		{
			ItemsEvents_ItemChangeEventHandler handler = ItemChange;
			if (handler != null)
				handler(item);
		}

		public object GetFirst()
		{
			lock (items)
			{
				position = 0;
				return position < items.Count ? items[position] : null;
			}
		}

		public object GetNext()
		{
			lock (items)
			{
				position++;
				return position < items.Count ? items[position] : null;
			}
		}

		/// <summary>
		/// Keeps the items that meet a Jet filter of conditions "[Property] op 'value'" joined by "and"
		/// or "or" ("and" binds first); dates and numbers compare by value, other text without case.
		/// </summary>
		public Items Restrict(string Filter)
		{
			List<object> kept = new List<object>();
			lock (items)
			{
				foreach (object item in items)
				{
					if (Matches(item, Filter))
						kept.Add(item);
				}
			}
			return new Items(parent, kept);
		}

		private static bool Matches(object item, string filter)
		{
			foreach (string alternative in Regex.Split(filter, @"\s+or\s+", RegexOptions.IgnoreCase))
			{
				bool all = true;
				foreach (string condition in Regex.Split(alternative, @"\s+and\s+", RegexOptions.IgnoreCase))
				{
					if (!Meets(item, condition))
					{
						all = false;
						break;
					}
				}
				if (all)
					return true;
			}
			return false;
		}

		private static bool Meets(object item, string condition)
		{
			Match match = Condition.Match(condition);
			if (!match.Success)
				throw new COMException("Condition is not valid: " + condition);
			PropertyInfo property = item.GetType().GetProperty(match.Groups[1].Value);
			if (property == null)
				throw new COMException("The property \"" + match.Groups[1].Value + "\" is unknown.");
			object value = property.GetValue(item, null);
			string text = match.Groups[3].Value;
			int order;
			if (value is DateTime)
				order = ((DateTime)value).CompareTo(DateTime.Parse(text, CultureInfo.InvariantCulture));
			else if (value is Enum || value is int)
				order = Convert.ToInt32(value).CompareTo(Convert.ToInt32(text, CultureInfo.InvariantCulture));
			else
				order = string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
			switch (match.Groups[2].Value)
			{
				case "<": return order < 0;
				case ">": return order > 0;
				case "<=": return order <= 0;
				case ">=": return order >= 0;
				case "=": return order == 0;
				default: return order != 0;
			}
		}

		public IEnumerator GetEnumerator()
		{
			lock (items) return items.ToArray().GetEnumerator();
		}
	}
}
