using System;
using System.Collections;

namespace SyriFen.YA3
{
	/// <summary>
	/// A collection of ForwardProfiles.
	/// </summary>
	[Serializable]
	public class ForwardProfileList : ArrayList
	{
		public ForwardProfileList() {}
		public ForwardProfileList(ICollection c) : base(c) {}

		/// <summary>
		/// This checks the list for any profiles with the name that is given
		/// </summary>
		/// <param name="name">The name to search for.</param>
		/// <returns>The ForwardProfile object whose name is the same.</returns>
		public ForwardProfile GetProfileWithName(string name) 
		{
			foreach(ForwardProfile profile in this)
			{
				// Exact, case-sensitive match that returns the first hit, while
				// CountProfilesWithName ignores case.
				if (profile.Name.Equals(name))
					return profile;
			}
			return null;
		}

		/// <summary>
		/// This method checks how many profiles exist with a given name.
		/// </summary>
		/// <param name="name">The name to search for.</param>
		/// <returns></returns>
		public int CountProfilesWithName(string name)
		{
			int num = 0;
			// Case-insensitive with the current culture, so "Meeting" and "meeting" are counted as
			// the same name.
			string localName = name.ToLower();
			foreach(ForwardProfile profile in this)
			{
				if (profile.Name.ToLower().Equals(localName))
					num++;
			}
			return num;
		}

		/// <summary>
		/// Generates a copy of the current ForwardProfileList.
		/// </summary>
		/// <returns>A copy of this ForwardProfileList.</returns>
		public ForwardProfileList Copy()
		{
			ForwardProfileList copyOfList = new ForwardProfileList();
			foreach(ForwardProfile item in this)
			{
				// Each element is copied through GetCopy, so the policy lists are independent but
				// destinations stay shared.
				copyOfList.Add(item.GetCopy());
			}
			return copyOfList;
		}

		/// <summary>
		/// This returns a value indicating whether the copy passed in equals the 
		/// current ForwardProfileList.
		/// </summary>
		/// <param name="copy"></param>
		/// <returns></returns>
		public bool CopyIsEqual(ForwardProfileList copy)
		{
			if (copy == null)
				return false;
			// Order-sensitive: the same profiles in a different order do not count as equal.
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
