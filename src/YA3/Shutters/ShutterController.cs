/*
 * Builds the docked shutter panels when the application boots and removes them at shutdown.
 * Initialize creates each shutter window in a fixed order, some only when feature-table checks
 * pass. It registers the communications shutter, and the ACD controller when ACD is enabled, as
 * call handlers on the phone watcher. It then adds every collected panel to the docking manager
 * and asks the phone watcher to query new calls. Shutdown saves, hides and disposes each window,
 * clears the list and shuts down the two separate controllers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Branding;
using SyriFen.MSN;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using SyriFen.PIM;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.Shutters.CommunicationsShutter;
using SyriFen.YA3.Shutters.ACD;
using SyriFen.YA3.Shutters.ContactShutter;


namespace SyriFen.YA3.Shutters
{
	[Bootable(BootableType.DockingManager)]
	[Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.YA3.Services.DialService.DialService")]
	[Prerequisite("SyriFen.YA3.MainWindowController")]
	[MainUIThreadMember()]
	[Prerequisite("SyriFen.MSN.MSNMessengerService")]
	[Prerequisite("SyriFen.YA3.ContactResolver.ContactResolverService")]
	[Prerequisite("SyriFen.Framework.ActionListService")]
	[Prerequisite("SyriFen.Framework.OfflineService")]
	[Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
	public class ShutterController : StandardService, IBootable
	{
        /// <summary>
        /// Holds shutter windows in creation order; docking in Initialize and teardown in Shutdown
        /// both walk this order.
        /// </summary>
        private readonly List<ShutterWindow> shutters = new List<ShutterWindow>();
        /// <summary>
        /// Stays null unless the ACD feature is enabled, which is why Shutdown tests it before use.
        /// </summary>
        private SyriFen.YA3.Shutters.ACD.ACDShutterController acdShutterController = null;
		private SyriFen.YA3.Shutters.ContactShutter.ContactShutterController contactShutterController = null;

		#region IBootable Members

		public void Initialize()
		{
            // phone
            PhoneWatcher phoneWatcher = (PhoneWatcher)App.ServiceRegistry.Lookup("PhoneWatcher");

            // The communications shutter is always created first, and the phone watcher is reused
            // below for the ACD handler and the call query.
            shutters.Add((ShutterWindow)ConfigureCommunicationsShutter(phoneWatcher));

            OfflineService offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
            
            // The settings shutter appears if any one of these four features is available or the
            // application is offline; note these checks use Available while LaunchPad and ACD test
            // Enabled.
            if (App.FeatureTable[(int)YAFeature.CallForwarding].Available ||
                App.FeatureTable[(int)YAFeature.DoNotDisturb].Available ||
                App.FeatureTable[(int)YAFeature.AutoAnswer].Available ||
                App.FeatureTable[(int)YAFeature.Presence].Available ||
                offlineService.GetOffline())
            {
                shutters.Add((ShutterWindow)ConfigureSettingsShutter());
            }

            if (App.FeatureTable[(int)YAFeature.LaunchPad].Enabled)
            {
                shutters.Add(ConfigureDashboardShutter());
            }

            shutters.Add(new HistoryShutter.HistoryShutter());

		    // The ACD controller is not a window in the list; it only joins the phone watcher's
		    // handlers and is shut down on its own.
		    if (App.FeatureTable[(int)YAFeature.ACD].Enabled)
			{
				acdShutterController = new ACDShutterController();
				phoneWatcher.CallHandlers.Add(acdShutterController);
			}

			contactShutterController = new ContactShutterController();

			// Dock each panel
			IDockingManager dockingManager = (IDockingManager)App.DockingManagerRegistry.Lookup("YADockingManager");
			foreach (ShutterWindow s in shutters)
			{
				dockingManager.Add(s.DockablePanel); 

				// This is an exact, case-sensitive string match against "True", so any other
				// stored text leaves the panels shown.
				if( MainClass.YASettings["StartInTray"] != Boolean.TrueString )
					s.DockablePanel.Show();
			}
 
			// Query Active Calls since last restart.
			phoneWatcher.QueryNewCallsSuggested();

			started = true;
		}

        private static CommunicationsShutter.CommunicationsShutter ConfigureCommunicationsShutter(PhoneWatcher phoneWatcher)
        {
            CommunicationsShutter.CommunicationsShutter shutter = new CommunicationsShutter.CommunicationsShutter();
            phoneWatcher.CallHandlers.Add(shutter);
           
            return shutter;
        }

        private static SettingsShutter.SettingsShutter ConfigureSettingsShutter()
        {
            return new SettingsShutter.SettingsShutter();
        }

        private static DashboardShutter.DashboardShutter ConfigureDashboardShutter()
        {
            return new DashboardShutter.DashboardShutter();
        }

        /// <summary>
        /// Each window saves its state before it is hidden and disposed; clearing the list
        /// afterwards means a later Initialize does not dock stale windows.
        /// </summary>
        public void Shutdown()
		{
			foreach (ShutterWindow s in shutters)
			{
				s.SaveState();
				s.Hide();
				s.Dispose();
			}

            shutters.Clear();
			if (acdShutterController != null)
				acdShutterController.Shutdown();
			if (contactShutterController != null)
				contactShutterController.Shutdown();

			started = false;
		}

		/// <summary>
		/// Fixed identifier "Shutters" reported to the bootstrapper.
		/// </summary>
		public string ID
		{
			get { return "Shutters"; }
		}

		#endregion
	}
}
