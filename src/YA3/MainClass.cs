/*
 * Drives the client's startup and shutdown. AlreadyStarted detects a running instance and raises
 * its window. InitializeLibraries points the store and log at files in the user data directory.
 * Start registers PIM sources, drag sources, services and assemblies with a FastBootManager, boots
 * them while a splash form runs on its own thread, then runs the Windows Forms message loop.
 * bm_Progress reacts to boot progress to apply the language, choose a device or fetch a
 * certificate, and sets bootingCanceled when no device is chosen. Exit tears down the device, boot
 * manager, UI thread and Forms application in that order.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Application;
using App = SyriFen.Framework.App;
using SyriFen.BootStrapper;
using SyriFen.Branding;
using SyriFen.Controls;
using SyriFen.Controls.Services;
using SyriFen.Framework;
using SyriFen.Framework.HelpService;
using SyriFen.Library;
using SyriFen.Power;
using SyriFen.PIM;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.YA3
{
    /// <summary>
    /// Main class that handles all of the presentation.
    /// </summary>
    public class MainClass
    {
        /// <summary>
        /// Created on the splash thread in ShowSplashScreen and set back to null in Start's finally
        /// block. HandleException treats a non-null value as "UI is showing". CheckDPI and
        /// UpdateSplashScreen call Invoke on it with no null check, so it must already exist when
        /// they run.
        /// </summary>
        private static Splash splashScreen;   // The Splash screen the is displayed first thing.
        /// <summary>
        /// Set to true only in bm_Progress, when the boot manager is shutting down or the device
        /// choice fails. Start reads it after bm.Boot() returns to decide whether to enter the
        /// message loop.
        /// </summary>
        public static bool bootingCanceled;
        /// <summary>
        /// Assigned from Start's argument before the splash thread starts, because ShowSplashScreen
        /// subscribes the splash's CloseSplash to this manager's BootCompleted event.
        /// </summary>
        private static FastBootManager bm; //instance of this class that is created at startup.  We keep a local copy so that we can view the boot process and update the splash screen

        /// <summary>
        /// ShowSplashScreen indexes this on the splash thread, so it must be filled before Start
        /// runs.
        /// </summary>
        public static NameValueCollection YASettings;   // Stores the settings in memory

        /// <summary>
        /// Every member is static, so the private constructor stops instances from being created.
        /// </summary>
        private MainClass()
        {
        }

        // Exit - Call this function to exit the system
        /// <summary>
        /// This method is just a wrapper for a Thread safe shutdown
        /// </summary>
        public static void Exit()
        {
            // Each teardown step has its own try/catch, so a throw is logged and the next step
            // still runs.
            try
            {
                // Close the current device
                DeviceChooser.CloseDevice();
            }
            catch (Exception ex)
            {
                Log.LogError("MainExit", "Problem closing device", ex);
            }

            try
            {
                // Call the boot manager to shutdown.
                FastBootManager.Instance.Shutdown();
            }
            catch (Exception ex)
            {
                Log.LogError("MainExit", "Caught exception from BootManager.Shutdown()", ex);
            }

            try
            {
                // And Exit the main thread.
                App.MainUIThread.Shutdown();
            }
            catch (Exception ex)
            {
                Log.LogError("MainExit", "Caught exception from MainUIThread.Shutdown()", ex);
            }

            try
            {
                // Exit the main UI thread & Windows Version.
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception ex)
            {
                Log.LogError("MainExit", "Caught exception from Application.Exit()", ex);
            }
        }

        /// <summary>
        /// Tries three windows in turn, all found by titles built from the branded product name:
        /// the main window, then the tray tooltip window, then this process's splash if it is
        /// visible.
        /// </summary>
        private static void BringMainWindowToFront()
        {
            // Looks up the product name under the invariant culture's name, so every title built
            // below comes from that one value.
            string instName = (string)AppBrand.GetElement("Product Name", System.Globalization.CultureInfo.InvariantCulture.Name);

            string wndTitle = instName + " Main Window";
            // A null class name matches on title alone; IntPtr.Zero means no such window exists.
            IntPtr wndHnd = Win32Utility.FindWindow((string)null, wndTitle);
            if (wndHnd != IntPtr.Zero)
            {
                // it seems ok to send this!
                Win32Utility.SendMessage(
                    wndHnd, 24, 17, 0);
                return;
            }

            // This is the tooltip for the systray icon
            wndTitle = instName + " Handle Calls Using";
            // BringToFront returns false when no window with the tray tooltip title is found,
            // which is the only case that falls through to the splash.
            if (!Win32Utility.BringToFront(wndTitle))
            {
                // It's not registered yet, so raise the 'loading splash'
                if (splashScreen != null
                    && splashScreen.Handle != IntPtr.Zero && splashScreen.Visible)
                {
                    wndTitle = instName + " Splash";
                    Win32Utility.BringToFront(wndTitle);
                }
            }
        }

        // Checks whether this is already running, then brings it to the front
        public static bool AlreadyStarted()
        {
            // Branding is loaded before the window search because BringMainWindowToFront reads the
            // product name from AppBrand.
            if (SingletonApp.IsAppStarted())
            {
                BrandingInit();
                BringMainWindowToFront();
                return true;
            }
            return false;
        } //AlreadyStarted

        /// <summary>
        /// Both names are combined with the user data directory. Because Path.Combine returns the
        /// second argument unchanged when it is rooted, an absolute logFile or configFile bypasses
        /// that directory.
        /// </summary>
        public static void InitializeLibraries(string logFile, string configFile)
        {
            StoreService.StoreLocation = Path.Combine(
                SyriFen.Application.Environment.UserDataDirectory, configFile);

            Log.FileName = Path.Combine(
                  SyriFen.Application.Environment.UserDataDirectory, logFile);

            ((Store)StoreService.Instance).SoapBinder = GetBinder();

            // write a blank line in the log to help distinguish one run
            // from another in the log file.
            Log.NewLine();
        }

        /// <summary>
        /// Each AddTypeToList call pairs a type name with a namespace and an assembly name. Nested
        /// types are written with a dot, as in "ShutterWindow.State". The binder is attached to the
        /// store in InitializeLibraries, so every stored type it must read back needs an entry
        /// here.
        /// </summary>
        private static SoapDeserializationBinder GetBinder()
        {
            SoapDeserializationBinder binder = new SoapDeserializationBinder();

            // SyriFen.YA3
            //
            binder.AddTypeToList(
                "TeleworkerSettings", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList(
                "ShutterWindow.State", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList(
                "AppSettingsService.Settings", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList(
                "AdvisoryMessageHolder", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList(
                "ForwardProfile", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList(
                "ForwardProfileList", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList(
                "DestinationsList", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList("ScreenPopInfoTable", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList("Destination", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList("PolicyList", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList("ForwardProfile", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList("Destination", "SyriFen.YA3", "ClientCore");
            binder.AddTypeToList("ScreenPopInfo", "SyriFen.YA3", "ClientCore");

            // SyriFen.YA3.Services
            //
            binder.AddTypeToList(
                "PresenceMode", "SyriFen.YA3.Services", "ClientCore");

            // SyriFen.YA3.CallLogWindow
            //
            binder.AddTypeToList(
                "CallLogWindow.CallLogWindowSettings",
                "SyriFen.YA3.CallLogWindow", "ClientCore");

            // SyriFen.YA3.Shutters.ContactShutter
            //
            binder.AddTypeToList(
                "ContactInfoWindowSettings",
                "SyriFen.YA3.Shutters.ContactShutter", "ClientCore");
            
            // SyriFen.YA3.CommunicationWindow
            //
            binder.AddTypeToList(
                "CommunicationWindow.CommunicationWindowSettings",
                "SyriFen.YA3.CommunicationWindow", "ClientCore");
            binder.AddTypeToList(
                "CommunicationWindow.PersistableState",
                "SyriFen.YA3.CommunicationWindow", "ClientCore");


            // SyriFen.KMUserInterface.KMWindow
            //
            binder.AddTypeToList(
                "SyriFen.KMUserInterface.KMWindow.KMWindowSettings",
                "SyriFen.KMUserInterface.KMWindow", "ClientCore");

            // SyriFen.YA3 in YADefs.dll
            //
            binder.AddTypeToList(
                "CallType", "SyriFen.YA3", "YADefs");

            // SyriFen.Telephony in Framework.dll
            //
            binder.AddTypeToList(
                "LineForwardInfo", "SyriFen.Telephony", "Framework");

            // SyriFen.Framework in Controls.dll
            //
            binder.AddTypeToList(
                "DockingForm.State", "SyriFen.Framework", "Controls");
            binder.AddTypeToList(
                "DockablePanel.State", "SyriFen.Framework", "Controls");
            
            //PIMFramework
            binder.AddTypeToList(
                "ContactIndexingSettings",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");

            binder.AddTypeToList(
                "ContactLocationList",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "NodeInfoHash",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "NodeInfoList",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "ContactLocation",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "ContactLocation.KeyPair",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "NodeInfo",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "NodeInfoList",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");
            binder.AddTypeToList(
                "TreeInfo",
                "SyriFen.DesktopAssistant.PIM",
                "SyriFen.DesktopAssistant.PIM");


            binder.AddTypeToList(
                "DbSettings",
                "SyriFen.Database",
                "SyriFen.Database");
            
            //For PIM Services
            binder.AddTypeToList(
                "PIMViewSource",
                "SyriFen.PIM",
                "SyriFen.PIM");
            binder.AddTypeToList(
                "PIMConfig",
                "SyriFen.PIM",
                "SyriFen.PIM");
            binder.AddTypeToList(
                "WellKnownObject",
                "SyriFen.PIM",
                "SyriFen.PIM");

            // PolicyBasedForwarder
            binder.AddTypeToList(
                "SyriFen.PolicyBasedForwarding.PolicyConditionEnum",
                "SyriFen.PolicyBasedForwarding",
                "YADefs");

            // The same binder instance is assigned to the store, so entries added above are the
            // whole list it knows.
            return (binder);
        }

        /// <summary>
        /// Runs on the background thread started in Start, so the splash form belongs to this
        /// thread. Other threads reach it only through Invoke. ShowDialog blocks this thread until
        /// the splash closes, which BootCompleted or Start's finally block triggers.
        /// </summary>
        private static void ShowSplashScreen()
        {
            // Show a starting form.
            splashScreen = new Splash();
            splashScreen.UpdateStatus(
                LocalizationHelper.LoadString(
                "checkingenvironment", ResourceHelper.GetResourceManager()));

            bm.BootCompleted += splashScreen.CloseSplash;
            // The comparison is ordinal against "False", so "false" or a missing key leaves the
            // splash visible. A match shrinks the form to 0x0 and places it at -10000,-10000
            // rather than skipping it, so the dialog still runs and can receive Invoke calls.
            if (YASettings["ShowSplash"] == bool.FalseString)
            {
                splashScreen.Size = new System.Drawing.Size(0, 0);
                splashScreen.Location = new System.Drawing.Point(-10000, -10000);
                splashScreen.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            }
            
            // LicensingManager is handed the same form instance.
            LicensingManager.splashScreen = splashScreen;

            splashScreen.ShowDialog();
        }

		private static void UpdateSplashScreen()
		{
			// Invoke marshals UpdateStrings onto the splash thread and waits for it to finish.
			splashScreen.Invoke(new MethodInvoker(splashScreen.UpdateStrings));
		}
		
		public static Assembly ResolveAssembly(Object sender, ResolveEventArgs e){
			// These parts now build into this one assembly. Only the simple name before the first
			// comma is compared, so the version, culture and
			// key token of the request are ignored.
			string name=e.Name.Split(',')[0];
			// For example, "SyriFen.PIM, Version=…, Culture=neutral" becomes "SyriFen.PIM" and
			// returns this assembly.
			switch(name){
				case "ContactsService":
				case "IContactsService":
					return Assembly.GetExecutingAssembly();
				case "PIMSearchService":
				case "PIMFramework":
				case "SearchService":
					return Assembly.GetExecutingAssembly();
				case "SyriFen.Database":
					return Assembly.GetExecutingAssembly();
				case "SyriFen.PIM":
					return Assembly.GetExecutingAssembly();
			}
			// Any other name returns null, so this handler leaves the request unresolved.
			return null;
		}
		
        /// <summary>
        /// This IS the main execution thread.
        /// </summary>
        public static void Start(FastBootManager bootman)
        {
            // Must be assigned before the splash thread starts, since ShowSplashScreen subscribes
            // to bm.BootCompleted.
            bm = bootman;
            try
            {
                // Registered first, so assembly loads requested later during boot pass through
                // ResolveAssembly.
                AppDomain.CurrentDomain.AssemblyResolve+=new ResolveEventHandler(ResolveAssembly);

                // Throws ApplicationException when YA.brf is missing; the general catch below
                // shows that as "problemstartingup".
                BrandingInit();

                PIMRegistry.AddSource((IPIMSource)PIMSources.OutlookEx);

				//"Lower" expectations on Op Sys side
				if (System.Environment.OSVersion.Version.Major < 6)
				{
					//Add this older source if we're on an old OS
					PIMRegistry.AddSource(PIMSources.WAB);
				}

				PIMRegistry.AddSource((IPIMSource)PIMSources.LotusNotes);
                PIMRegistry.AddSource(PIMSources.Act);

                SyriFen.PIM.DragAndDrop.DragSourceManager.RegisterDragSourceFactory(new SyriFen.PIM.DragAndDrop.OutlookDragSourceFactory());
                SyriFen.PIM.DragAndDrop.DragSourceManager.RegisterDragSourceFactory(new SyriFen.PIM.DragAndDrop.GoldMineDragSourceFactory());
                SyriFen.PIM.DragAndDrop.DragSourceManager.RegisterDragSourceFactory(new SyriFen.PIM.DragAndDrop.ACTDragSourceFactory());
                SyriFen.PIM.DragAndDrop.DragSourceManager.RegisterDragSourceFactory(new SyriFen.PIM.DragAndDrop.AddressBookDragSourceFactory());
                SyriFen.PIM.DragAndDrop.DragSourceManager.RegisterDragSourceFactory(new SyriFen.PIM.DragAndDrop.WordPhoneDragSourceFactory());
                System.Collections.Hashtable notes = new System.Collections.Hashtable();
                // The Lotus Notes drag source gets the configured password from that source's
                // settings under the key "PASSWORD".
                notes["PASSWORD"] = PIMSources.LotusNotes.Configuration["Password"].Data;
                SyriFen.PIM.DragAndDrop.DragSourceManager.RegisterDragSourceFactory(new SyriFen.PIM.DragAndDrop.LotusNotes6DragSourceFactory(), notes);

                PIMSources.OutlookEx.SetRenderer((SyriFen.PIM.OutlookEx.OutlookDataObjectRenderer)new SyriFen.PIM.OutlookEx.OutlookPrivateMessagesRenderer());

                // The main UI thread's synchronizing object is cast to Form here, so it must be a
                // Form or this cast throws.
                UIEventHandler.SetGlobalSyncObject((Form)App.MainUIThread.SynchronizingObject);

                // This has to be set for all Telephony calls!
                Utilities.Events.SynchronizingObject = App.MainUIThread.SynchronizingObject;

                MessageBoxForm.SynchronizingObject = App.MainUIThread.SynchronizingObject;

                // The splash runs on its own thread so it can keep painting while bm.Boot() runs
                // here. IsBackground keeps that thread from holding the process open.
                new Thread(
                    new ThreadStart(ShowSplashScreen)) { IsBackground = true }
                .Start();

                // Hands the boot manager the main UI thread before any bootables are registered or
                // booted.
                bm.UIThread = App.MainUIThread;

                SanityChecker.CheckForOSandUser();

                /* Register the EXE libraries */

                bm.RegisterBootable(typeof(ActionListService));
                bm.RegisterBootable(typeof(OfflineService));
                bm.RegisterBootable(typeof(StoreService));
                // DatabaseStoreService must be registered after
                // StoreService.
                bm.RegisterBootable(typeof(DatabaseStoreService));
                bm.RegisterBootable(typeof(IdleService));
                bm.RegisterBootable(typeof(LanguageService));
                bm.RegisterBootable(typeof(PowerService));
                bm.RegisterBootable(typeof(HelpService));
                bm.RegisterBootable(typeof(RemotingSetupService));
                bm.RegisterBootable(typeof(RingtoneService));
                bm.RegisterBootable(typeof(DiagnosticsUpdateService));

                /* Register the Controls */

                bm.RegisterAssembly(Assembly.GetAssembly(typeof(AppearanceService)));

                /* Register the appropriate addons */

                // MSN Messenger Layer
                bm.RegisterAssembly(Assembly.GetAssembly(typeof(SyriFen.MSN.MSNMessengerService)));

                // Contacts Service Layer
                bm.RegisterAssembly(Assembly.GetAssembly(typeof(SyriFen.Contacts.ContactsService)));

                // Open the Wire Red Assemblies
                // Presence Layer
                bm.RegisterBootable(typeof(WiredRedClientService));

                //KMSearch
                bm.RegisterAssembly(System.Reflection.Assembly.GetAssembly(typeof(SyriFen.Search.KMSearch.KMIndex)));
				
				//PIMFramework
				bm.RegisterAssembly(Assembly.GetAssembly(typeof(SyriFen.DesktopAssistant.PIM.ContactIndexingPropertySheet)));

                // Registers this executable's own assembly, which also holds the parts
                // ResolveAssembly redirects to it.
                bm.RegisterAssembly(typeof(MainClass).Assembly);

                // FINALLY: 
                // Load up any additional projects not explicitly linked in. 
				const string extensionsDir = "./extensions";
				// The relative path resolves against the process's current directory, not the
				// startup path. Any failure is only logged, so boot continues without extensions.
				try{
					DirectoryInfo dir=new DirectoryInfo(extensionsDir);
					if(dir.Exists){
					bm.RegisterAssembliesInDirectory(extensionsDir);
					}
				}catch(Exception ex){
					Log.LogError("Main","Failed to register extension assemblies in directory "+extensionsDir,ex);
				}
				
                // Boot everything
                bm.Boot();

                // Application.Run() with no form keeps pumping messages until Exit calls
                // Application.Exit.
                if (!bootingCanceled)
                {
                    // Mono's X11 driver lets each thread's message loop take the X events of every
                    // window; this thread has no window, and Exit ends the process there (MainWindow).
                    if (Type.GetType("Mono.Runtime") != null)
                        Thread.Sleep(Timeout.Infinite);
                    System.Windows.Forms.Application.Run();
                }
            }
            catch (SyriFen.Library.MailslotStreamServer.AppInstanceDetectedException ex)
            {             
                // Instance-detection failures get their own message key,
                // "problemstartinguperror138".
                HandleException("problemstartinguperror138", ex);
            }
            catch (Exception ex)
            {
                HandleException("problemstartingup", ex);
            }
            finally
            {
                // Runs on every path out of Start. It unsubscribes the splash and closes it on its
                // own thread if it is not yet disposed, then clears the field so HandleException
                // no longer sees a visible UI.
                if (splashScreen != null)
                {
                    bm.BootCompleted -= splashScreen.CloseSplash;
                    if (!splashScreen.IsDisposed)
                    {
                        splashScreen.Invoke(new MethodInvoker(splashScreen.CloseSplash));
                    }
                    splashScreen = null;
                }

                // If this is still here then the Main Thread is still
                // running. This call is harmless if the main thread
                // is already stopped.
                App.MainUIThread.Shutdown();
            }
        }

        /// <summary>
        /// Asks the splash thread whether the screen DPI is the desired one. Invoke returns the
        /// delegate's bool result boxed, hence the cast. When the DPI differs, the splash is hidden
        /// while the modal warning is up and restored afterwards.
        /// </summary>
        private static void CheckDPI()
        {
            if (!(bool)splashScreen.Invoke(new Splash.CheckDPIDelegate(splashScreen.IsDesiredDPI)))
            {
                splashScreen.Invoke(new MethodInvoker(splashScreen.HideSplash));
                SyriFen.Controls.MessageHelper.ShowModalMessage("warninglowercase", "warninguppercase", "warningwrongdpi", string.Empty, ResourceHelper.GetResourceManager());
                splashScreen.Invoke(new MethodInvoker(splashScreen.RestoreSplash));        
            }
        }

        /// <summary>
        /// Log the exception messages and show the error message boxes.
        /// </summary>
        private static void HandleException(string message, Exception e)
        {
            // Every startup error is logged here, whether or not a message box follows.
            Log.LogError("Main", "Initialization error", e);

            // Sets the user's language on the calling thread before a localized message box is
            // built.
            LanguageService.SetUserLanguageOnThread(Thread.CurrentThread);
            // With no splash there is no UI to show a message in, so the error is logged a second
            // time instead.
            if (splashScreen != null) // The UI is showing. Tell the user!            
            {
                SyriFen.Controls.MessageHelper.ShowModalMessage("errormainwindow", "erroruppercase", message, e, ResourceHelper.GetResourceManager());
            }
            else
            {
                // Log to prevent hidden exception
                Log.LogError("Main", "Shutting down error", e);
            }
        }

        /// <summary>
        /// Listen to messages coming from the FastBootManager.
        /// For the UI, just kill whatever it is doing and return to the prompt.
        /// </summary>
        /// <param name="args"></param>
        public static void bm_Progress(FastBootManager.ProgressEventArgs args)
        {
            // Two cases are handled. The first is a bootable completing its powerup phase, for the
            // AppSettingsService, TelephonyControllerService or SslTunnelService IDs. The second
            // is the telephony service starting its shutdown. Anything else is ignored.
            try
            {
                // This local shadows the static bm field and reads FastBootManager.Instance.
                FastBootManager bm = FastBootManager.Instance;
                if (args.BootAction == FastBootManager.BootActionType.Complete &&
                    args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup)
                {
                    if (args.BootableID == "SyriFen.YA3.AppSettingsService")
                    {
                        // Language and culture are applied only after AppSettingsService
                        // completes. CheckDPI then runs after the culture is set, so its warning
                        // is loaded under that culture.
                        LanguageService ls = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
                        ls.SetCurrentLanguageOnThread(Thread.CurrentThread);
                        App.MainUIThread.SetCulture(ls.CurrentLanguageCode);
                        LocalizationHelper.SetCurrentCulture(new System.Globalization.CultureInfo(ls.CurrentLanguageCode, true));
                        CheckDPI();
                    }
                    else if (args.BootableID == "SyriFen.Telephony.TelephonyControllerService")
                    {
                        // The splash strings are refreshed before the device chooser is shown.
                        UpdateSplashScreen();

                        // Short-circuit: when the manager is already shutting down, ChooseDevice
                        // is never called. A false return from ChooseDevice also cancels booting.
                        if (bm.IsShuttingDown ||
                            !DeviceChooser.ChooseDevice(splashScreen))
                        {
                            bootingCanceled = true;
                            // Returning sets no further state, so Start sees bootingCanceled after
                            // Boot returns and skips the message loop.
                            return;
                        }
                    }
                    else if (
                        args.BootableID ==
                        "SyriFen.YA3.SslTunnelService"
                        && !AppSettingsService.Instance.RunInTeleworkerMode
                        && SslTunnelService.Instance.PendingRetrieving)
                    {
                        // Runs only when not in teleworker mode and a certificate is still pending
                        // retrieval.
                        SslTunnelService.Instance.RetrieveCertificate();
                    }
                }
                else if (args.BootAction == FastBootManager.BootActionType.Initialize
                    && args.BootPhase == FastBootManager.BootPhaseType.ServiceShutdown)
                {
                    if (args.BootableID == "SyriFen.Telephony.TelephonyControllerService")
                    {
                        // Fires at the start of the telephony service's shutdown phase, before
                        // that service itself shuts down.
                        DeviceChooser.Shutdown();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("Main", "OnProgress", e);
                // The error is logged and then rethrown, so the boot manager still receives it.
                throw;
            }
        }

        /// <summary>
        /// Called by both AlreadyStarted and Start. It needs YA.brf beside the executable, and the
        /// enforcer is set only after AppBrand loads that file.
        /// </summary>
        private static void BrandingInit()
        {
            string brandingFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, "YA.brf");
            if (!File.Exists(brandingFilePath))
            {
                throw new ApplicationException("No Branding file (.brf) found");
            }
            AppBrand.Initialize(brandingFilePath);
            BrandingControl.Enforcer = new ClientBrandingEnforcer();
        }
    }
}
