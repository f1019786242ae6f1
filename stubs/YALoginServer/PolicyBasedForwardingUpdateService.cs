// Stand-in for the YA server's forward-by-caller rules (YAServer/PolicyBasedForwardingUpdateService):
// keeps the policy set last sent for each user and extension, and hands back the set it kept
// until then (an empty set the first time). As the YA server does, it applies the set to the
// extension's calls: it watches the extension on the telephony server of its YAServerSettings
// (TelephonyServerIP, TelephonyServerPort) through the client's telephony classes (SyriFen.Telephony), and a call
// that rings the extension from a caller the first policy (by ordinal) names (IsOneOf) or does not
// name (IsNotOneOf) is redirected to that policy's destination.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.Remoting.Channels;
using Belikov.GenuineChannels.GenuineTcp;
using SyriFen.PolicyBasedForwarding;
using SyriFen.Telephony;

namespace Stubs.YALoginServer
{
	public class PolicyBasedForwardingUpdateService : MarshalByRefObject, IPolicyBasedForwardingUpdateService
	{
		private readonly Hashtable sets = new Hashtable();
		private readonly Hashtable applied = new Hashtable();	// switch/extension -> the set its calls follow
		private TelephonyService telephony;

		public void UpdatePolicy(string switchIP, string extension, ref PolicySet policySet, string userId)
		{
			string key = userId + "/" + extension;
			lock (sets)
			{
				PolicySet kept = sets[key] as PolicySet;
				sets[key] = policySet;
				applied[switchIP + "/" + extension] = policySet;
				Watch(switchIP, extension);
				policySet = kept ?? new PolicySet();
			}
		}

		/// <summary>Hooks the calls that ring the extension, once (not where no telephony server is set).</summary>
		private void Watch(string switchIP, string extension)
		{
			NameValueCollection settings = (NameValueCollection)ConfigurationManager.GetSection("YAServerSettings");
			if (settings == null || settings["TelephonyServerIP"] == null)
				return;
			if (telephony == null)
			{
				Hashtable properties = new Hashtable();
				properties["name"] = "YAServerTelephony";
				ChannelServices.RegisterChannel(new GenuineTcpChannel(properties, null, null), false);
				telephony = new TelephonyService(settings["TelephonyServerIP"], settings["TelephonyServerPort"]);
				telephony.Initialize();
			}
			if (telephony.GetSwitch(switchIP) == null)
				telephony.ConfigureSwitch(switchIP, false);
			ISwitch phoneSystem = telephony.GetSwitch(switchIP);
			if (phoneSystem.IsDeviceConfigured(extension))
				return;
			phoneSystem.ConfigureDevices(new TelephonyDeviceParameters(extension, PhoneModel.IP830, "", 4, "", "", DeviceType.DeskPhone, "", ""));
			string key = switchIP + "/" + extension;
			((IPhone)phoneSystem.GetDevice(extension)).Ringing += delegate(object sender, PhoneRingingEventArgs e)
			{
				e.Call.Offering += delegate(object call, StatusChangeEventArgs offered) { Forward((ICall)call, offered, key); };
			};
		}

		private void Forward(ICall call, StatusChangeEventArgs offered, string key)
		{
			string caller = offered.CallData.Parties.Length > 0 ? offered.CallData.Parties[0].Number : "";
			ArrayList policies;
			lock (sets)
				policies = new ArrayList((PolicySet)applied[key]);
			policies.Sort();
			foreach (Policy policy in policies)
				if (policy.Condition != PolicyConditionEnum.None && policy.CallerIds.Contains(caller) == (policy.Condition == PolicyConditionEnum.IsOneOf))
				{
					call.Redirect(policy.Destination);
					return;
				}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
