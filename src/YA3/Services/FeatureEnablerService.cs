/*
 * Brings the phone device and related services into line with the application's feature table once
 * the service boots. Initialize queues SetFeatureEnabling on the thread pool and returns without
 * waiting for it. That worker first applies call forwarding and profile settings. It then turns
 * DND and auto-answer off where those features are disabled, and passes the MSN and LCS presence
 * flags to the messenger service. Last, it hands the chat flag to the WiredRed service and
 * refreshes contact status. Services are looked up in the registry by full type name, and the
 * class's prerequisites name each of them.
 */
using System.Threading;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.MSN;
using SyriFen.Telephony;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.YA3.Services
{
	/// <summary>
	/// (initially) enables/disables the DND, MWI, CCFW, ANSR features
	/// </summary>
	[BootableAttribute(BootableType.Service)]
	[Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
	[Prerequisite("SyriFen.YA3.CallForwardProfilesService")]
	[Prerequisite("SyriFen.YA3.Services.TelephonyService.PhoneWatcherSetupService")]
	[Prerequisite("SyriFen.MSN.MSNMessengerService")]
	[Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]

	public class FeatureEnablerService : SyriFen.Framework.StandardService, IBootable
	{
		/// <summary>
		/// Created lazily by Instance, which locks on the type object so that concurrent first
		/// callers share one instance.
		/// </summary>
		static FeatureEnablerService instance = null;
		private FeatureEnablerService()
		{
		}

		public static FeatureEnablerService Instance
		{
			get
			{
				lock (typeof(FeatureEnablerService))
				{
					if (instance == null)
					{
						instance = new FeatureEnablerService();
					}
					return instance;
				}
			}
		}
		private void SetFeatureEnabling(object ostate)
		{
			IDevice cd = YAApplication.Phone;
			// Forwarding runs first because it may switch DND or auto-answer on from the active
			// profile, and the checks below only ever switch them off.
			SetCallForwarding(cd);
			if(!SyriFen.Framework.App.FeatureTable[(int)YAFeature.DoNotDisturb].Enabled)
			{
				if(cd.DND)
				{
					cd.DND = false;
				}
			}
			if(!SyriFen.Framework.App.FeatureTable[(int)YAFeature.AutoAnswer].Enabled)
			{
				if(cd.AutoAnswer)
				{
					cd.AutoAnswer = false;
				}
			}
			IMSNMessengerService msnsvc = 
				(IMSNMessengerService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(MSNMessengerService).FullName);
			msnsvc.SetEnabled((bool)SyriFen.Framework.App.FeatureTable[(int)YAFeature.MSN].Enabled, (bool)SyriFen.Framework.App.FeatureTable[(int)YAFeature.LCSPresence].Enabled);
			WiredRedClientService clientSvc = 
				(WiredRedClientService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
			WiredRedService wrs = clientSvc.WiredRedService;
			wrs.ChatFeatureEnabled = SyriFen.Framework.App.FeatureTable[(int)YAFeature.Chat].Enabled;
			wrs.SetContactStatus();
		}
		/// <summary>
		/// Builds forwarding that defaults to conditional busy and no-answer forwarding to the
		/// voicemail number. When the call forwarding feature is on and a profile is active, the
		/// profile's destinations, rings and state replace those defaults.
		/// </summary>
		private void SetCallForwarding(IDevice activeDevice)
		{
			AppSettingsService appSettings = 
				(AppSettingsService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			ForwardProfile fp = null;
			//set CFwd incase enabled
			LineForwardInfo lfi = new LineForwardInfo();
			string vmNumber = appSettings.VoicemailNumber;
			lfi.State = LineForwardState.Conditional;
			lfi.BusyExternal = vmNumber;
			lfi.BusyInternal = vmNumber;
			lfi.NaExternal = vmNumber;
			lfi.NaInternal = vmNumber;
			if(SyriFen.Framework.App.FeatureTable[(int)YAFeature.CallForwarding].Enabled)
			{
				CallForwardProfilesService cfwSvc = 
					(CallForwardProfilesService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(CallForwardProfilesService).FullName);
				fp = cfwSvc.ActiveProfile;
				if(fp != null)
				{
					lfi.BusyExternal = fp.BusyExternalDestination.Number;
					lfi.BusyInternal = fp.BusyInternalDestination.Number;
					lfi.NaExternal = fp.NaExternalDestination.Number;
					lfi.NaInternal = fp.NaInternalDestination.Number;
					lfi.Unconditional = fp.UnconditionalDestination.Number;
					lfi.Rings = fp.LineForwardInfo.Rings;
					lfi.State = fp.LineForwardInfo.State;
				}
			}
			activeDevice.ForwardingInfo = lfi;
			if(activeDevice.InactiveDev != null)
			{
				// For example, a profile whose state is Off on a non-Digium model leaves the
				// inactive device's forwarding as it was.
				if(activeDevice.ModelNumber == PhoneModel.Digium || lfi.State != LineForwardState.Off)
				{
					(activeDevice.InactiveDev).ForwardingInfo = lfi;
				}
			}
			// Applied only with an active profile, and written only when the value differs from
			// the device's current one.
			if(SyriFen.Framework.App.FeatureTable[(int)YAFeature.DoNotDisturb].Enabled && fp != null)
			{
				if(activeDevice.DND != fp.DND)
				{
					activeDevice.DND = fp.DND;
				}
			}
			if(SyriFen.Framework.App.FeatureTable[(int)YAFeature.AutoAnswer].Enabled && fp != null)
			{
				if(activeDevice.AutoAnswer != fp.AutoAnswer)
				{
					activeDevice.AutoAnswer = fp.AutoAnswer;
				}
			}
		}
		#region IBootable Members

		public string ID
		{
			get
			{
				return "Feature Enabler";
			}
		}

		public void Initialize()
		{
			// The work runs asynchronously, so started becomes true before the features have been
			// applied.
			ThreadPool.QueueUserWorkItem(new WaitCallback(SetFeatureEnabling));
			started = true;
		}

		public void Shutdown()
		{
			started = false;
		}

		#endregion
	}
}
