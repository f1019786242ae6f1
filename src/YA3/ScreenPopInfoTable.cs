using System;
using System.Collections;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	/// <summary>
	/// The ScreenPopInfo of each line, keyed by its extension.
	/// </summary>
	[Serializable]
	public class ScreenPopInfoTable : Hashtable
	{
		public ScreenPopInfoTable()
		{
		}

		protected ScreenPopInfoTable(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Gets the entry of an extension (a line with no settings yet gets the default ones), or
		/// sets it.
		/// </summary>
		public ScreenPopInfo this[string extension]
		{
			get
			{
				if (!base.ContainsKey(extension))
					base[extension] = new ScreenPopInfo(extension);
				return (ScreenPopInfo)base[extension];
			}
			set { base[extension] = value; }
		}

		/// <summary>
		/// Adds an entry under its own extension.
		/// </summary>
		public void Add(ScreenPopInfo info)
		{
			base.Add(info.Extension, info);
		}

		/// <summary>
		/// Whether the table holds an entry for the extension of info.
		/// </summary>
		public bool Contains(ScreenPopInfo info)
		{
			return info != null && info.Extension != null && base.ContainsKey(info.Extension);
		}

		public ScreenPopInfo[] GetAll()
		{
			ScreenPopInfo[] all = new ScreenPopInfo[Count];
			Values.CopyTo(all, 0);
			return all;
		}

		/// <summary>
		/// Copies the table and each of its entries.
		/// </summary>
		public new ScreenPopInfoTable Clone()
		{
			ScreenPopInfoTable copy = new ScreenPopInfoTable();
			foreach (ScreenPopInfo info in Values)
			{
				copy[info.Extension] = (ScreenPopInfo)info.Clone();
			}
			return copy;
		}
	}
}
