/*
 * A list of Policy items that can find a policy by name, copy itself policy by policy, and tell
 * whether a copy still matches it. The foreach loops cast each item to Policy.
 */
using System;
using System.Collections;

namespace SyriFen.PolicyBasedForwarding
{
	[Serializable]
	public class PolicySet : ArrayList
	{
		public PolicySet()
		{
		}
		public PolicySet(ICollection c)
			: base(c)
		{
		}
		/// <summary>
		/// Returns the first policy whose name matches, or null when none does.
		/// </summary>
		public Policy GetPolicyByName(string name)
		{
			foreach (Policy policy in this)
			{
				if (policy.Name.Equals(name))
				{
					return policy;
				}
			}
			return null;
		}
		public PolicySet Copy()
		{
			PolicySet policySet = new PolicySet();
			foreach (Policy policy in this)
			{
				policySet.Add(policy.GetCopy());
			}
			return policySet;
		}
		/// <summary>
		/// Compares position by position with Equals, which Policy answers by value.
		/// </summary>
		public bool CopyIsEqual(PolicySet copy)
		{
			if (copy == null)
			{
				return false;
			}
			if (this.Count != copy.Count)
			{
				return false;
			}
			for (int i = 0; i < this.Count; i++)
			{
				if(!this[i].Equals(copy[i]))
				{
					return false;
				}
			}

			return true;
		}
	}
}
