/*
 * Groups items by the source part of their IDs. Each Partition holds the items of one source and
 * carries that source's root ID.
 */
using System;
using System.Collections;

namespace SyriFen.PIM
{
	public class Partition
	{
		readonly string name;
		readonly string id;
		readonly ArrayList items;

        private Partition(string name, int capacity)
		{
			this.name = name;
			id = PIMID.BuildID(name, "");
			items = new ArrayList(capacity);
		}

		public string Name
		{
			get
			{
				return name;
			}
		}
		public string ID
		{
			get
			{
				return id;
			}
		}
		public ICollection Items
		{
			get
			{
				return items;
			}
		}
		public static Partition[] Create(string[] ids, Array items)
		{
			if (ids == null)
			{
				throw new ArgumentNullException("ids");
			}
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			// Unroll
			string[] names = new string[ids.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				string id = ids[ i ];
				if (id != null)
				{
					string source, key;
					PIMID.ParseID(id, out source, out key);
					names[ i ] = source;
				}
			}
			// Sort
			Array.Sort(names, items);

			// Partition
			ArrayList queue = new ArrayList();
			Partition current = null;
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[ i ];
				object item = items.GetValue(i);
				if (name != null)
				{
					if (current == null || current.name != name)
					{
						int j;
						for (j = i; j < names.Length && names[ j ] == name; j++);
						current = new Partition(name, j - i);
						queue.Add(current);
					}
					current.items.Add(item);
				}
			}
			return (Partition[])queue.ToArray(typeof(Partition));
		}
	}
}
