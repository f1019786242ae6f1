/*
 * Prepares the application's session from a licence and the user's account settings during
 * startup. The static constructor first hands the encryption key to the licensing configuration.
 * DetermineAuthenticatedUser then checks the current user name and cancels booting on failure.
 * SetupEnvironment or SetupDemoEnvironment write licensed features into App.FeatureTable and copy
 * account values into AppSettingsService and LanguageService. Startup messages are marshalled to
 * the main UI thread, and the shared static splash screen is hidden while they show and restored
 * afterwards.
 */
namespace SyriFen.YA3
{
    using System;
	using System.Collections ;
    using System.Collections.Generic ;
    using System.Text ;
    using System.Windows.Forms ;

    using SyriFen.Application;
    using App = SyriFen.Framework.App;
    using FeatureTable = SyriFen.Framework.FeatureTable;
    using SyriFen.BootStrapper ;
	using SyriFen.Controls ;
	using SyriFen.Framework ;
    using SyriFen.Library ;
    using SyriFen.Licensing;
    using SyriFen.Security ;
    using SyriFen.Telephony;
	
	/// <summary>
	/// All members are static; the only instance is created in SetupDemoEnvironment as the caller
	/// object handed to OfflineService.SetOffline.
	/// </summary>
	public class LicensingManager
	{
		/// <summary>
		/// HideSplash uses this without a null check, so it must be set before it runs. Only
		/// DetermineAuthenticatedUser and DoShowMessage allow it to be null.
		/// </summary>
		public static Splash splashScreen = null ;

		/// <summary>
		/// Signatures match DoShowMessage and UpdateSplash so those methods can be passed to Invoke
		/// on another thread's synchronizing object.
		/// </summary>
		delegate bool ShowMessageDelegate (string captionKey, string titleKey, string textKey, string details, bool ask);
		delegate void UpdateSplashDelegate (string user) ;

		// placeholder: the licensing encryption key goes here
		static readonly byte[] encryptionKey = new byte[32] ;

		#region +++ static LicensingManager ()
		/// <summary>
		/// The static constructor runs before any member of this class is first used, so the
		/// licensing configuration already holds the key when any licensing work goes through here.
		/// </summary>
		static LicensingManager ()
		{
			ConfigLL () ;
		}
		#endregion +++

		#region +++ private static void ConfigLL ()
		private static void ConfigLL ()
		{
			SyriFen.Licensing.Config.EncryptionKey = encryptionKey ;
		}
		#endregion +++

		#region +++ public static bool DetermineAuthenticatedUser ()
		/// <summary>
		/// Returns false and cancels fast booting if the current user's full name is empty or
		/// reading it throws. In either case the user first sees a blocking error message. On
		/// success the splash status is updated on the splash screen's own thread.
		/// </summary>
		public static bool DetermineAuthenticatedUser ()
		{
			try
			{
				if (UserInfo.CurrentUserFullName == String.Empty)
				{
					LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_nousername", null, false) ;
                    FastBootManager.Instance.CancelBooting();
					return false ;
				}
			}

			catch (Exception e)
			{
				// Any exception while reading the user name is treated as missing authentication,
				// logged with the exception, and ends startup.
				Log.LogError("LicensingManager", "Looks like there was no authentication found for the given user name", e);

				LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_noauthentication", null, false);
                FastBootManager.Instance.CancelBooting();
                return false;
            }

			// username retreived
			if (splashScreen != null)
				splashScreen.Invoke (new UpdateSplashDelegate (UpdateSplash), new object[] { UserInfo.CurrentUserFullName });

			// Reached only when a user name was read; the splash update above is skipped when no
			// splash screen exists.
			return true;
		}
		#endregion +++

		#region +++ private static void UpdateSplash (string user)
		private static void UpdateSplash (string user)
		{
			// Runs on the splash screen's thread through Invoke. The status reads the localized
			// "licensing" text, a space, the user name and "...", for example "<licensing text>
			// user...".
			LicensingManager.splashScreen.StatusText = LocalizationHelper.LoadString ("licensing", ResourceHelper.GetResourceManager ()) + " " + user + "...";
		}
		#endregion +++

		#region +++ public static void HideSplash ()
		public static void HideSplash ()
		{
			// Invoke blocks the caller until the splash is hidden on its own thread.
			splashScreen.Invoke (new MethodInvoker (splashScreen.HideSplash)) ;
		}
		#endregion +++

		#region +++ private static bool DoShowMessage (string captionKey, string titleKey, string textKey, string details, bool ask)
		/// <summary>
		/// Must run on the main UI thread; ShowMessage marshals it there. It returns true after an
		/// informational message, and for a question returns true only when the answer is
		/// DialogResult.OK. When the user declines, it returns false without restoring the splash,
		/// so the splash stays hidden.
		/// </summary>
		private static bool DoShowMessage (string captionKey, string titleKey, string textKey, string details, bool ask)
		{
			// hide splashscreen and make sure's its truly hidden (invoke halts calling thread until the call is complete)
			if (splashScreen != null)
				splashScreen.Invoke (new MethodInvoker (splashScreen.HideSplash));

			// if the message does not need to have any response from the
			// user, we can do a normal modal call (not a thread invokation)
			if (!ask)
			{
				// Blocks until the user closes the message; the splash is restored only
				// afterwards.
				MessageHelper.ShowModalMessage(captionKey, titleKey, textKey, details, ResourceHelper.GetResourceManager ());
				if (splashScreen != null)
					splashScreen.Invoke (new MethodInvoker (splashScreen.RestoreSplash));

				return true ;
			}

			// otherwise ask the user and read the answer on the thread
			// that owns the message boxes.
			MessageBoxForm messageForm = SyriFen.Controls.MessageHelper.AskUserModal(captionKey, titleKey, textKey, details, null, ResourceHelper.GetResourceManager());

			// The dialog result is read through MessageBoxForm's synchronizing object, so it is
			// fetched on the thread that owns the message forms. It is then compared with OK; any
			// other result, such as Cancel, gives false.
			bool retVal = (DialogResult.OK ==
				  (DialogResult) (MessageBoxForm.SynchronizingObject.Invoke
				  (new MessageBoxForm.GetDialogResultDelegate
				  (MessageBoxForm.GetDialogResult),
				  new object[] { messageForm })));

			//if not confirmed, don't continue processing
			if (!retVal)
			{
				return false;
			}

			//Continue showing the splash as we continue the login process
			if (splashScreen != null)
				splashScreen.Invoke (new MethodInvoker (splashScreen.RestoreSplash));

			return true;
		}
		#endregion +++

		#region +++ public static bool ShowMessage (string captionKey, string titleKey, string textKey, string details, bool ask)
		public static bool ShowMessage (string captionKey, string titleKey, string textKey, string details, bool ask)
		{
			// Blocks the calling thread until DoShowMessage finishes on the main UI thread, then
			// unboxes its bool result.
			return (bool)App.MainUIThread.SynchronizingObject.Invoke (new ShowMessageDelegate (DoShowMessage), new object[] { captionKey, titleKey, textKey, details, ask});
		}
		#endregion +++

		#region +++ public static bool IsFirstRun ()
		public static bool IsFirstRun ()
		{
			// Throws ApplicationException when the settings service is not registered, which
			// interrupts startup instead of returning a default.
			AppSettingsService appSettings  = (AppSettingsService) App.ServiceRegistry.Lookup (typeof (AppSettingsService).FullName) ;
			if (appSettings == null)
			{
				throw new ApplicationException ("Startup interrupted.  Could not find AppSettingsService.");
			}

			return appSettings.FirstRun;
		}
		#endregion +++

		#region +++ public static void SetupDemoEnvironment (ILicense license, IYAAccountInfo userSettings)
		/// <summary>
		/// Puts the application into offline mode with reason MissingConfigurationOptions, then
		/// applies licensed features and the account language. Unlike SetupEnvironment, it does not
		/// store the account, set App.IsLite or copy account values into the app settings.
		/// </summary>
		public static void SetupDemoEnvironment (ILicense license, IYAAccountInfo userSettings)
		{
			AppSettingsService appSettings  = (AppSettingsService) App.ServiceRegistry.Lookup (typeof (AppSettingsService).FullName) ;
			if (appSettings == null)
			{
				throw new ApplicationException ("Startup interrupted.  Could not find AppSettingsService.");
			}

			OfflineService offlineService = (OfflineService) App.ServiceRegistry.Lookup (typeof(OfflineService).FullName);
			if (offlineService == null)
				throw new Exception ("Could not find offline service.");

			// Fake the offline object that is calling this
			offlineService.SetOffline (new LicensingManager (), true, false, (int)OfflineReason.MissingConfigurationOptions);
			
			// Make sure the app settings reflect the fake network environment.
			appSettings.SupressDeviceSelectionWindow = true ;
			
			// Features are applied after the settings change above, so Citrix mode still
			// suppresses Presence, PINService and PersonalDirectory here.
			EnableLicensedFeatures(license.Features, appSettings);
			
			LanguageService languageService = (LanguageService) App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
			
			SetLanguageSettings(userSettings, languageService);
		}
		#endregion +++

		#region +++ public static bool SetupEnvironment (ILicense license, IYAAccountInfo userSettings)
		/// <summary>
		/// Returns false only when Citrix mode has no desk phone and the user declines the
		/// question. Accepting switches to the demo environment and returns true. Otherwise it
		/// stores the account, computes IsLite, applies features, copies settings unless ACD is
		/// enabled, and sets the language.
		/// </summary>
		public static bool SetupEnvironment (ILicense license, IYAAccountInfo userSettings)
		{
			AppSettingsService appSettings  = (AppSettingsService) App.ServiceRegistry.Lookup (typeof (AppSettingsService).FullName) ;
			if (appSettings == null)
			{
				throw new ApplicationException ("Startup interrupted.  Could not find AppSettingsService.");
			}

			if (appSettings.CitrixMode && string.IsNullOrEmpty(userSettings.DeskPhone))
			{
				// The user id is appended to the message key after "%%", and ask=true makes the
				// message a question whose OK answer chooses demo mode.
				if (ShowMessage("errorlowercase", "errorinit", "rs_nodeskphoneforcitrix%%" + license.UserId, "", true))
				{
					SetupDemoEnvironment(license, userSettings);
					return true;
				}
				return false;
			}

			// Make sure the app settings reflect the true network environment.
			appSettings.SupressDeviceSelectionWindow = false ;

			// The account of the login, where the presence service finds its server.
			((StoreService) App.ServiceRegistry.Lookup (typeof (StoreService).FullName))["YALoginServiceProxy::YAAccountInfo"] = userSettings;
			
			// Determine the features for the version
			SetIsLite(license.Features);

			EnableLicensedFeatures(license.Features, appSettings);

			// This check must follow EnableLicensedFeatures, because that call writes the ACD
			// entry from the licence. When ACD is enabled, the account values are not copied into
			// the app settings.
			if (!App.FeatureTable[(int)YAFeature.ACD].Enabled)
			{
				SetAppSettings (userSettings, appSettings) ;
			}

			LanguageService languageService = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);

			SetLanguageSettings(userSettings, languageService);

			return true;
		}
		#endregion +++

		#region +++ private static void SetIsLite (IFeature[] features)
		private static void SetIsLite (IFeature[] features)
		{
			// && binds tighter than ||, so the indexes are read only when there are exactly two
			// features. The result is true for exactly one feature, or for two whose IDs are 1 and
			// 2 in either order: IDs {2,1} give true, {1,3} give false, and none give false.
			App.IsLite = features.Length == 1 || features.Length == 2 && ((features[0].ID == 1 && features[1].ID == 2) || (features[1].ID == 1 && features[0].ID == 2));
		}
		#endregion +++

		#region +++ private static void SetLanguageSettings (IYAAccountInfo settings, LanguageService languageService)
		private static void SetLanguageSettings (IYAAccountInfo settings, LanguageService languageService)
		{	
			// The account language becomes the service's server language; the log line below
			// records the same value.
			languageService.ServerLanguage = settings.Language;
			
			StringBuilder sb = new StringBuilder(256);
			sb.Append("Setting Language Service: ");
			sb.Append(", Lang: " );
			sb.Append(settings.Language);
			Log.LogInfo("Licensing Manager", sb.ToString());
		}
		#endregion +++

		#region +++ public static void SetAppSettings (IYAAccountInfo settings, AppSettingsService appSettings)
		/// <summary>
		/// Copies the account values into the app settings. Most fields are assigned only when they
		/// differ, so unchanged values are not rewritten. RealSwitchIP and Professional are always
		/// assigned. VoicemailNumber is filled only when it is empty, so an existing number is
		/// kept.
		/// </summary>
		public static void SetAppSettings (IYAAccountInfo settings, AppSettingsService appSettings)
		{
            // 1. SwitchIP
            if (appSettings.SwitchIP != settings.SwitchIP)
			{
				appSettings.SwitchIP = settings.SwitchIP;
			}

            // We actually want to use the real address...
            appSettings.RealSwitchIP = settings.SwitchIP;

            // 2. Desk Phone
            if (appSettings.DPExtension != settings.DeskPhone)
			{
                appSettings.DPExtension = settings.DeskPhone;
			}

			// 3. SoftPhone
			if (appSettings.SPExtension != settings.SoftPhone)
			{
				appSettings.SPExtension = settings.SoftPhone;
			}

            // 10. Account Code length
            if (appSettings.AccountCodeLength != settings.AccountCodeLength)
            {
                appSettings.AccountCodeLength = settings.AccountCodeLength;
            }

            // 11. User ID
            if(appSettings.UserID != settings.DomainLogin)
            {
                appSettings.UserID = settings.DomainLogin;
            }

            // 12. Registration Code
            if(appSettings.RegistrationCode != settings.RegistrationCode)
            {
                appSettings.RegistrationCode = settings.RegistrationCode;
            }

            // 13. Country Code
            if(appSettings.Country != settings.CountryCode)
            {
                appSettings.Country = settings.CountryCode;
            }

            // 14. Outside Dialing Prefix
            if (appSettings.DiallingPrefix != settings.DiallingPrefix)
            {
                appSettings.DiallingPrefix = settings.DiallingPrefix;
            }

            // 15. Extension Length
            if(appSettings.InternalNumberLength != Convert.ToInt32(settings.ExtensionLength))
            {
                // ExtensionLength is converted with Convert.ToInt32 both for the comparison and
                // for the assignment.
                appSettings.InternalNumberLength = Convert.ToInt32(settings.ExtensionLength);
            }

            // 15. VoiceMail
			if (string.IsNullOrEmpty(appSettings.VoicemailNumber)) 
			{
				// Example: a stored "8000" stays even if the account gives "9000"; an empty stored
				// value takes "9000".
				appSettings.VoicemailNumber = settings.VoiceMailNumber;
			}

			// Always force to Pro
            appSettings.Professional = true;

			// A missing or unknown model string becomes Elderix_5020, as StringToPhoneModel does.
			if (appSettings.PhoneModel != StringToPhoneModel (settings.DeskPhoneModel))
			{
				appSettings.PhoneModel = StringToPhoneModel (settings.DeskPhoneModel) ;
			}

			if (appSettings.Language != settings.Language)
			{
				appSettings.Language = settings.Language ;
			}
            
            if (appSettings.WiredRedUID != settings.WiredRedID)
            {
                appSettings.WiredRedUID = settings.WiredRedID;
            }

            // Collaboration Server Information
            if (appSettings.CollabUserName != settings.CollabUsername)
            {
                appSettings.CollabUserName = settings.CollabUsername;
            }

            if (appSettings.CollabPassword != settings.CollabPassword)
            {
                appSettings.CollabPassword = settings.CollabPassword;
            }

            if (appSettings.CollabServerIP != settings.CollabServerIP)
			{
                appSettings.CollabServerIP = settings.CollabServerIP;
			}

            if (appSettings.CollabServerPort != settings.CollabServerPort)
			{
                appSettings.CollabServerPort = settings.CollabServerPort;
			}

            if (appSettings.CollabIsAdministrator != settings.CollabAdministrator)
            {
                appSettings.CollabIsAdministrator = settings.CollabAdministrator;
            }

			// OnDemand Presence
			if (appSettings.OnDemandPresenceEnabled != settings.OnDemandPresence)
			{
				appSettings.OnDemandPresenceEnabled = settings.OnDemandPresence ;
			}

			// Web Window Features

			if (appSettings.WebAlwaysOn != settings.WebWindowAlwaysOn)
			{
				appSettings.WebAlwaysOn = settings.WebWindowAlwaysOn ;
			}

			if (appSettings.WebDefaultURL != settings.WebWindowURL)
			{
				appSettings.WebDefaultURL = settings.WebWindowURL ;
			}

			if (appSettings.WebUserModifiable != settings.WebWindowUserModifiable)
			{
				appSettings.WebUserModifiable = settings.WebWindowUserModifiable ;
			}

			// Monitor User
			if (appSettings.UserCanConfigureUSBDevices != settings.MonitorUser)
			{
				appSettings.UserCanConfigureUSBDevices = settings.MonitorUser ;
			}

			// When this feature is unavailable, force on demand presence on
			// and hide the on demand presence feature from the user.
			if (!App.FeatureTable [(int)YAFeature.Skype].Available)
			{
				// This runs after OnDemandPresenceEnabled was copied from the account above, so it
				// overrides that value. It relies on the Skype entry already being written by
				// EnableLicensedFeatures.
				appSettings.OnDemandPresenceEnabled = true;
				// The entry replaces whatever the licence set for OnDemandPresence.
				App.FeatureTable [(int)YAFeature.OnDemandPresence] = new FeatureTable.Entry (false, false) ;
			}

			StringBuilder sb = new StringBuilder(256);

			sb.Append("Setting App Settings: ");
			sb.Append("PBX: " );
			sb.Append(settings.SwitchIP);
			sb.Append(", DP: " );
			sb.Append(settings.DeskPhone.Length == 0 ? "none" : settings.DeskPhone);
			sb.Append(", SP: " );
			sb.Append(settings.SoftPhone.Length == 0 ? "none" : settings.SoftPhone);
			sb.Append(", Pro: " );
			sb.Append("Y");
			sb.Append(", VMail#: " );
			sb.Append(settings.VoiceMailNumber.Length == 0 ? "none" : settings.VoiceMailNumber);
			sb.Append(", SetReg: ");
			sb.Append(settings.RegistrationCode.Length == 0 ? "none" : settings.RegistrationCode);
			sb.Append(", IntLen: ");
			sb.Append(settings.ExtensionLength);
			sb.Append(", ExtLine: ");
			sb.Append(settings.DiallingPrefix.Length == 0 ? "none" : settings.DiallingPrefix);
			sb.Append(", User: ");
            sb.Append(", Cntry: ");
            sb.Append(settings.CountryCode.Length == 0 ? "none" : settings.CountryCode);
            sb.Append(", Lang: ");
            sb.Append(settings.Language.Length == 0 ? "none" : settings.Language);
			// Only settings taken from the account are logged, with "none" for empty strings; Pro
			// is always logged as Y to match the forced value.
			Log.LogInfo("Licensing Manager", sb.ToString());
		}
		#endregion +++

		#region +++ private static void EnableLicensedFeatures (IEnumerable<IFeature> features, AppSettingsService appSettings)
		/// <summary>
		/// Writes one App.FeatureTable entry per licensed feature ID; features not in the licence
		/// keep their existing entries. If an ID appears twice, the later entry wins. Most entries
		/// are built from whether Seats is above zero and from the licence's Enabled flag.
		/// </summary>
		private static void EnableLicensedFeatures (IEnumerable<IFeature> features, AppSettingsService appSettings)
		{
			bool isCitrixMode = appSettings.CitrixMode;

			foreach (IFeature feature in features)
			{
				// Supported by all -
				switch (feature.ID)
				{
					case (int)YAFeature.Presence:
                        // In Citrix mode Presence is skipped, so its table entry stays as it was.
                        if (isCitrixMode)
                            break;
                        
                        // Presence, OnDemandPresence, WebWindow and SlimFormFactor are set with
                        // both flags true, whatever their seat count or Enabled flag.
                        App.FeatureTable[(int)YAFeature.Presence] = 
									new FeatureTable.Entry (true, true) ;
										
						break ;

					case (int)YAFeature.OnDemandPresence:
                        App.FeatureTable[(int)YAFeature.OnDemandPresence] = 
									new FeatureTable.Entry (true, true) ;
										
						break ;

					// Supported by Professional user only
					case (int)YAFeature.WebWindow:
						App.FeatureTable[(int)YAFeature.WebWindow] =
							new FeatureTable.Entry (true, true) ;

						break ;

					case (int)YAFeature.KnowledgeManagement:
						App.FeatureTable[(int)YAFeature.KnowledgeManagement] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.CallRecording:
						App.FeatureTable[(int)YAFeature.CallRecording] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.EmailLogging:
						App.FeatureTable[(int)YAFeature.EmailLogging] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.CollaborationADMIN:
						App.FeatureTable[(int)YAFeature.CollaborationADMIN] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.PINService:
						if (isCitrixMode)
							break ;

						App.FeatureTable[(int)YAFeature.PINService] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.PersonalDirectory:
						if (isCitrixMode)
							break ;

						App.FeatureTable[(int)YAFeature.PersonalDirectory] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.ACD:
						App.FeatureTable[(int)YAFeature.ACD] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.QCIntegration:
						App.FeatureTable[(int)YAFeature.QCIntegration] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.Monitoring:
						App.FeatureTable[(int)YAFeature.Monitoring] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.ODPSetting:
						App.FeatureTable[(int)YAFeature.ODPSetting] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;
					
					case (int)YAFeature.NHTSP:
						App.FeatureTable[(int)YAFeature.NHTSP] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

                    case (int)YAFeature.SIPCallControl:
						App.FeatureTable[(int)YAFeature.SIPCallControl] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.Skype:
						App.FeatureTable[(int)YAFeature.Skype] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.SlimFormFactor:	// SLIM_FORM_FACTOR
						App.FeatureTable[(int)YAFeature.SlimFormFactor] =
							new FeatureTable.Entry (true, true) ;

						break ;

					case (int)YAFeature.SlimFormFactorSmallSize:	// SLIM_SIZE
						App.FeatureTable[(int)YAFeature.SlimFormFactorSmallSize] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;
								
					case (int)YAFeature.ZephyrInOut:	// ZEPHYR_IN_OUT
						App.FeatureTable[(int)YAFeature.ZephyrInOut] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.Chat:
						App.FeatureTable[(int)YAFeature.Chat] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.Softphone:
					case (int)YAFeature.MSN:
					case (int)YAFeature.AutoAnswer:
					case (int)YAFeature.DoNotDisturb:
					case (int)YAFeature.CallForwarding:
					case (int)YAFeature.Video:
					case (int)YAFeature.Collab:
					case (int)YAFeature.LCSPresence:
					case (int)YAFeature.LaunchPad:
						// These IDs share one rule, so the table is indexed by the feature's own
						// ID rather than a fixed enum value.
						App.FeatureTable[feature.ID] =
							new FeatureTable.Entry (feature.Seats > 0, feature.Enabled) ;

						break ;

					case (int)YAFeature.DialFromExternal:
						// DialFromExternal is accepted but not written to the table, and it is not
						// logged as unknown.
						break ;

					//  Unknown feature line
					default:
						// Unknown IDs only produce a warning; the loop continues with the next
						// feature.
						Log.LogWarning("LicensingManager", "Enabling features: Unknown feature " + feature.ID);
						break;
				}
			}
			
			{
				StringBuilder availableSB = new StringBuilder () ;
				StringBuilder enabledSB = new StringBuilder () ;

				// Lists the whole table, including entries set before this call, by their
				// YAFeature names as separate available and enabled lists.
				foreach (int key in App.FeatureTable.Features.Keys)
				{
					if (App.FeatureTable[key].Available)
					{
						availableSB.Append (" " + Enum.GetName (typeof (YAFeature), key)) ;
					}

					if (App.FeatureTable[key].Enabled)
					{						
						enabledSB.Append (" " + Enum.GetName (typeof (YAFeature), key)) ;
					}
				}

				Log.LogInfo ("Licensing Manager", "Available features: " + availableSB) ;
				Log.LogInfo ("Licensing Manager", "Enabled features: " + enabledSB) ;
			}
		}
		#endregion +++

		#region +++ private static PhoneModel StringToPhoneModel (String phoneModel)
		/// <summary>
		/// Maps a desk phone model string to PhoneModel by exact match. "5005" maps to the combined
		/// Elderix_5005_5010 value, and "5010" maps to its own value.
		/// </summary>
		private static PhoneModel StringToPhoneModel (String phoneModel)
		{
			switch (phoneModel)
			{
				case "5005":
					return PhoneModel.Elderix_5005_5010 ;

				case "5010":
					return PhoneModel.Elderix_5010 ;

				case "5020":
					return PhoneModel.Elderix_5020 ;

				case "5140":
					return PhoneModel.Elderix_5140 ;

				case "5220":
					return PhoneModel.Elderix_5220 ;

				case "5240":
					return PhoneModel.Elderix_5240 ;

				default:
					return PhoneModel.Elderix_5020 ;
			}
		}
		#endregion +++
	}
}
