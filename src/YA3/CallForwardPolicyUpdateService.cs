using System;
using System.Collections;
using System.Threading;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.PolicyBasedForwarding;

namespace SyriFen.YA3
{
	/// <summary>
	/// Sends the forward-by-caller policies of the active call forward profile to the YA server
	/// (PolicyBasedForwardingUpdateService), at start and whenever the profiles change. A
	/// profile whose policies are not active sends an empty set, which clears the rules.
	/// </summary>
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.YA3.CallForwardProfilesService")]
	[Bootable(BootableType.Service)]
	public class CallForwardPolicyUpdateService : StandardService, IBootable
	{
		private static CallForwardPolicyUpdateService instance;

		private CallForwardPolicyUpdateService()
		{}

		public static CallForwardPolicyUpdateService Instance
		{
			get
			{
				lock (typeof(CallForwardPolicyUpdateService))
				{
					instance = instance ?? new CallForwardPolicyUpdateService();
				}
				return instance;
			}
		}

		private AppSettingsService appSettings;
		private CallForwardProfilesService profilesService;

		private void OnProfilesChanged(object sender, CallForwardProfilesChangedEventArgs args)
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(UpdatePolicies));
		}

		/// <summary>
		/// Runs on a pool thread; Policy.UpdatePolicy logs and swallows connection errors.
		/// </summary>
		private void UpdatePolicies(object state)
		{
			ForwardProfile profile = profilesService.ActiveProfile;
			string userId = appSettings.UserID;
			PolicySet policySet = new PolicySet();
			if (profile != null && profile.PoliciesActive && profile.Policies != null)
			{
				foreach (Policy p in profile.Policies)
				{
					SyriFen.PolicyBasedForwarding.Policy policy = new SyriFen.PolicyBasedForwarding.Policy();
					policy.Name = p.Name;
					policy.Condition = p.Condition;
					policy.EffectiveImmediately = p.EffectiveImmediately;
					policy.Destination = (p.Destination != null) ? p.Destination.Number : string.Empty;
					policy.Ordinal = p.Ordinal;
					policy.UserId = userId;
					ArrayList callerIds = new ArrayList();
					if (p.Callers != null)
					{
						foreach (Caller c in p.Callers)
						{
							callerIds.Add(c.PhoneNumber);
						}
					}
					policy.CallerIds = callerIds;
					policySet.Add(policy);
				}
			}
			SyriFen.PolicyBasedForwarding.Policy.UpdatePolicy(
				MainClass.YASettings["YAAccountInfo_ServerIP"],
				MainClass.YASettings["YAAccountInfo_ServerPort"],
				appSettings.SwitchIP,
				appSettings.DefaultExtension,
				ref policySet,
				userId);
		}

		#region IBootable Members

		void IBootable.Initialize()
		{
			lock (this)
			{
				if (!started)
				{
					appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
					profilesService = (CallForwardProfilesService)App.ServiceRegistry.Lookup(typeof(CallForwardProfilesService).FullName);
					profilesService.Changed += new CallForwardProfilesService.CallForwardProfilesChangedEventHandler(OnProfilesChanged);
					App.ServiceRegistry.Add(this.GetType().FullName, this);
					ThreadPool.QueueUserWorkItem(new WaitCallback(UpdatePolicies));
					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock (this)
			{
				if (started)
				{
					profilesService.Changed -= new CallForwardProfilesService.CallForwardProfilesChangedEventHandler(OnProfilesChanged);
					started = false;
					instance = null;
				}
			}
		}

		string IBootable.ID
		{
			get
			{
				return "Call Forward Policy Update";
			}
		}

		#endregion
	}
}
