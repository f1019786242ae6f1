using System;
using System.Runtime.CompilerServices;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Telephony;

namespace SyriFen.YA3
{
	/// <summary>
	/// Holds the call forward profiles, the destinations they forward to and the active profile,
	/// saved in the store. The property sheet edits copies (GetProfilesForEditing,
	/// GetDestinationsForEditing) and commits them; setting the active profile applies its
	/// forwarding, DND and auto-answer to the phone.
	/// </summary>
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
	[Bootable(BootableType.Service)]
	public class CallForwardProfilesService : StandardService, IBootable
	{
		#region Singleton

		private static CallForwardProfilesService instance;

		private CallForwardProfilesService()
		{}

		public static CallForwardProfilesService Instance
		{
			get
			{
				lock (typeof(CallForwardProfilesService))
				{
					instance = instance ?? new CallForwardProfilesService();
				}
				return instance;
			}
		}

		#endregion

		#region State

		private StoreService storeService;
		private AppSettingsService appSettings;
		private CallForwardingProfilesInfo info;
		private readonly Destination noDestination = new Destination(string.Empty, string.Empty);

		private ForwardProfileList editedProfiles;
		private DestinationsList editedDestinations;

		#endregion

		#region Change event

		public delegate void CallForwardProfilesChangedEventHandler(object sender, CallForwardProfilesChangedEventArgs args);

		private CallForwardProfilesChangedEventHandler cp;

		public event CallForwardProfilesChangedEventHandler Changed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { cp += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { cp -= value; }
		}

		#endregion

		/// <summary>The active profile; never null once the service runs.</summary>
		public ForwardProfile ActiveProfile
		{
			get { lock (this) { return info.ActiveProfile; } }
		}

		/// <summary>The saved profiles.</summary>
		public ForwardProfileList Profiles
		{
			get { lock (this) { return info.ForwardProfileList; } }
		}

		/// <summary>Voice mail: the destination that cannot be changed or deleted.</summary>
		public Destination DefaultDestination
		{
			get { lock (this) { return info.DefaultDestination; } }
		}

		/// <summary>The empty destination a profile holds where it does not forward.</summary>
		public Destination NoDestination
		{
			get { return noDestination; }
		}

		/// <summary>
		/// A fresh copy of the saved profiles; the editor changes it and CommitEditedChanges saves it.
		/// </summary>
		public ForwardProfileList GetProfilesForEditing()
		{
			lock (this)
			{
				editedProfiles = info.ForwardProfileList.Copy();
				return editedProfiles;
			}
		}

		/// <summary>
		/// A fresh copy of the saved destinations; the editor changes it and CommitEditedChanges saves it.
		/// </summary>
		public DestinationsList GetDestinationsForEditing()
		{
			lock (this)
			{
				editedDestinations = new DestinationsList(info.Destinations);
				return editedDestinations;
			}
		}

		/// <summary>
		/// Whether the lists handed out for editing differ from the saved ones.
		/// </summary>
		public bool HasEditorModifiedData()
		{
			lock (this)
			{
				if (editedProfiles != null && !info.ForwardProfileList.CopyIsEqual(editedProfiles))
				{
					return true;
				}
				if (editedDestinations != null)
				{
					if (editedDestinations.Count != info.Destinations.Count)
					{
						return true;
					}
					for (int i = 0; i < editedDestinations.Count; i++)
					{
						if (!editedDestinations[i].Equals(info.Destinations[i]))
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Saves the lists handed out for editing.
		/// </summary>
		public void CommitEditedChanges()
		{
			lock (this)
			{
				if (editedProfiles != null)
				{
					info.ForwardProfileList = editedProfiles;
					editedProfiles = null;
				}
				if (editedDestinations != null)
				{
					info.Destinations = editedDestinations;
					editedDestinations = null;
				}
				Save();
			}
			OnChanged();
		}

		/// <summary>
		/// Makes the profile active, saves it and applies it to the phone.
		/// </summary>
		public void SetActiveProfile(ForwardProfile profile)
		{
			if (profile == null)
			{
				return;
			}
			lock (this)
			{
				info.ActiveProfile = profile;
				Save();
			}
			ApplyToDevice(profile);
			OnChanged();
		}

		/// <summary>
		/// Makes the saved profile with this name active.
		/// </summary>
		public void SetActiveProfileByName(string name)
		{
			ForwardProfile profile;
			lock (this)
			{
				profile = info.ForwardProfileList.GetProfileWithName(name);
			}
			SetActiveProfile(profile);
		}

		private void OnChanged()
		{
			Events.FireAsync(cp, this, new CallForwardProfilesChangedEventArgs());
		}

		private void Save()
		{
			storeService[this.GetType().FullName] = info;
		}

		/// <summary>
		/// Sets forwarding, DND and auto-answer of the phone as FeatureEnablerService does at start.
		/// </summary>
		private void ApplyToDevice(ForwardProfile fp)
		{
			try
			{
				IDevice device = YAApplication.Phone;
				if (device == null)
				{
					return;
				}
				if (App.FeatureTable[(int)YAFeature.CallForwarding].Enabled)
				{
					LineForwardInfo lfi = new LineForwardInfo();
					lfi.BusyExternal = fp.BusyExternalDestination.Number;
					lfi.BusyInternal = fp.BusyInternalDestination.Number;
					lfi.NaExternal = fp.NaExternalDestination.Number;
					lfi.NaInternal = fp.NaInternalDestination.Number;
					lfi.Unconditional = fp.UnconditionalDestination.Number;
					lfi.Rings = fp.LineForwardInfo.Rings;
					lfi.State = fp.LineForwardInfo.State;
					device.ForwardingInfo = lfi;
					if (device.InactiveDev != null &&
						(device.ModelNumber == PhoneModel.Digium || lfi.State != LineForwardState.Off))
					{
						device.InactiveDev.ForwardingInfo = lfi;
					}
				}
				if (App.FeatureTable[(int)YAFeature.DoNotDisturb].Enabled && device.DND != fp.DND)
				{
					device.DND = fp.DND;
				}
				if (App.FeatureTable[(int)YAFeature.AutoAnswer].Enabled && device.AutoAnswer != fp.AutoAnswer)
				{
					device.AutoAnswer = fp.AutoAnswer;
				}
			}
			catch (Exception e)
			{
				Application.Log.LogError("CallForwardProfilesService", "Unable to apply the active profile", e);
			}
		}

		#region IBootable Members

		void IBootable.Initialize()
		{
			lock (this)
			{
				if (!started)
				{
					storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
					appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

					info = storeService[this.GetType().FullName] as CallForwardingProfilesInfo ?? new CallForwardingProfilesInfo();
					if (info.ForwardProfileList == null)
					{
						info.ForwardProfileList = new ForwardProfileList();
					}
					if (info.Destinations == null)
					{
						info.Destinations = new DestinationsList();
					}

					// Voice mail is the default destination and follows the voice mail number.
					if (info.DefaultDestination == null)
					{
						info.DefaultDestination = new Destination(string.Empty, appSettings.VoicemailNumber);
						info.DefaultDestination.StringResourceTag = "voicemail";
					}
					else
					{
						info.DefaultDestination.Number = appSettings.VoicemailNumber;
					}
					if (info.Destinations.GetDestinationByName(info.DefaultDestination.Name) == null)
					{
						info.Destinations.Insert(0, info.DefaultDestination);
					}

					// Without a saved profile "No forwarding" is active.
					if (info.ActiveProfile == null)
					{
						ForwardProfile noForwarding = new ForwardProfile();
						noForwarding.StringResourceTag = "noforwarding";
						info.ActiveProfile = noForwarding;
					}
					if (info.ForwardProfileList.GetProfileWithName(info.ActiveProfile.Name) == null)
					{
						info.ForwardProfileList.Add(info.ActiveProfile);
					}

					foreach (ForwardProfile p in info.ForwardProfileList)
					{
						p.TranslateName();
					}
					info.ActiveProfile.TranslateName();
					foreach (Destination d in info.Destinations)
					{
						d.TranslateName();
					}

					App.ServiceRegistry.Add(this.GetType().FullName, this);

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
					Save();
					started = false;
					instance = null;
				}
			}
		}

		string IBootable.ID
		{
			get
			{
				return "Call Forward Profiles";
			}
		}

		#endregion
	}
}
