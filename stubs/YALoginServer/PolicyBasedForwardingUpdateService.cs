// Stand-in for the YA server's forward-by-caller rules (YAServer/PolicyBasedForwardingUpdateService):
// keeps the policy set last sent for each user and extension, and hands back the set it kept
// until then (an empty set the first time).
using System;
using System.Collections;
using SyriFen.PolicyBasedForwarding;

namespace Stubs.YALoginServer
{
	public class PolicyBasedForwardingUpdateService : MarshalByRefObject, IPolicyBasedForwardingUpdateService
	{
		private readonly Hashtable sets = new Hashtable();

		public void UpdatePolicy(string switchIP, string extension, ref PolicySet policySet, string userId)
		{
			string key = userId + "/" + extension;
			lock (sets)
			{
				PolicySet kept = sets[key] as PolicySet;
				sets[key] = policySet;
				policySet = kept ?? new PolicySet();
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
