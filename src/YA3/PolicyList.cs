using System;
using System.Collections;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for PolicyList.
	/// </summary>
	[Serializable]
	public class PolicyList : ArrayList
	{
		public PolicyList() {}
		public PolicyList(ICollection c) : base(c) {}
		
		/// <summary>
		/// This method returns a policy with the name passed in or null if not
		/// found.
		/// </summary>
		/// <param name="name">Policy name to search for</param>
		/// <returns>The policy or null if it could not be found</returns>
		public Policy GetPolicyByName(string name)
		{
			foreach(Policy policy in this)
			{
				if (policy.Name.Equals(name))
					return policy;
			}
			return null;
		}

		/// <summary>
		/// Returns the first match; ordinals are not checked for uniqueness.
		/// </summary>
		public Policy GetPolicyByOrdinal(int ordinal)
		{
			foreach(Policy policy in this)
			{
				if (policy.Ordinal == ordinal)
					return policy;
			}
			return null;
		}

		public int GetNextOrdinal()
		{
			// Starts from 0, so an empty list gives 1; for ordinals 2 and 5 it gives 6, and gaps
			// are never reused.
			int ordinal = 0;
			foreach(Policy policy in this)
			{
				if (policy.Ordinal > ordinal)
					ordinal = policy.Ordinal;
			}
			return ordinal + 1;
		}

		/// <summary>
		/// Generates a copy of the current PolicyList.
		/// </summary>
		/// <returns>A copy of this PolicyList.</returns>
		public PolicyList Copy()
		{
			PolicyList copyOfList = new PolicyList();
			foreach(Policy item in this)
			{
				copyOfList.Add(item.GetCopy());
			}
			return copyOfList;
		}

		public bool CopyIsEqual(PolicyList copy)
		{
			if (copy == null)
				return false;
			// Order-sensitive, so the list should be sorted the same way on both sides before it
			// is compared.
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
