/*
 * Builds the application's PhoneWatcher at boot: it gets one phone chosen by the DefaultDevice
 * setting, a fixed set of call handlers plus handlers gated by feature flags, and is then
 * published in the service registry under "PhoneWatcher". Initialize must run before Shutdown,
 * because Shutdown walks the handler list of the watcher kept in the shared field. On shutdown,
 * six known handler types are picked out of that list, keyed by their EnumServiceType value, and
 * stopped one key at a time. The tray icon is both created and disposed through the main UI
 * thread.
 */
using System;
using System.Collections.Generic;
using SyriFen.Framework;
using SyriFen.Telephony.Management;
using SyriFen.YA3.Services.DialService;
using SyriFen.YA3.Calllog;
using System.Windows.Forms;
using SyriFen.YA3.CommunicationWindow;
using SyriFen.YA3.PopupWindow;
using SyriFen.YA3.Shutters.CommunicationsShutter;
using SyriFen.BootStrapper;
using SyriFen.Presence.WiredRedService;
using SyriFen.MSN;

namespace SyriFen.YA3.Services.TelephonyService
{
    /// <summary>
    /// Client class that registers Call Handlers for the Telephony Service
    /// </summary>
    [Prerequisite("SyriFen.Framework.OfflineService")]
    [Prerequisite("SyriFen.MSN.MSNMessengerService")]
    [Prerequisite("SyriFen.Framework.ActionListService")]
    [Prerequisite("SyriFen.YA3.ContactResolver.ContactResolverService")]
    [Prerequisite("SyriFen.YA3.MainWindowController")]
    [Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
    [Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
    [Bootable(BootableType.Service)]
    [Prerequisite("SyriFen.YA3.AppSettingsService")]
    public class PhoneWatcherSetupService : StandardService,  IBootable 
    {
        /// <summary>
        /// Set only by Initialize; Shutdown reads its CallHandlers, so it holds the state shared
        /// between the two.
        /// </summary>
        private PhoneWatcher phoneWatcher;

        /// <summary>
        /// Dumps a new default set of call handlers into the requested Telephony Service
        /// </summary>
        public void Initialize() 
      {
             // Add a default set of Telephony Call Handlers
             phoneWatcher = new PhoneWatcher(YAApplication.Phone);

             // Determine which Phone Type to plug into the Phone Watcher
             AppSettingsService appSettingsService =
                 (AppSettingsService)App.ServiceRegistry.Lookup(
                     typeof(AppSettingsService).FullName);
             // Only one phone is watched: SoftPhone when the setting equals DeviceType.SoftPhone,
             // and HardPhone for any other device type.
             if ( appSettingsService.DefaultDevice == 
                 SyriFen.Telephony.DeviceType.SoftPhone
                 )
             {
                 phoneWatcher.AddPhoneToWatch(
                     YAApplication.SoftPhone);
             }
             else
             {
                 phoneWatcher.AddPhoneToWatch(
                     YAApplication.HardPhone
                     );
             }

             //add the CallHandlers
             phoneWatcher.CallHandlers.Add(new DialService.DialService());
             // TelephonyObserver is not among the types Shutdown collects, so it gets no Shutdown
             // call there.
             phoneWatcher.CallHandlers.Add(new TelephonyObserver());
             phoneWatcher.CallHandlers.Add(new Calllog.CallLogService());
             phoneWatcher.CallHandlers.Add(
                 new CommunicationWindowController() );
             phoneWatcher.CallHandlers.Add(
                 new PopupWindowController());
             // The shared instance is initialized before it joins the handler list, and Shutdown
             // later calls its Shutdown.
             HidActionService hidService = HidActionService.Instance;
             hidService.Initialize();
             phoneWatcher.CallHandlers.Add(
                 hidService );
             // Feature-gated handlers such as this one and TelephonyStatusMonitor are not
             // collected by Shutdown either.
             if (App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
             {
                 phoneWatcher.CallHandlers.Add
                     (new KnowledgeManagement.KMPopupModule());
             }

             // Add Telephony Status Monitor Call Handler
             if (App.FeatureTable[(int)YAFeature.MSN].Enabled)
             {
                 phoneWatcher.CallHandlers.Add
                     (new TelephonyStatusMonitor());
             }

             //need to put the tray icon on the UI thread
             App.MainUIThread.Execute(
                 new MethodInvoker( 
                     delegate()
                     {
                         // The TrayIcon is constructed inside the delegate, so its creation also
                         // runs on the main UI thread.
                         phoneWatcher.CallHandlers.Add(
                             new SyriFen.YA3.TrayIcon.TrayIcon() );
                     }
                     )
                 );

             // Registered only after the handler list is built, so services that look up
             // "PhoneWatcher" get the configured watcher.
             App.ServiceRegistry.Add( "PhoneWatcher", phoneWatcher );

             // The started flag is set only as the last step, after registration.
             this.started = true;
        }

        private void AddCommShutter()
      {
          // Registers the shutter as a call handler first, then shows its dockable panel.
          CommunicationsShutter comm = new CommunicationsShutter();
          this.phoneWatcher.CallHandlers.Add(comm) ;
          comm.DockablePanel.Show();
      }

      /// <summary>
      /// Shut down all Telephony related services 
      /// </summary>
        public void Shutdown()
        {
            // Each handler type may appear only once, since Dictionary.Add throws on a repeated
            // key. Keying by the EnumServiceType value lets shutdown go in the enum's numeric
            // order instead of list order.
            Dictionary<int, ICallHandler> handlers = new Dictionary<int,ICallHandler>();
            foreach (ICallHandler myHandler in phoneWatcher.CallHandlers)
            {
                if (myHandler is TrayIcon.TrayIcon)
                    handlers.Add((int)EnumServiceType.TrayIcon, myHandler);
                if (myHandler is CommunicationWindowController)
                    handlers.Add((int)EnumServiceType.CommunicationWindow, myHandler);
                if (myHandler is PopupWindowController)
                    handlers.Add((int)EnumServiceType.PopupWindow, myHandler);
                if (myHandler is DialService.DialService)
                    handlers.Add((int)EnumServiceType.DialService, myHandler);
                if (myHandler is HidActionService)
                    handlers.Add((int)EnumServiceType.HidActionService, myHandler);
                if (myHandler is Calllog.CallLogService)
                    handlers.Add((int)EnumServiceType.CallLogService, myHandler);

            }
            //shutdown the handlers
            for(int x = (int)EnumServiceType.TrayIcon; x <= handlers.Count; x++)
            {
                // Every key in the range is read through the indexer, so the loop relies on the
                // collected keys forming an unbroken run that starts at TrayIcon's value. For
                // example, with six handlers collected and TrayIcon equal to 1, keys 1 through 6
                // are visited.
                ICallHandler tmpHandler = handlers[x];

                if (tmpHandler is TrayIcon.TrayIcon)
                {
                    // Disposal is sent to the main UI thread, the same thread that created the
                    // tray icon in Initialize.
                    App.MainUIThread.Execute(
                        new MethodInvoker(delegate()
                    {
                        ((TrayIcon.TrayIcon)tmpHandler).DisposeTrayIcon();
                    }));
                }
                if (tmpHandler is CommunicationWindowController)
                    ((CommunicationWindowController)tmpHandler).Shutdown();
                if (tmpHandler is PopupWindowController)
                    ((PopupWindowController)tmpHandler).Shutdown();
                if (tmpHandler is DialService.DialService)
                    ((DialService.DialService)tmpHandler).Shutdown();
                if (tmpHandler is HidActionService)
                    ((HidActionService)tmpHandler).Shutdown();
                if (tmpHandler is Calllog.CallLogService)
                    ((Calllog.CallLogService)tmpHandler).Shutdown();
            }
        }

        /// <summary>
        /// Returns a constant name that does not depend on any instance state.
        /// </summary>
        public String ID
        {
            get
            {
                return "PhoneWatcherSetupService";
            }
        }
    }

}
