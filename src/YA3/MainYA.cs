using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.OleDb;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Licensing;
using SyriFen.Database;
using SyriFen.ErrorReporting;
using SyriFen.YA.YA32UpgradeType;
using SyriFen.YA3;
using SyriFen.YA3.Licensing;

namespace SyriFen.YA3
{
    /// <summary>
    /// Static helpers that turn the server login result and the local license file into a licensed,
    /// demo or cancelled startup.
    /// </summary>
    public class LicensingCore
    {
        /// <summary>
        /// Combined as bits. GetLicenseFromServer sets exactly one of CONNECTED, NOT_LICENSED or
        /// NOT_CONNECTED and may add NO_USER_ACCOUNT to CONNECTED; GetClientProfile may add
        /// FIRST_RUN. NONE remains only when RetrieveLicense stops before the login.
        /// </summary>
        [Flags]
        public enum StartupStateFlags
        {
            NONE = 0,
            CONNECTED = 1,
            NOT_CONNECTED = 2,
            FIRST_RUN = 4,
            NO_USER_ACCOUNT = 8,
            NOT_LICENSED = 16
        }

        /// <summary>
        /// Builds a default license profile without contacting the server. Declining the prompt
        /// cancels booting and returns false; otherwise the demo environment is set up with empty
        /// account info.
        /// </summary>
        public static bool LicenseDemoUser()
        {
            ILicense demoLicense = YALicenseFactory.CreateDefaultYAClientLicense();
            IYAClientID clientId = new YAClientID(UserInfo.CurrentUserFullName, demoLicense);
            IYAClientProfile2 cp = new YAClientProfile2(new YAAccountInfo(), clientId.License);
            if (!LicensingManager.ShowMessage("errorlowercase", "errorinit", "rs_startupindemomode", "", true))
            {
                FastBootManager.Instance.CancelBooting();
                return false;
            }

            LicensingManager.SetupDemoEnvironment(cp.License, cp.YAAccountInfo);

            return true;
        }

        /// <summary>
        /// Returns true only for a non-demo license whose environment was set up; continueBootup
        /// separately tells the caller whether to keep booting, so false with continueBootup true
        /// means startup goes on as demo. A null license (no authenticated user) returns false and
        /// leaves continueBootup as the caller set it.
        /// </summary>
        public static bool LicenseCurrentUser(bool ignoreError, bool forceOffline, ref bool continueBootup)
        {
            StartupStateFlags sstate;
            string errorMessage;

            IYAClientProfile2 cp = null;
            ILicense license = RetrieveLicense(ignoreError, out cp, out sstate, out errorMessage);

            // Connected means some flag was set and NOT_CONNECTED is not among them; e.g.
            // CONNECTED|FIRST_RUN and NOT_LICENSED give true, while NONE and
            // NOT_CONNECTED|FIRST_RUN give false.
            AppSettingsService.Instance.ConnectedToYAServer =
                                (!((sstate & StartupStateFlags.NOT_CONNECTED) != 0)) && (sstate != StartupStateFlags.NONE);

            if (license == null)
            {
                return false;
            }

            bool demo = IsDemo(license);

            if (demo)
            {
                // With ignoreError, which LocalSessionInit passes in teleworker mode, no prompt is
                // shown and no demo environment is set up here; the caller may then license again
                // through LicenseCurrentTWUser.
                if (ignoreError)
                {
                    continueBootup = true;
                    return false;
                }

                if (ContinueStartup(true, forceOffline, sstate, errorMessage, false))
                {
                    continueBootup = true;
                    LicensingManager.SetupDemoEnvironment(cp.License, cp.YAAccountInfo);
                    return false;    // Was not an error...return false just to continue the booting process
                }
                else
                {
                    continueBootup = false;
                    return false;
                }
            }
            else
            {
                // A failed environment setup stops booting even though a full license was found.
                if (!LicensingManager.SetupEnvironment(cp.License, cp.YAAccountInfo))
                {
                    continueBootup = false;
                    return false;
                }

                continueBootup = true;
                return true;
            }
        }

        /// <summary>
        /// Licenses against the teleworker server. isdemo ends false only when the license is not
        /// demo, carries an enabled feature with ID 2 and gets the full environment, which also
        /// switches on teleworker mode. Returns false if no user is authenticated or a prompt is
        /// declined, leaving isdemo as the caller set it.
        /// </summary>
        public static bool LicenseCurrentTWUser(ref bool isdemo, out StartupStateFlags startupStateFlags)
        {
            IYAClientProfile2 cp = null;
            string errorMessage = "";
            ILicense license = RetrieveLicense(false, out cp, out startupStateFlags, out errorMessage);

            AppSettingsService.Instance.ConnectedToYAServer =
                                (!((startupStateFlags & StartupStateFlags.NOT_CONNECTED) != 0)) && (startupStateFlags != StartupStateFlags.NONE);

            if (license == null)
            {
                return false;
            }

            bool demo = IsDemo(license);

            // twMode true makes the connection and licensing prompts use the teleworker messages,
            // which carry no server address.
            if (!ContinueStartup(demo, false, startupStateFlags, errorMessage, true))
            {
                return false;
            }

            // Assume demo until the full-license branch below clears it.
            isdemo = true;

            if (demo)
            {
                LicensingManager.SetupDemoEnvironment(cp.License, cp.YAAccountInfo);
            }
            else if (!SoftphoneLicensed(cp.License.Features))
            {
                if (!LicensingManager.ShowMessage("errorlowercase", "errorinit", "rs_startupnosoftphonelicense%%" + license.UserId, "", true))
                {
                    FastBootManager.Instance.CancelBooting();
                    return false;
                }

                LicensingManager.SetupDemoEnvironment(cp.License, cp.YAAccountInfo);
            }
            else
            {
                LicensingManager.SetupEnvironment(cp.License, cp.YAAccountInfo);
                AppSettingsService.Instance.RunInTeleworkerMode = true;
                isdemo = false;
            }

            return true;
        }

        /// <summary>
        /// Order matters: the server profile, or an empty fallback, is written to license.dat and
        /// then read back, so the returned license is what LicenseLoader accepts from the file
        /// rather than the server's object. Returns null with sstate NONE when no user is
        /// authenticated; problems saving or loading throw.
        /// </summary>
        private static ILicense RetrieveLicense(bool ignoreError, out IYAClientProfile2 cp, out StartupStateFlags sstate, out string errorMsg)
        {
            cp = null;
            errorMsg = "";
            sstate = StartupStateFlags.NONE;

            if (!LicensingManager.DetermineAuthenticatedUser())
            {
                return null;
            }

            // This default license only seeds the client ID sent to the server; license is
            // overwritten by LoadLicense below.
            ILicense license = YALicenseFactory.CreateDefaultYAClientLicense();

            IYAClientProfile2 clientProfile = null;
            StartupStateFlags startupStateFlags;
            string errorMessage;

            // Retrieve user license from the server
            GetClientProfile(GetClientId(license), out clientProfile, out startupStateFlags, out errorMessage, ignoreError);

            // Save license into a dat file
            SaveLicense(clientProfile.License);

            // Load the local .dat file that was just saved
            LoadLicense(LicenseIdentityFactory.CreateYAClientLicenseIdentity(), out license, false);

            //Map back a couple of things
            cp = clientProfile;
            errorMsg = errorMessage;
            sstate = startupStateFlags;

            return license;
        }

        /// <summary>
        /// True when any feature has ID 2 and is enabled; a null or empty array gives false.
        /// </summary>
        private static bool SoftphoneLicensed(IFeature[] features)
        {
            if ((features == null) || (features.Length == 0))
                return false;

            for (int i = 0; i < features.Length; i++)
            {
                if ((features[i].ID == 2) && features[i].Enabled)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the flags in a fixed priority: NOT_CONNECTED, then NO_USER_ACCOUNT, then
        /// NOT_LICENSED, then demo, so at most one message is shown. Returns false, after
        /// cancelling booting, only when the user declines; e.g. CONNECTED|NO_USER_ACCOUNT with
        /// demo true shows only the no-account message.
        /// </summary>
        private static bool ContinueStartup(bool demo, bool forceOffline, StartupStateFlags startupStateFlags,
                                            string errorMessage, bool twMode)
        {
            string ip;
            string port;
            GetServerData(out ip, out port);

            bool result = true;

            if ((startupStateFlags & StartupStateFlags.NOT_CONNECTED) != 0)
            {
                // With forceOffline the connection failure is silent and result stays true, so
                // startup continues.
                if (!forceOffline)
                {
                    if (twMode)
                    {
                        result = LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_twconnectionfailed", errorMessage, true);
                    }
                    else
                    {
                        // The configured server address and port are appended to the message key
                        // after %% markers.
                        result = LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_connectionfailed%%" + ip + "%%" + port, errorMessage, true);
                    }
                }

                if (!result)
                {
                    FastBootManager.Instance.CancelBooting();
                    return false;
                }
            }
            else if ((startupStateFlags & StartupStateFlags.NO_USER_ACCOUNT) != 0)
            {
                // NO_USER_ACCOUNT is only ever set together with CONNECTED, so this branch means
                // the server answered but returned no usable domain login.
                if (!LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_noaccount%%" + UserInfo.CurrentUserFullName, null, true))
                {
                    FastBootManager.Instance.CancelBooting();
                    return false;
                }
            }
            else if ((startupStateFlags & StartupStateFlags.NOT_LICENSED) != 0)
            {
                if (twMode)
                {
                    result = LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_twnotlicensed", errorMessage, true);
                }
                else
                {
                    result = LicensingManager.ShowMessage("errorlowercase", "errorinit", "startup_notlicensed%%" + ip + "%%" + port, errorMessage, true);
                }

                if (!result)
                {
                    FastBootManager.Instance.CancelBooting();
                    return false;
                }
            }
            else if (demo)
            {
                // Reached for a demo license when none of the failure flags is set; this is an
                // informational prompt that can still cancel booting.
                if (!LicensingManager.ShowMessage("infolowercase", "startup_demo", "startup_demooffline", null, true))
                {

                    FastBootManager.Instance.CancelBooting();
                    return false;
                }
            }

            return true;
        }

        private static IYAClientID GetClientId(ILicense license)
        {
            return new YAClientID(UserInfo.CurrentUserFullName, license);
        }

        /// <summary>
        /// FIRST_RUN is added on top of whatever login outcome GetLicenseFromServer recorded.
        /// </summary>
        private static void GetClientProfile(IYAClientID clientId, out IYAClientProfile2 clientProfile, out StartupStateFlags startupStateFlags, out string errorMessage, bool ignoreError)
        {
            GetLicenseFromServer(clientId, out clientProfile, out errorMessage, out startupStateFlags, ignoreError);

            if (LicensingManager.IsFirstRun())
                startupStateFlags |= StartupStateFlags.FIRST_RUN;
        }

        /// <summary>
        /// Both values default to the localized undefined text, then come from Settings when it
        /// exists; a missing key makes the NameValueCollection return null.
        /// </summary>
        private static void GetServerData(out string ip, out string port)
        {
            ip = LocalizationHelper.LoadString("rs_undefined", YA.ResourceHelper.GetResourceManager());
            port = LocalizationHelper.LoadString("rs_undefined", YA.ResourceHelper.GetResourceManager());

            if (MainYA.Settings != null)
            {
                ip = MainYA.Settings["YAAccountInfo_ServerIP"];
                port = MainYA.Settings["YAAccountInfo_ServerPort"];
            }
        }

        /// <summary>
        /// Login failures are not thrown: an ApplicationException is recorded as NOT_LICENSED and
        /// any other exception as NOT_CONNECTED, and the message is kept for the prompt. A null
        /// profile from the proxy fails at the DomainLogin check and is handled as NOT_CONNECTED.
        /// On every failure the finally block builds a profile from empty account info and the
        /// client's license, so callers get a non-null profile.
        /// </summary>
        private static void GetLicenseFromServer(IYAClientID clientId,
                out IYAClientProfile2 clientProfile, out string errorMessage,
                out StartupStateFlags startupStateFlags, bool ignoreError)
        {
            bool loginSuccess = false;
            clientProfile = null;
            errorMessage = "";
            startupStateFlags = StartupStateFlags.NONE;

            try
            {
                Log.LogInfo("LicensingManager", "Getting client profile for " + clientId.UserID);
                clientProfile = YA3.YALoginServiceProxy.Login(clientId);
                loginSuccess = true;

                startupStateFlags = StartupStateFlags.CONNECTED;

                // An empty domain login or the literal nodomain\nouserid counts as no user
                // account.
                if ((clientProfile.YAAccountInfo.DomainLogin.Length == 0) ||
                    (clientProfile.YAAccountInfo.DomainLogin == "nodomain\\nouserid"))
                    startupStateFlags |= StartupStateFlags.NO_USER_ACCOUNT;

                // The finally block still runs after this return, but loginSuccess is true, so the
                // server profile is kept.
                return;
            }
            catch (ApplicationException ae)
            {
                loginSuccess = false;

                startupStateFlags = StartupStateFlags.NOT_LICENSED;
                errorMessage = ae.Message;

                if (!ignoreError)
                    Log.LogWarning("LicensingManager", "Failed to retrieve client profile from server: " + ae);

                return;
            }
            catch (Exception e)
            {
                loginSuccess = false;

                startupStateFlags = StartupStateFlags.NOT_CONNECTED;
                errorMessage = e.Message;

                if (!ignoreError)
                    Log.LogWarning("LicensingManager", "Failed to connect to the server: " + e);

                return;
            }
            finally
            {
                if (!loginSuccess)
                {
                    // The client's own license gets an empty feature array, which is what IsDemo
                    // treats as demo.
                    IFeature[] features = new IFeature[0];
                    clientId.License.Features = features;
                    clientProfile = new YAClientProfile2(new YAAccountInfo(), clientId.License);
                }
            }
        }

        /// <summary>
        /// Writes the license to license.dat in the roamable user data directory. Corrupted and
        /// IOError are logged and thrown with the loader's message appended; other results pass
        /// silently.
        /// </summary>
        private static void SaveLicense(ILicense license)
        {
            string errormsg;
            LicenseLoader.Result result = LicenseLoader.SaveLicense(
                                            Win32Utility.RoamableUserDataDirectory + "\\license.dat",
                                            license, out errormsg);

            switch (result)
            {
                case LicenseLoader.Result.Corrupted:
                    {
                        string msg = LocalizationHelper.LoadString(
                                "rs_the_license_file_is_corrupted_cannot_save_license", YA.ResourceHelper.GetResourceManager()) + errormsg;
                        Log.LogError("LicensingManager", msg);
                        throw new Exception(msg);
                    }

                case LicenseLoader.Result.IOError:
                    {
                        string msg = LocalizationHelper.LoadString(
                                "rs_an_io_error_occurred_while_saving_the_license", YA.ResourceHelper.GetResourceManager()) + errormsg;
                        Log.LogError("LicensingManager", msg);
                        throw new Exception(msg);
                    }
            }
        }

        /// <summary>
        /// Reads license.dat and normalizes the result: Invalid and unrecognized results throw,
        /// Demonstration swaps in a default license, and CommunityExpiration copies features,
        /// expiry and runs left onto a fresh default license.
        /// </summary>
        private static void LoadLicense(ILicenseIdentity licenseId, out ILicense license, bool ignoreExpiry)
        {
            string errormsg;
            LicenseLoader.Result result = LicenseLoader.LoadLicense(licenseId,
                                            Win32Utility.RoamableUserDataDirectory +
                                            "\\license.dat", out license, out errormsg, false);

            switch (result)
            {
                case LicenseLoader.Result.Corrupted:
                    {
                        string msg = LocalizationHelper.LoadString(
                                "rs_cannot_license_user_x_the_license_file_is_corrupted%%" + licenseId.UserId, YA.ResourceHelper.GetResourceManager()) + errormsg;
                        Log.LogError("LicensingManager", msg);
                        throw new Exception(msg);
                    }

                case LicenseLoader.Result.IOError:
                    {
                        string msg = LocalizationHelper.LoadString(
                                "rs_cannot_license_user_x_the_license_file_is_corrupted%%" + licenseId.UserId, YA.ResourceHelper.GetResourceManager()) + errormsg;
                        Log.LogError("LicensingManager", msg);
                        throw new Exception(msg);
                    }

                // RetrieveLicense passes false for ignoreExpiry, so an expired file ends licensing
                // with an exception there.
                case LicenseLoader.Result.Expired:
                    {
                        if (ignoreExpiry)
                            break;

                        LicensingManager.HideSplash();
                        Log.LogError("LicensingManager", "The license for " + licenseId.UserId + " has expired.  Please contact your System Administrator.");
                        throw new Exception("The license for " + licenseId.UserId + " has expired.  Please contact your System Administrator.");
                    }

                case LicenseLoader.Result.Invalid:
                    {
                        LicensingManager.HideSplash();
                        Log.LogError("LicensingManager", "The license for " + licenseId.UserId + " is invalid.  Please contact your System Administrator.");
                        throw new Exception("The license for " + licenseId.UserId + " is invalid.  Please contact your System Administrator.");
                    }

                case LicenseLoader.Result.CommunityExpiration:
                    {
                        ILicense communityLicense = YALicenseFactory.CreateDefaultYAClientLicense();
                        communityLicense.Features = license.Features;
                        communityLicense.ExpiryDate = license.ExpiryDate;
                        communityLicense.RunsLeft = license.RunsLeft;

                        license = communityLicense;
                        break;
                    }

                case LicenseLoader.Result.Demonstration: // Replace with the default license
                    license = YALicenseFactory.CreateDefaultYAClientLicense();
                    break;

                case LicenseLoader.Result.OK:  // Let it pass
                    break;

                default:
                    Log.LogError("LicensingManager", "Unexpected error during licensing.  Please contact your System Administrator.");
                    throw new Exception("Unexpected error during licensing.  Please contact your System Administrator.");
            }
        }

        /// <summary>
        /// Returns true when the license has no features or none of them has ID 1; e.g. features
        /// with IDs 2 and 3 give true, and IDs 1 and 2 give false. A null Features array throws in
        /// the loop.
        /// </summary>
        private static bool IsDemo(ILicense license)
        {
            bool isDemoLicense = false;

            foreach (IFeature feature in license.Features)
            {
                if (feature.ID == 1)
                {
                    isDemoLicense = true;
                    break;
                }
            }

            return (license.Features.Length == 0) ||
                   ((license.Features.Length >= 1) && !isDemoLicense);
        }
    }

    #region Main

    /// <summary>
    /// Entry point and boot-time hooks that pick remote or local licensing and set up teleworker
    /// mode.
    /// </summary>
    public class MainYA
    {
        private const string noSplash = "-nosplash";
        private const string startInTray = "-tray";

        private MainYA()
        {
        }

        /// <summary>
        /// Shared configuration for the process: filled in Main, handed to MainClass.YASettings in
        /// Init, read by GetServerData and rewritten by PrepareForTeleworker. It must be set before
        /// Init, which reads ErrorReportServerUri from it.
        /// </summary>
        public static NameValueCollection Settings;

        [STAThread]
        public static void Main(string[] args)
        {
            List<string> argsList = new List<string>();

            // Convert arguments to lower case
            foreach (string s in args)
            {
                // Lower-casing makes the switch checks case-insensitive, e.g. -NoSplash matches
                // -nosplash.
                argsList.Add(s.ToLower());
            }

            NameValueCollection config = (NameValueCollection)ConfigurationManager.GetSection("YASettings");

            // Copies the YASettings section, so the two added keys and later teleworker edits
            // leave the section object itself unchanged; the capacity leaves room for the two
            // extra entries. A missing section makes config null and throws here.
            Settings = new NameValueCollection(config.Count + 2, config);

            // Stored as the strings True or False.
            Settings.Add("ShowSplash", (!argsList.Contains(noSplash)).ToString());
            Settings.Add("StartInTray", (argsList.Contains(startInTray)).ToString());

            Init();
        }

        /// <summary>
        /// Wires the session-end handler and the settings before anything else, and switches on
        /// error reporting before the single-instance check. Only the first instance runs the
        /// migration, library setup and boot, and SingletonApp.Shutdown runs even if they throw.
        /// </summary>
        public static void Init()
        {
            SystemEvents.SessionEnded += new SessionEndedEventHandler(OnSessionEnded);
            MainClass.YASettings = Settings;

            Thread.CurrentThread.Name = "MainThread";

            SingletonApp.Name = "YASingletonRunner";

            // Error boxes and unhandled exceptions send their report to the server the settings name.
            ErrorDetector.ServerUri = new Uri(Settings["ErrorReportServerUri"]);
            ErrorDetector.ApplicationInfoBuilder = new ApplicationInfoBuilder();
            ErrorDetector.PromptUser = true;
            ErrorDetector.On = true;

            if (!MainClass.AlreadyStarted())
            {
                try
                {
                    // The migration's -1 result is ignored, so startup continues with whatever
                    // settings folder exists.
                    YA.UpdateSettings.Update();

                    MainClass.InitializeLibraries("yac.log", "ya.cfg");

                    FastBootManager fbm = FastBootManager.Instance;
                    // bm_Progress is subscribed before Start so it sees the App Settings Service
                    // completion that triggers licensing.
                    fbm.Progress += new FastBootManager.ProgressEventHandler(bm_Progress);

                    MainClass.Start(fbm);
                }
                finally
                {
                    SingletonApp.Shutdown();
                }
            }
        }

        #region RDP/Citrix
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Reports a remote session when GetSystemMetrics with index 0x1000 returns nonzero.
        /// </summary>
        private static bool RunInCitrixMode()
        {
            int rc;

            try
            {
                NameValueCollection rdpDebugging = ConfigurationManager.GetSection("RDPDebugging")
                                                    as NameValueCollection;

                // If an RDPDebugging section exists and its Debugging value is anything but the
                // exact string false, detection is skipped and false is returned. A section
                // without a Debugging key throws here and is logged as a console session.
                if ((rdpDebugging == null) || rdpDebugging.Get("Debugging").Equals("false"))
                {
                    rc = GetSystemMetrics(0x1000);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Log.LogError("Main", "Failed to detect the running mode, assuming the application is running in a console session.");

                return false;
            }

            return (!(rc == 0));
        }

        /// <summary>
        /// Remote sessions are licensed without teleworker or offline handling. Booting is
        /// cancelled only when continueBootup stays false, which includes the case of no
        /// authenticated user, so a demo startup proceeds.
        /// </summary>
        private static void RemoteSessionInit()
        {
            /* Licensing for Remote Session */
            bool continueBootup = false;
            if (!YA3.LicensingCore.LicenseCurrentUser(false, false, ref continueBootup))
            {
                if (!continueBootup)
                {
                    MainClass.bootingCanceled = true;
                    FastBootManager.Instance.CancelBooting();
                }
            }
        }

        /// <summary>
        /// Reads the teleworker and offline state from the store and passes it to
        /// LicenseCurrentUser as ignoreError and forceOffline. A normal license returns true and
        /// ends here; the teleworker path runs only when licensing returned false, booting
        /// continues, the client is not offline and teleworker settings are enabled.
        /// </summary>
        private static void LocalSessionInit()
        {
            TeleworkerSettings twSettings = ((Store)StoreService.Instance)["TeleworkerSettings"] as TeleworkerSettings;
            bool isTW = (twSettings != null) && twSettings.Enabled;

            // The offline service's entry in the store is looked up by its type's full name, and
            // any non-empty list counts as offline.
            ArrayList offlineMarkers = ((Store)StoreService.Instance)[OfflineService.Instance.GetType().FullName] as ArrayList;
            bool isOffline = (offlineMarkers != null) && (offlineMarkers.Count > 0);

            bool continueBootup = false;
            if (!YA3.LicensingCore.LicenseCurrentUser(isTW, isOffline, ref continueBootup))
            {
                if (!continueBootup)
                {
                    MainClass.bootingCanceled = true;
                    FastBootManager.Instance.CancelBooting();
                    return;
                }

                if (!isOffline)
                {
                    if (isTW)
                    {
                        RegisterTeleworker(twSettings);

                        StartTunnelService();

                        //Use teleworker license profile instead
                        PrepareForTeleworker();
                        bool isdemo = true;
                        LicensingCore.StartupStateFlags startupStateFlags;

                        // Failure only sets bootingCanceled here; where a prompt was declined,
                        // LicensingCore has already called CancelBooting.
                        if (!YA3.LicensingCore.LicenseCurrentTWUser(ref isdemo, out startupStateFlags))
                        {
                            MainClass.bootingCanceled = true;
                            return;
                        }

                        // Tunnels are kept only for a full teleworker license; a demo outcome
                        // stops them.
                        if (isdemo == true)
                        {
                            StopTunnels();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Exits the application when the Windows session ends, such as at logoff or shutdown.
        /// </summary>
        private static void OnSessionEnded(object sender, SessionEndedEventArgs e)
        {
            MainClass.Exit();
        }
        #endregion

        #region TW Specific

        /// <summary>
        /// Points the three server address keys at the local machine and republishes Settings to
        /// MainClass; the ports are left as configured.
        /// </summary>
        private static void PrepareForTeleworker()
        {
            Settings["YAAccountInfo_ServerIP"] = "127.0.0.1";
            Settings["WiredRedServer_IP"] = "127.0.0.1";
            Settings["TelephonyServerIP"] = "127.0.0.1";

            MainClass.YASettings = Settings;
        }

        private static void StopTunnels()
        {
            SslTunnelService tunnelService = SslTunnelService.Instance;
            tunnelService.StopTunnels();
        }

        /// <summary>
        /// Initializes and configures the tunnel, then either starts it or, when no certificate is
        /// ready, only requests one. Errors are shown to the user but not returned, so
        /// LocalSessionInit goes on to the teleworker login either way.
        /// </summary>
        private static void StartTunnelService()
        {
            SslTunnelService tunnelService = SslTunnelService.Instance;
            tunnelService.Initialize();

            string errorMsg = String.Empty;

            if (!tunnelService.InitTunnel(ref errorMsg))
            {
                tunnelService.ShowMessage("errorlowercase", "erroruppercase", errorMsg, "");
                return;
            }

            // Check to see if the certificate is present.
            // If not, retrieve it.
            if (!tunnelService.IsCertificateReady)
            {
                // Only the certificate request happens in this case; no tunnel is started in this
                // call.
                tunnelService.RetrieveCertificate();
            }
            else
            {
                if (!tunnelService.StartTunnel(ref errorMsg))
                {
                    tunnelService.ShowMessage("errorlowercase", "erroruppercase", errorMsg, "");
                }
            }
        }

        #endregion

        #region Tele-worker utility functions

        /// <summary>
        /// Skips registration when DN is null, blank or all zeros (e.g. "000"), since the pattern
        /// also matches the empty trimmed string. Errors are logged and swallowed so they cannot
        /// stop booting.
        /// </summary>
        private static void RegisterTeleworker(TeleworkerSettings twsets)
        {
            try
            {
                if ((twsets.DN == null) || Regex.IsMatch(twsets.DN.Trim(), "^0*$"))
                {
                    // If DN is not set or is 0, no need to register IP with MAC address
                    return;
                }

                Telephony.SoftPhone.RegisterMACAddressWithTWGateway(twsets.GatewayIP, twsets.DN, "");
            }
            catch (Exception e)
            {
                Log.LogError("Main", "RegisterMACAddress", e);
            }
        }

        #endregion

        /// <summary>
        /// Licensing is triggered from the boot progress event at the moment the App Settings
        /// Service completes its service power-up phase; the service is then looked up to store the
        /// session mode. Every event, including that one, is forwarded to MainClass.bm_Progress,
        /// and exceptions are logged and rethrown.
        /// </summary>
        private static void bm_Progress(FastBootManager.ProgressEventArgs args)
        {
            try
            {
                if ((args.BootAction == FastBootManager.BootActionType.Complete) &&
                    (args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup) &&
                    (args.BootableName == "App Settings Service"))
                {
                    AppSettingsService settings =
                        (AppSettingsService)ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

                    settings.CitrixMode = RunInCitrixMode();

                    if (settings.CitrixMode)
                    {
                        Log.LogInfo("Main", "YA is running in a remote session (Citrix Mode)");
                        RemoteSessionInit();
                    }
                    else
                    {
                        Log.LogInfo("Main", "YA is running in a console session");
                        LocalSessionInit();
                    }
                }

                MainClass.bm_Progress(args);
            }
            catch (Exception e)
            {
                Log.LogError("Main", "bm_Progress", e);
                throw;
            }
        }
    }

    #endregion
}
