using System;
using System.Collections;
using SyriFen.YA3;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for CallerList.
	/// </summary>
	[Serializable]
	public class CallerList : ArrayList
	{
		public CallerList() {}
		public CallerList(ICollection c) : base(c) {}

		/// <summary>
		/// Generates a copy of the current CallerList.
		/// </summary>
		/// <returns>A copy of this CallerList.</returns>
		public CallerList Copy()
		{
			CallerList copyOfList = new CallerList();
			foreach(Caller item in this)
			{
				copyOfList.Add(item.GetCopy());
			}
			return copyOfList;
		}

		public bool CopyIsEqual(CallerList copy)
		{
			if (copy == null)
				return false;
			// Order-sensitive comparison, element by element.
			if (this.Count != copy.Count)
				return false;
			for (int i=0; i < Count; i++)
			{
				if (!this[i].Equals(copy[i]))
					return false;
			}
			return true;
		}	
	}
}
