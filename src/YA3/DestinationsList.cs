using System;
using System.Collections;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	/// <summary>
	/// The destinations calls may be forwarded to, kept in name order by the callers.
	/// </summary>
	[Serializable]
	public class DestinationsList : ArrayList
	{
		public DestinationsList() {}
		public DestinationsList(ICollection c) : base(c) {}

		/// <summary>
		/// Gets the first destination with the given name, or null.
		/// </summary>
		public Destination GetDestinationByName(string name)
		{
			foreach (Destination d in this)
			{
				if (d != null && d.Name == name)
					return d;
			}
			return null;
		}
	}
}
