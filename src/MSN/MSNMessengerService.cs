/*
 * Connects the application to the Messenger and Communicator COM clients and exposes their
 * contacts and presence through the presence-service interfaces. Initialize starts an STA thread
 * that owns a hidden form and a message loop; under Mono it borrows the main UI thread's
 * synchronizing object instead. SetEnabled then queues a worker on that thread, which creates the
 * COM objects, picks the MSN and LCS services, attaches event handlers and fills a synchronized
 * contacts table. The COM event handlers keep that table current and raise this class's events
 * asynchronously, and lookups read the table directly from the caller's thread. Chat and the
 * on-the-phone setters are marshalled onto the same thread and waited for, and Shutdown releases
 * everything there before joining the thread for up to five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Presence;
using MSNMessenger;

namespace SyriFen.MSN
{
    #region MSNMessengerService
    /// <summary>
    /// All real work goes through the single instance returned by Instance. Its COM objects are
    /// created by a worker queued onto synchronizingObject. Lookups and status getters read its
    /// fields from whatever thread calls them, while chat and on-the-phone requests are first
    /// marshalled onto the thread behind synchronizingObject.
    /// </summary>
    [Bootable(BootableType.Service)]
    [Prerequisite("SyriFen.YA3.Services.ShowMessageService")]
    public class MSNMessengerService : StandardService, IBootable, IMSNMessengerService
	{
        #region Singleton Pattern
        /// <summary>
        /// Backing field for Instance; stays null until the first Instance call.
        /// </summary>
        private static MSNMessengerService singletonInstance;

        /// <summary>
        /// Creates the instance lazily under a lock on the type object, so two threads racing on
        /// the first call still share one object; the constructor is private, so within this class
        /// Instance is the way to obtain it.
        /// </summary>
        public static MSNMessengerService Instance
        {
            get
            {
                lock (typeof(MSNMessengerService))
                {
                    if (singletonInstance == null)
                    {
                        // The constructor loads every status image from embedded resources, so the
                        // first caller pays that cost while holding the lock.
                        singletonInstance = new MSNMessengerService();
                    }
                    return singletonInstance;
                }
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Cache of presence contacts keyed by GetContactKey, for example "MSN:" followed by the
        /// lowercased sign-in name. Hashtable.Synchronized guards single reads and writes;
        /// GetContacts and GetContactsByDisplayName also lock SyncRoot while enumerating Values.
        /// CleanUpMSN clears the whole table, whatever the provider of each entry.
        /// </summary>
        private readonly Hashtable contactsTable = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Written by SetEnabled; IsEnabled, LocalOnline and the initialization worker read them to
        /// decide which providers' contacts are cached and which COM events are acted on.
        /// </summary>
        private bool msnEnabled, lcsEnabled;

        /// <summary>
        /// These two lists and chatStatusImages are indexed by the integer value of a contact's
        /// PresenceStatus in GetStatusImage, so the order in which the constructor adds images has
        /// to follow that enum's numbering; each holds seven images, positions 0 to 6.
        /// </summary>
        private readonly ImageList msnImages;
        private readonly ImageList communicatorImages;
        private readonly List<Image> chatStatusImages;

        /// <summary>
        /// Holds a LiveMessengerClass, or a WindowsMessengerClass when the first one fails to
        /// construct, and is null after CleanUpMSN. messengerServices is its Services collection,
        /// enumerated once per initialization.
        /// </summary>
        private IMessengerClass messenger;
        private IEnumerable messengerServices;
        /// <summary>
        /// Communicator counterpart of messenger and messengerServices, released by CleanUpLCS.
        /// </summary>
        private IMessengerClass communicator;
        private IEnumerable lcsServices;

        /// <summary>
        /// windowsMessengerService receives the MSN service whose id the worker labels Live
        /// Messenger, msnMessengerService receives any other service mapped to MSN, and
        /// communicatorService receives the service mapped to LCS. Services mapped to neither
        /// provider are disposed during initialization.
        /// </summary>
        private IMessengerService windowsMessengerService;
        private IMessengerService msnMessengerService;
        private IMessengerService communicatorService;

        /// <summary>
        /// Last known local sign-in status per service; MISTATUS_UNKNOWN means it was never read or
        /// the read threw. They are refreshed in OnMyStatusChange, tested bitwise in LocalOnline
        /// and LocalOffline, and compared by equality in the image, string and LocalStatus getters.
        /// </summary>
        private MISTATUS localWindowsMessengerStatus;
        private MISTATUS localMsnMessengerStatus;
        private MISTATUS localCommunicatorStatus;

        /// <summary>
        /// Set when OnMyStatusChange sees a provider offline and cleared when that provider is next
        /// seen online, at which point its contacts are reloaded; both start false because
        /// initialization already loads the table.
        /// </summary>
        private bool refreshMsnContacts;
        private bool refreshLcsContacts;
        
        /// <summary>
        /// Supplies the localized status text used by MsnStatusToStatusString, read from this
        /// assembly's SyriFen.MSN.Messages resources.
        /// </summary>
        private readonly ResourceManager resourceManager;
        /// <summary>
        /// Turned on by the constructor regardless of configuration, so every PopulateContactsTable
        /// call is timed and logged.
        /// </summary>
        private readonly BooleanSwitch performanceSwitch = new BooleanSwitch("PerformanceSwitch", "A switch to enable performance logging");
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the resource manager and the three image sets; no COM object or thread is created
        /// here.
        /// </summary>
        private MSNMessengerService()
        {
            resourceManager = new ResourceManager("SyriFen.MSN.Messages", Assembly.GetExecutingAssembly());
            msnImages = new ImageList();
            msnImages.ImageSize = new Size(16, 16);
            // Positions in this list: 0 and 2 share the away icon, 1 is busy, 3 is the blank icon,
            // 4 and 6 are offline and 5 is online. Each position is shown for the PresenceStatus
            // value with that number.
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnaway.gif"));
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnbusy.gif"));
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnaway.gif"));
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnnothing.gif"));
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnoffline.gif"));
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnonline.gif"));
            msnImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnoffline.gif"));
            
            // Same seven positions for Communicator contacts; position 3 reuses the MSN blank icon
            // and positions 5 and 6 both show online.
            communicatorImages = new ImageList();
            communicatorImages.ImageSize = new Size(16, 16);
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_communicator_away.gif"));
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_communicator_busy.gif"));
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_communicator_away.gif"));
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_msnnothing.gif"));
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_communicator_offline.gif"));
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_communicator_online.gif"));
            communicatorImages.Images.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_communicator_online.gif"));
            
            // Used for SIP contacts; as a List, an index outside 0 to 6 throws
            // ArgumentOutOfRangeException instead of returning null.
            chatStatusImages = new List<Image>();
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_away.png"));
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_busy.png"));
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_away.png"));
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_offline.gif"));
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_offline.gif"));
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_online.png"));
            chatStatusImages.Add(Images.getImage(GetType().Assembly, "SyriFen.MSN.Resources.icon_chat_offline.gif"));

            // Forces timing on whatever value the configured switch had.
            performanceSwitch.Enabled = true;
        }

        /// <summary>
        /// STA background thread that owns the hidden form and its message loop on Windows; under
        /// Mono it ends right after signalling ready.
        /// </summary>
        private Thread comThread;
        /// <summary>
        /// Static target for every marshalled COM call: the hidden form made on comThread, or the
        /// main UI thread's synchronizing object under Mono. It is assigned before ready is set.
        /// </summary>
        internal static ISynchronizeInvoke synchronizingObject;
        /// <summary>
        /// Message loop context run on comThread; ShutdownImpl sets its MainForm just before ending
        /// that loop.
        /// </summary>
        private readonly ApplicationContext comThreadContext = new ApplicationContext();
        /// <summary>
        /// Created anew by each Initialize call and set by StartComThread once synchronizingObject
        /// can be used.
        /// </summary>
        private ManualResetEvent ready;

        /// <summary>
        /// Starts the service once: the started check under lock(this) makes repeat calls no-ops
        /// until Shutdown clears the flag. The service is registered under its full type name
        /// before the thread starts, and the call returns only after the thread has published
        /// synchronizingObject.
        /// </summary>
        public void Initialize()
        {
            lock (this)
            {
                if (!started)
                {
                    ServiceRegistry.Add(GetType().FullName, this);

                    // A fresh unsignalled event per start, so a start after Shutdown waits for its
                    // own thread and not for an old signal.
                    ready = new ManualResetEvent(false);

                    // Need an ST thread for the COM object.
                    comThread = new Thread(new ThreadStart(StartComThread));
                    // Background so the thread does not keep the process alive; the apartment
                    // state is set before Start because it cannot be changed once the thread runs.
                    comThread.IsBackground = true;
                    comThread.SetApartmentState(ApartmentState.STA);
                    comThread.Start();
                    // Blocks until StartComThread sets ready, so synchronizingObject is non-null
                    // for calls made after Initialize returns.
                    ready.WaitOne();
                    started = true;
                }
            }
        }

        /// <summary>
        /// Signature used to marshal ChatImpl through synchronizingObject.Invoke with the contact
        /// as its single argument.
        /// </summary>
        private delegate void ChatImplementor(IPresenceContact contact);

        /// <summary>
        /// Runs on the thread behind synchronizingObject, invoked from Shutdown. It detaches
        /// handlers and disposes the COM objects of both providers there, then, when running on
        /// comThread, ends that thread's loop.
        /// </summary>
        private void ShutdownImpl()
        {
            CleanUpMSN();
            CleanUpLCS();
            // Under Mono this runs on the main UI thread, whose loop goes on.
            if (Thread.CurrentThread != comThread)
                return;
            // With the hidden form as its loop's main form, Mono posts the quit to this thread's loop
            // and not to the window of the thread that opened the display, which left Shutdown
            // waiting its five seconds.
            comThreadContext.MainForm = (Form)synchronizingObject;
            // Ends the current thread's message loop, so Application.Run in StartComThread
            // returns, comThread finishes and Shutdown's Join can complete.
            System.Windows.Forms.Application.ExitThread();
        }

        /// <summary>
        /// Stops the service once per start under lock(this): unregisters it, runs ShutdownImpl
        /// synchronously on the COM thread, then waits up to five seconds for comThread to end.
        /// started is cleared even when Join times out.
        /// </summary>
        public void Shutdown()
        {
            lock (this)
            {
                if (started)
                {
                    ServiceRegistry.Remove(GetType().FullName);

                    // Invoke waits until ShutdownImpl has finished, so the COM objects are
                    // released before the join begins.
                    synchronizingObject.Invoke(new MethodInvoker(ShutdownImpl), null);

                    // Under Mono comThread ended right after signalling ready, so this returns at
                    // once.
                    comThread.Join(5000);

                    started = false;
                }
            }
        }

        /// <summary>
        /// Fixed identifier string for this service.
        /// </summary>
        public string ID
        {
            get
            {
                return "Messenger Integration";
            }
        }

        /// <summary>
        /// Body of comThread: publishes a synchronizing object, signals ready and, outside Mono,
        /// runs a message loop until ShutdownImpl calls ExitThread.
        /// </summary>
        private void StartComThread()
        {
            try
            {
                // Mono's X11 driver lets each thread's message loop take the X events of every
                // window, so a loop here handled the main thread's Expose events (racing its paint)
                // and took the event its scrolls wait for. Under Mono the messenger works on the
                // main UI thread and this thread ends.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    // Messenger calls are marshalled to the main UI thread instead; ready is still
                    // set so Initialize stops waiting.
                    synchronizingObject = MainUIThread.SynchronizingObject;
                    ready.Set();
                    return;
                }
                // We need to create a window (and keep it responsive)
                // for Com messages to be received on this thread.
                // After creating this window, we no longer call 
                // Application.Run directly, so we should end our message loop
                // by calling ExitThread, which will post a WM_QUIT when everything
                // has been shut down.
                Form form = new Form();
                // Borderless and kept off the taskbar; with the off-screen location and 1x1 size
                // set below, the form stays out of sight if it is ever mapped.
                form.FormBorderStyle = FormBorderStyle.None;
                form.ShowInTaskbar = false;
                // The form's window handle is made without showing the form; Invoke and
                // BeginInvoke need that handle to marshal calls onto this thread. (Shown and
                // hidden again, it stayed on the screen under a window manager, which mapped it
                // after the hide.)
                form.Location = new Point(-1000, -1000);
                form.Size = new Size(1, 1);
                // Reading Handle forces the window to be created on this thread; the value itself
                // is not used.
                IntPtr formHandle = form.Handle;

                // Published before ready.Set so the waiting Initialize sees the form.
                synchronizingObject = form;

                ready.Set();

                // Runs the loop on the context rather than on the form, so no form is shown and
                // the loop lasts until ExitThread.
                System.Windows.Forms.Application.Run(comThreadContext);
            }
            catch (ThreadAbortException)
            {
                // Cancels the abort so the thread ends normally instead of the exception being
                // raised again at the end of this catch block.
                Thread.ResetAbort();
            }
        }
        #endregion

        #region Initialization/Shutdown

        /// <summary>
        /// Queues the worker with BeginInvoke and returns at once, so SetEnabled's caller does not
        /// wait for the COM objects; ContactsReady tells subscribers when a provider's contacts are
        /// loaded.
        /// </summary>
        private void InitializeMessengerCOMObject()
        {
            // Long-running events are called on the COM thread.
            synchronizingObject.BeginInvoke(new MethodInvoker(InitializeMessengerCOMObjectWorker), null);
        }

        /// <summary>
        /// Runs on the thread behind synchronizingObject. The MSN part and the LCS part have
        /// separate try blocks, so a failure in one cleans up only that provider and the other
        /// still initializes.
        /// </summary>
        private void InitializeMessengerCOMObjectWorker()
        {
            // Two different services could potentially be initialized at this point
            // (depending on the users environment). First we will try to initialize MSN/WLM (Windows Live Messenger).
            // If this fails (becuase this is a corp client) we will attempt to initialize 
            // LCS (Live Communications Server)/OCS (Office Communications Server).

            // Release the objects and handlers of any earlier initialization first.
            CleanUpMSN();
            // CleanUpMSN has already emptied contactsTable, LCS entries included, so both
            // providers reload below when enabled.
            CleanUpLCS();

            // MSN
            try
            {
                // We need to set these to unknown before we can even check for their status.
                localWindowsMessengerStatus = MISTATUS.MISTATUS_UNKNOWN;
                // With both reset, LocalOnline reports MSN as not online until a service's status
                // is actually read.
                localMsnMessengerStatus = MISTATUS.MISTATUS_UNKNOWN;

                try
                {
                    try
                    {
                        Log.LogInfo("MSNMessengerService", "Initializing Live Messenger");
                        // The Live Messenger class is tried first; any exception while creating it
                        // or reading Services moves on to the Windows Messenger class.
                        messenger = new LiveMessengerClass();
                        messengerServices = messenger.Services;
                        Log.LogInfo("MSNMessengerService", "Initialization succeeded");
                    }
                    catch (Exception x1)
                    {
                        Log.LogWarning("MSNMessengerService", "Initialization failed: " + x1);
                        Log.LogInfo("MSNMessengerService", "Initializing Windows Messenger");

                        // If we cannot initialize Live Messenger then try WindowsMessenger (this should only happen on Windows XP or Longhorn)
                        messenger = new WindowsMessengerClass();
                        // If this also throws, the outer catch logs it and messengerServices stays
                        // null, which skips the rest of the MSN setup.
                        messengerServices = messenger.Services;
                        Log.LogInfo("MSNMessengerService", "Initialization succeeded");
                    }
                }
                catch (Exception x)
                {
                    Log.LogWarning("MSNMessengerService", "Exception caught when initializing Messenger COM object: " + x);
                }

                if (messengerServices != null)
                {
                    // Each service is classified by ServiceNameToPresenceProvider; MSN services
                    // are kept in the fields below, while any other service, or one that throws
                    // while being read, is disposed.
                    foreach (IMessengerService service in messengerServices)
                    {
                        try
                        {
                            PresenceProvider provider = ServiceNameToPresenceProvider(service.ServiceName, service.ServiceId);
                            if (provider == PresenceProvider.MSN)
                            {
                                // For live messenger this guid will match the Live Messenger service (we only want to capture Hotmail presence)
                                if (service.ServiceId == "{E9133EFD-6D33-4a0b-988A-C7B5979C4820}") // Live Messenger
                                {
                                    // The id compared is the one the code labels Live Messenger;
                                    // ServiceNameToPresenceProvider also maps it to MSN.
                                    windowsMessengerService = service;
                                    try
                                    {
                                        // A failed status read leaves UNKNOWN instead of stopping
                                        // the loop.
                                        localWindowsMessengerStatus = windowsMessengerService.MyStatus;
                                    }
                                    catch
                                    {
                                        localWindowsMessengerStatus = MISTATUS.MISTATUS_UNKNOWN;
                                    }
                                }
                                else // Windows Messenger
                                {
                                    // Any other MSN-mapped service, labelled Windows Messenger in
                                    // the code, is kept here.
                                    msnMessengerService = service;
                                    try
                                    {
                                        localMsnMessengerStatus = msnMessengerService.MyStatus;
                                    }
                                    catch
                                    {
                                        localMsnMessengerStatus = MISTATUS.MISTATUS_UNKNOWN;
                                    }
                                }
                            }
                            else
                            {
                                service.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            Log.LogError("MSNMessengerService", "Exception caught in InitializeMessengerCOMObject-MSN", e);
                            service.Dispose();
                        }
                    }

                    // Handlers are attached even when MSN is disabled; each handler then drops
                    // disabled providers' events through IsEnabled.
                    Subscribe(messenger);

                    if (msnEnabled)
                    {
                        // Contacts are loaded only when the provider is enabled, so a disabled
                        // provider adds nothing to the table.
                        PopulateContactsTable(PresenceProvider.MSN);
                    }

                    // If there are any subscribers to the big event, let them know that we're ready to go.
                    if( ContactsReady != null )
                        Events.FireAsync(ContactsReady, this, System.EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // A failure after the COM object exists releases the MSN objects, leaving
                // messenger null for the getters; the LCS setup below still runs.
                Log.LogError("MSNMessengerService", "Exception caught in InitializeMessengerCOMObject-MSN", e);

                CleanUpMSN();
            }

            // LCS/OCS
            try
            {
                // Same pattern as the MSN part for Communicator, with one service kept in
                // communicatorService.
                localCommunicatorStatus = MISTATUS.MISTATUS_UNKNOWN;
                try
                {
                    Log.LogInfo("MSNMessengerService", "Initializing Office Communicator");
                    // A failure to create the object or read Services is logged and leaves
                    // lcsServices null, which skips the rest of this part.
                    communicator = new LCSClass();
                    lcsServices = communicator.Services;
                }
                catch (Exception x)
                {
                    Log.LogWarning("MSNMessengerService", "Exception caught when initializing Messenger COM object for communicator: " + x);
                }

                if (lcsServices != null)
                {
                    foreach (IMessengerService service in lcsServices)
                    {
                        try
                        {
                            PresenceProvider provider = ServiceNameToPresenceProvider(service.ServiceName, service.ServiceId);
                            // Only an LCS-mapped service is kept; every other one is disposed.
                            if (provider == PresenceProvider.LCS)
                            {
                                communicatorService = service;
                                try
                                {
                                    localCommunicatorStatus = communicatorService.MyStatus;
                                }
                                catch
                                {
                                    localCommunicatorStatus = MISTATUS.MISTATUS_UNKNOWN;
                                }
                            }
                            else
                            {
                                service.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            Log.LogError("MSNMessengerService", "Exception caught in InitializeMessengerCOMObject-LCS", e);
                            service.Dispose();
                        }
                    }

                    // Attached even when LCS is disabled; IsEnabled filters its events.
                    Subscribe(communicator);

                    if (lcsEnabled)
                    {
                        // LCS contacts go into the same table under "LCS:" keys.
                        PopulateContactsTable(PresenceProvider.LCS);
                    }

                    // If there are any subscribers to the big event, let them know that we're ready to go.
                    if( ContactsReady != null )
                        Events.FireAsync(ContactsReady, this, System.EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Log.LogError("MSNMessengerService", "Exception caught in InitializeMessengerCOMObject", e);

                // Releases only the LCS objects; the MSN state set up above stays.
                CleanUpLCS();
            }
        }

        /// <summary>
        /// Starts Communicator minimized when its App Paths registry key exists and no process
        /// named "communicator" or "COMMUN~1" is running. It does not wait for the process, so the
        /// initialization queued right after by SetEnabled may run before Communicator is up.
        /// </summary>
        private static void CheckLCSRequirements()
        {
            // In order to get LCS to agree to do anything for us (i.e. return a contact list)
            // we must be running Communicator, which means that we must also be running (or try
            // to run) Outlook. This is because we need to be able to hook into Outlook and
            // some versions of Communicator will not run without an installed version of Outlook
            // that they can find.
            // 
            // The good thing here is that we make it so that the presence information is correct
            // when YA first starts up so we don't have to wait for an OnStatusChange event.

            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\communicator.exe");

            // Check to see if it's already running...
            bool running;
            try
            {
                // If the process list cannot be read, the program is taken as not running, which
                // leads to a launch whenever the registry key exists.
                running = Process.GetProcessesByName("communicator").Length > 0 || Process.GetProcessesByName("COMMUN~1").Length > 0;
            }
            catch (Exception x)
            {
                Log.LogWarning("MSNMessengerService", x.Message);
                running = false;
            }

            if (key != null && !running)
            {
                Log.LogInfo("MSNMessengerService", "In order for LCS presence to be available, Office Communicator must be running when YA starts up. Starting Communicator now...");

                // The Path value is joined directly to the file name, so it has to end with a path
                // separator; a missing value makes ToString throw, and the exception reaches
                // SetEnabled's caller.
                string commPath = key.GetValue("Path").ToString();
                ProcessStartInfo info = new ProcessStartInfo(commPath + "communicator.exe");
                info.WindowStyle = ProcessWindowStyle.Minimized;
                Process communicatorProcess = new Process();
                communicatorProcess.StartInfo = info;
                communicatorProcess.Start();
            }
        }
        #endregion

        #region Eventhandler Subscription and Cleanup
        /// <summary>
        /// Attaches the five handlers; a null object, left when a provider failed to initialize, is
        /// skipped. The cleanup methods call Unsubscribe before disposing the object.
        /// </summary>
        private void Subscribe(IMessengerClass aMessenger)
        {
            // Can get eventhandlers from both COM objects if user is a domain member.
            if (aMessenger == null)
            {
                return;
            }

            // Subscribe to encapsulated COM Object's events
            aMessenger.OnMyStatusChange += new MyStatusChangeHandler(OnMyStatusChange);
            aMessenger.OnContactStatusChange += new ContactStatusChangeHandler(OnContactStatusChange);
            aMessenger.OnContactListAdd += new ContactListAddHandler(OnContactListAdd);
            aMessenger.OnContactListRemove += new ContactListRemoveHandler(OnContactListRemove);
            aMessenger.OnContactFriendlyNameChange += new ContactFriendlyNameChangeHandler(OnContactFriendlyNameChange);
        }

        /// <summary>
        /// Detaching with new delegate instances works because delegates compare equal when they
        /// share target and method.
        /// </summary>
        private void Unsubscribe(IMessengerClass aMessenger)
        {
            // Can get eventhandlers from both COM objects if user is a domain member.
            if (aMessenger == null)
            {
                return;
            }
            // Unsubscribe to encapsulated COM Object's events
            aMessenger.OnMyStatusChange -= new MyStatusChangeHandler(OnMyStatusChange);
            aMessenger.OnContactStatusChange -= new ContactStatusChangeHandler(OnContactStatusChange);
            aMessenger.OnContactListAdd -= new ContactListAddHandler(OnContactListAdd);
            aMessenger.OnContactListRemove -= new ContactListRemoveHandler(OnContactListRemove);
            aMessenger.OnContactFriendlyNameChange -= new ContactFriendlyNameChangeHandler(OnContactFriendlyNameChange);
        }

        /// <summary>
        /// Detaches the handlers while the messenger object is still alive, then disposes both MSN
        /// services and the messenger object and sets every MSN field to null.
        /// </summary>
        private void CleanUpMSN()
        {
            Unsubscribe(messenger);

            // Clears every cached contact, LCS ones included, since both providers share one
            // table.
            contactsTable.Clear();

            if (msnMessengerService != null)
            {
                msnMessengerService.Dispose();
                msnMessengerService = null;
            }
            if (windowsMessengerService != null)
            {
                windowsMessengerService.Dispose();
                windowsMessengerService = null;
            }
            if (messenger != null)
            {
                messenger.Dispose();
                messenger = null;
            }
            windowsMessengerService = null;
            msnMessengerService = null;
            messengerServices = null;
            messenger = null;
        }

        /// <summary>
        /// Counterpart of CleanUpMSN for Communicator; it leaves contactsTable alone, so LCS
        /// entries stay cached until CleanUpMSN or a removal event.
        /// </summary>
        private void CleanUpLCS()
        {
            Unsubscribe(communicator);

            if (communicatorService != null)
            {
                communicatorService.Dispose();
                communicatorService = null;
            }
            if (communicator != null)
            {
                communicator.Dispose();
                communicator = null;
            }
            communicatorService = null;
            lcsServices = null;
            communicator = null;
        }
        #endregion

        #region Contacts Table Manipulation
        /// <summary>
        /// Loads one provider's contact list into contactsTable. MSN reads from messenger and any
        /// other value from communicator; each contact is cached only if its own service maps to
        /// the requested provider and that provider is enabled. An exception stops the loop, keeps
        /// what was cached so far and is logged; the elapsed time is logged when timing is on.
        /// </summary>
        private void PopulateContactsTable(PresenceProvider currentPresenceProvider)
        {
            HiPerfTimer timer = null;

            if (performanceSwitch.Enabled)
            {
                timer = new HiPerfTimer();
                timer.Start();
            }

            try
            {
                IMessengerClass currentMessenger;
                if (currentPresenceProvider == PresenceProvider.MSN)
                {
                    currentMessenger = messenger;
                }
                else
                {
                    currentMessenger = communicator;
                }

                // Returns before any timing output when that provider's COM object does not exist.
                if (currentMessenger == null)
                {
                    return;
                }

                // A contact's own service can differ from the object it came from, which the check
                // below filters.
                List<IMessengerContact> tempContactsList = currentMessenger.MyContacts;

                foreach (IMessengerContact contact in tempContactsList)
                {
                    PresenceProvider contactPresenceProvider = ServiceNameToPresenceProvider(contact.ServiceName, contact.ServiceId);
                    if (currentPresenceProvider == contactPresenceProvider && IsEnabled(contactPresenceProvider))
                    {
                        CacheOrUpdateContactInfo(contact, contactPresenceProvider);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("MsnService", "Could not get contacts.", e);
            }

            if (performanceSwitch.Enabled && timer != null)
            {
                timer.Stop();
            
                Log.LogInfo("MSNMessengerService", "Took " + timer.Duration + 
                    " to get " + currentPresenceProvider + " contacts.");
            }
        }

        /// <summary>
        /// Stores or refreshes one contact in contactsTable and returns the cached object, or null
        /// if anything throws. An existing entry is updated in place, so callers already holding it
        /// see the new status and display name; otherwise a new MSNContact is added.
        /// </summary>
        private IPresenceContact CacheOrUpdateContactInfo(IMessengerContact contact, PresenceProvider contactPresenceProvider)
        {
            // store this information in a hashtable so that later we don't have to deal
            // with the COM interfaces to get presence info
            bool newContact = true;
            string key = GetContactKey(contact.SigninName, contactPresenceProvider);
            try
            {
                IPresenceContact presenceContact;
                // A reused entry keeps its first login name and IsSelf; only status, display name
                // and MSNStatus change.
                if (contactsTable[key] != null)
                {
                    newContact = false;
                    presenceContact = (IPresenceContact)contactsTable[key];
                    presenceContact.PresenceStatus = MsnStatusToPresenceStatus(contact.Status);
                    presenceContact.DisplayName = contact.FriendlyName;
                }
                else
                {
                    // A new entry takes its sign-in name, mapped status, friendly name and IsSelf
                    // from the COM contact.
                    presenceContact = new MSNContact(string.Empty, contact.SigninName, contactPresenceProvider, 
                        MsnStatusToPresenceStatus(contact.Status), contact.FriendlyName, contact.IsSelf);
                }

                MSNContact msnContact = presenceContact as MSNContact;
                if (msnContact != null)
                {
                    msnContact.MSNStatus = contact.Status;
                }
                // Example: a contact reporting MISTATUS_UNKNOWN would map to nostatus, but here it
                // is stored as offline with MSNStatus OFFLINE, so GetStatusString shows the
                // offline text instead of an empty string.
                if (contact.Status == MISTATUSW.MISTATUS_UNKNOWN)
                {
                    presenceContact.PresenceStatus = PresenceStatus.offline;
                    MSNContact mContact = presenceContact as MSNContact;
                    if (mContact != null)
                    {
                        mContact.MSNStatus = MISTATUSW.MISTATUS_OFFLINE;
                    }
                }

                // Only new contacts are inserted; an updated one is already the stored object.
                if (newContact)
                {
                    contactsTable[key] = presenceContact;
                }

                return presenceContact;
            }
            catch (Exception)
            {
                // Any exception is logged as "Offline" and null is returned; OnContactListAdd and
                // OnContactFriendlyNameChange test for null before raising events.
                Log.LogInfo("MSNMessengerService", "Offline");
            }

            return null;
        }

        /// <summary>
        /// Removes the entry under this contact's key and returns what was removed, or null when
        /// nothing was cached.
        /// </summary>
        private IPresenceContact RemoveCachedInfo(IMessengerContact contact, PresenceProvider contactPresenceProvider)
        {
            string key = GetContactKey(contact.SigninName, contactPresenceProvider);
            IPresenceContact presenceContact = contactsTable[key] as IPresenceContact;
            if (presenceContact != null)
            {
                contactsTable.Remove(key);
            }
            return presenceContact;
        }

        /// <summary>
        /// Key of an already cached contact, taken from its own login name and provider.
        /// </summary>
        private static string GetContactKey(IPresenceContact contact)
        {
            return GetContactKey(contact.LoginName, contact.PresenceProvider);
        }

        /// <summary>
        /// Builds the table key from a provider prefix and the login name. Example: ("Bob", LCS)
        /// gives "LCS:bob" and ("Bob", SIP) gives "SIMPLE:bob", so lookups ignore case for these
        /// three providers, while any other provider gets "???:" with the name's case kept.
        /// </summary>
        private static string GetContactKey(string loginName, PresenceProvider provider)
        {
            switch (provider)
            {
                case PresenceProvider.MSN:
                    return "MSN:" + loginName.ToLower();
                case PresenceProvider.LCS:
                    return "LCS:" + loginName.ToLower();
                case PresenceProvider.SIP:
                    return "SIMPLE:" + loginName.ToLower();
                default:
                    return "???:" + loginName;
            }
        }

        /// <summary>
        /// Finds the cached contact with the same login name, ignoring case, and the same provider,
        /// then asks that provider's COM object for a live contact of that login and wraps it with
        /// CreateContactForObject. Returns null when nothing is cached, the COM object is gone or
        /// anything throws.
        /// </summary>
        private IMessengerContact GetFirstMsnContactFor(IPresenceContact contact)
        {
            IPresenceContact cachedContact = null;
            // Linear scan over the cached values; matching lowercased login and provider picks the
            // same entry a key lookup would for MSN, LCS and SIP.
            foreach (IPresenceContact presenceContact in contactsTable.Values)
            {
                if (presenceContact.LoginName.ToLower() == contact.LoginName.ToLower() &&
                    presenceContact.PresenceProvider == contact.PresenceProvider)
                {
                    cachedContact = presenceContact;
                    break;
                }
            }

            IMessengerContact messengerContact = null;
            if (cachedContact != null)
            {
                try
                {
                    string serviceId;
                    if (cachedContact.PresenceProvider == PresenceProvider.MSN)
                    {
                        // When the msnmsgr.exe App Paths key exists, GetContact receives an empty
                        // service id; otherwise it gets the id of msnMessengerService.
                        RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\msnmsgr.exe");
                        if (key != null)
                        {
                            serviceId = string.Empty;
                        }
                        else
                        {
                            // If msnMessengerService is null here, this throws and the catch below
                            // returns null.
                            serviceId = msnMessengerService.ServiceId;
                        }
                        if (messenger != null)
                        {
                            // A null result from GetContact makes CreateContactForObject throw
                            // ArgumentNullException, which the catch below also turns into null.
                            messengerContact = CreateContactForObject(messenger.GetContact(cachedContact.LoginName, serviceId));
                        }
                    }
                    else
                    {
                        // Non-MSN providers use communicatorService; a null communicatorService
                        // throws into the catch below.
                        serviceId = communicatorService.ServiceId;
                        if (communicator != null)
                        {
                            messengerContact = CreateContactForObject(communicator.GetContact(cachedContact.LoginName, serviceId));
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.LogWarning("MSNMessengerService", "Exception caught while trying to get a contact from messenger service " +
                        cachedContact.PresenceProvider + ". " + e);
                }
            }
            return messengerContact;
        }
        #endregion

        #region Local Status Checks
        /// <summary>
        /// True for MSN or LCS only when SetEnabled enabled that provider; SIP and any other
        /// provider give false.
        /// </summary>
        private bool IsEnabled(PresenceProvider presenceProvider)
        {
            if (presenceProvider == PresenceProvider.MSN)
            {
                return msnEnabled;
            }
            return presenceProvider == PresenceProvider.LCS && lcsEnabled;
        }

        /// <summary>
        /// A provider counts as online only if enabled and, for MSN, if either MSN service's cached
        /// status contains the ONLINE bits; LCS uses the Communicator status. Masking with ONLINE
        /// means any status value whose bits include it passes.
        /// </summary>
        private bool LocalOnline(PresenceProvider presenceProvider)
        {
            if (presenceProvider == PresenceProvider.MSN)
            {
                if (!msnEnabled)
                {
                    return false;
                }
                bool windowsOnline = (localWindowsMessengerStatus & MISTATUS.MISTATUS_ONLINE) == MISTATUS.MISTATUS_ONLINE;
                bool msnOnline = (localMsnMessengerStatus & MISTATUS.MISTATUS_ONLINE) == MISTATUS.MISTATUS_ONLINE;
                return windowsOnline || msnOnline;
            }
            if (presenceProvider == PresenceProvider.LCS)
            {
                if (!lcsEnabled)
                {
                    return false;
                }
                return (localCommunicatorStatus & MISTATUS.MISTATUS_ONLINE) == MISTATUS.MISTATUS_ONLINE;
            }
            return false;
        }

        /// <summary>
        /// MSN counts as offline only when both MSN services show the OFFLINE or
        /// CONNECTING_TO_SERVER bits; LCS only on the OFFLINE bits. Unlike LocalOnline, this
        /// ignores the enabled flags.
        /// </summary>
        private bool LocalOffline(PresenceProvider presenceProvider)
        {
            if (presenceProvider == PresenceProvider.MSN)
            {
                bool windowsOffline = (localWindowsMessengerStatus & MISTATUS.MISTATUS_OFFLINE) == MISTATUS.MISTATUS_OFFLINE ||
                    (localWindowsMessengerStatus & MISTATUS.MISTATUS_LOCAL_CONNECTING_TO_SERVER) == MISTATUS.MISTATUS_LOCAL_CONNECTING_TO_SERVER;
                bool msnOffline = (localMsnMessengerStatus & MISTATUS.MISTATUS_OFFLINE) == MISTATUS.MISTATUS_OFFLINE ||
                    (localMsnMessengerStatus & MISTATUS.MISTATUS_LOCAL_CONNECTING_TO_SERVER) == MISTATUS.MISTATUS_LOCAL_CONNECTING_TO_SERVER;
                return windowsOffline && msnOffline;
            }
            return presenceProvider == PresenceProvider.LCS &&
                (localCommunicatorStatus & MISTATUS.MISTATUS_OFFLINE) == MISTATUS.MISTATUS_OFFLINE;
        }
        #endregion

        #region Conversions and Translations

		/// <summary>
		/// Maps a Messenger service to a provider, first by its id, then by its display name in
		/// English or French. Null arguments and unrecognized services are both logged and return
		/// MSN, so unclassified contacts are handled as MSN.
		/// </summary>
		internal static PresenceProvider ServiceNameToPresenceProvider(string serviceName, string serviceId)
		{
			if (serviceName == null || serviceId == null)
			{
                Log.LogError("MSNMessengerService", "Error trying to determine type of presence service: invalid service name or id.");
				return PresenceProvider.MSN;
			}
            else
            {
                // Ids are compared exactly, letter case included, so a differently cased id falls
                // through to the name match.
                switch (serviceId)
                {
                    case "{E9133EFD-6D33-4a0b-988A-C7B5979C4820}":
                    case "{9b017612-c9f1-11d2-8d9f-0000f875c541}":
                        return PresenceProvider.MSN;
                    case "{83D4679F-B6D7-11D2-BF36-00C04FB90A03}":
                        return PresenceProvider.LCS;
                    case "{83D4679E-B6D7-11D2-BF36-00C04FB90A03}":
                        return PresenceProvider.LCS;
                }
            }
            // Names are also matched exactly and with case.
            switch (serviceName)
            {
                case ".NET Messenger Service":
                case "Service .NET Messenger":
                    return PresenceProvider.MSN;
                case "Communications Service":
                case "Service de communications":
                case "SIP Communications Service":
                    return PresenceProvider.LCS;
                case "Microsoft Exchange Instant Messaging":
                    return PresenceProvider.LCS;
            }
            Log.LogWarning("MSNMessengerService", "Unexpected presence provider service. Service name: " + serviceName + 
                " service id: " + serviceId);
			// Example: a service named "Other" with an unlisted id logs a warning and is handled
			// as MSN.
			return PresenceProvider.MSN;
		}

		/// <summary>
		/// Folds the detailed status into the coarser PresenceStatus used by callers;
		/// LOCAL_CONNECTING_TO_SERVER and unknown values give nostatus.
		/// </summary>
		private static PresenceStatus MsnStatusToPresenceStatus(MISTATUSW status)
		{
			switch (status)
			{
				case MISTATUSW.MISTATUS_AWAY:
				case MISTATUSW.MISTATUS_BE_RIGHT_BACK:
				case MISTATUSW.MISTATUS_OUT_TO_LUNCH:
					return PresenceStatus.away;
				case MISTATUSW.MISTATUS_IDLE:
					return PresenceStatus.idle;
				case MISTATUSW.MISTATUS_BUSY:
				case MISTATUSW.MISTATUS_ON_THE_PHONE:
					return PresenceStatus.busy;
				case MISTATUSW.MISTATUS_ONLINE:
					return PresenceStatus.online;
				case MISTATUSW.MISTATUS_INVISIBLE:
					return PresenceStatus.appearoffline;
				case MISTATUSW.MISTATUS_OFFLINE:
					return PresenceStatus.offline;
				case MISTATUSW.MISTATUS_UNKNOWN:
				default:
					return PresenceStatus.nostatus;
			}
		}

		/// <summary>
		/// Returns the localized text for a status, or an empty string when neither COM object
		/// exists, there is no resource manager, or the status is UNKNOWN or unlisted. Idle shares
		/// the "away" text and invisible shows as "offline".
		/// </summary>
		private string MsnStatusToStatusString(MISTATUSW status)
		{
			if (messenger == null && communicator == null)
			{
				return string.Empty;
			}

			if (resourceManager == null)
			{
				return string.Empty;
			}

			switch (status)
			{
				case MISTATUSW.MISTATUS_AWAY:
					return LocalizationHelper.LoadString("away", resourceManager);
				case MISTATUSW.MISTATUS_BE_RIGHT_BACK:
					return LocalizationHelper.LoadString("berightback", resourceManager);
				case MISTATUSW.MISTATUS_IDLE:
					return LocalizationHelper.LoadString("away", resourceManager);
				case MISTATUSW.MISTATUS_OUT_TO_LUNCH:
					return LocalizationHelper.LoadString("outtolunch", resourceManager);
				case MISTATUSW.MISTATUS_BUSY:
					return LocalizationHelper.LoadString("busy", resourceManager);
				case MISTATUSW.MISTATUS_ON_THE_PHONE:
					return LocalizationHelper.LoadString("onthephone", resourceManager);
				case MISTATUSW.MISTATUS_ONLINE:
					return LocalizationHelper.LoadString("online", resourceManager);
				case MISTATUSW.MISTATUS_INVISIBLE:
				case MISTATUSW.MISTATUS_OFFLINE:
					return LocalizationHelper.LoadString("offline", resourceManager);
				case MISTATUSW.MISTATUS_UNKNOWN:
				default:
					return string.Empty;
			}
		}


		/// <summary>
		/// Converts the MISTATUS to an MISTATUSW
		/// </summary>
		/// <param name="s">An MISTATUS value</param>
		/// <returns>An MISTATUSW value</returns>
		/// <remarks>There is no access protection because other classes needs to perform this conversion</remarks>
		internal static MISTATUSW ToMISTATUSW(MISTATUS s)
		{
			// Maps member to member by name; any value that equals none of these cases becomes
			// MISTATUSW UNKNOWN.
			switch (s)
			{
				case MISTATUS.MISTATUS_BE_RIGHT_BACK:
					return MISTATUSW.MISTATUS_BE_RIGHT_BACK;
				case MISTATUS.MISTATUS_BUSY:
					return MISTATUSW.MISTATUS_BUSY;
				case MISTATUS.MISTATUS_IDLE:
					return MISTATUSW.MISTATUS_IDLE;
				case MISTATUS.MISTATUS_INVISIBLE:
					return MISTATUSW.MISTATUS_INVISIBLE;
				case MISTATUS.MISTATUS_OFFLINE:
					return MISTATUSW.MISTATUS_OFFLINE;
				case MISTATUS.MISTATUS_ONLINE:
					return MISTATUSW.MISTATUS_ONLINE;
				case MISTATUS.MISTATUS_AWAY:
					return MISTATUSW.MISTATUS_AWAY;
				case MISTATUS.MISTATUS_LOCAL_CONNECTING_TO_SERVER:
					return MISTATUSW.MISTATUS_LOCAL_CONNECTING_TO_SERVER;
				case MISTATUS.MISTATUS_ON_THE_PHONE:
					return MISTATUSW.MISTATUS_ON_THE_PHONE;
				case MISTATUS.MISTATUS_OUT_TO_LUNCH:
					return MISTATUSW.MISTATUS_OUT_TO_LUNCH;
				case MISTATUS.MISTATUS_UNKNOWN:
				default:
					return MISTATUSW.MISTATUS_UNKNOWN;
			}
		}

		/// <summary>
		/// Create a messenger contact for the passed in COM object
		/// </summary>
		/// <param name="pContact">A COM object MessengerAPI.IMessengerContact, MSNMessenger.IMessengerContact, or a CommunicatorAPI.IMessengerContact object </param>
		/// <returns></returns>
		/// <remarks>Internal</remarks>
		internal static IMessengerContact CreateContactForObject(object pContact)
		{
			if (pContact == null)
				throw new ArgumentNullException("pContact");

			// The type tests run in this order and the first match wins; an object of none of the
			// three types gives null, which the event handlers treat as an event to ignore.
			if (pContact is MessengerAPI.IMessengerContact)
			{
				return new WindowsMessengerContact(pContact as MessengerAPI.IMessengerContact);
			}
			else if (pContact is MSNMessenger.IMessengerContact)
			{
				return new LiveMessengerContact(pContact as MSNMessenger.IMessengerContact);
			}
			else if (pContact is CommunicatorAPI.IMessengerContact)
			{
				return new LCSContact(pContact as CommunicatorAPI.IMessengerContact);
			}
			else
			{
				return null;
			}
		}
		#endregion

        #region IMSNMessengerService Members
        /// <summary>
        /// Raised through the private Invoke helper, which hands them to Events.FireAsync instead
        /// of calling handlers on the raising thread.
        /// </summary>
        public event StatusChangeHandler ContactStatusChanged;
		public event StatusChangeHandler MyStatusChanged;
		public event StatusChangeHandler ContactAdded;
		public event StatusChangeHandler ContactRemoved;
		public event StatusChangeHandler ContactChanged;

        /// <summary>
        /// Raised after each provider's setup that found services, so one initialization can raise
        /// it twice, once for MSN and once for LCS.
        /// </summary>
        public event EventHandler ContactsReady;

        /// <summary>
        /// Runs ChatImpl on the thread behind synchronizingObject and waits for it to finish.
        /// </summary>
        void IPresenceService.Chat(IPresenceContact contact)
        {
            synchronizingObject.Invoke(new ChatImplementor(ChatImpl), new object[] { contact });
        }

        /// <summary>
        /// Does nothing unless the contact has a login name and its provider is locally online. It
        /// fetches a live contact through GetFirstMsnContactFor; an MSN contact that is offline or
        /// without status is sent mail, otherwise an instant message is started and the external
        /// window activated. Chatting with oneself throws MSNChatToSelfException outside the try,
        /// so it is not logged here.
        /// </summary>
        private void ChatImpl(IPresenceContact contact)
        {
            if (contact != null && contact.LoginName != null && contact.LoginName.Length > 0 &&
                LocalOnline(contact.PresenceProvider))
            {
                IMessengerContact messengerContact = GetFirstMsnContactFor(contact);

                if (messengerContact == null)
                {
                    return;
                }

                if (messengerContact.IsSelf)
                {
                    throw new MSNChatToSelfException();
                }

                try
                {
                    // Status is read from the live contact, not from the cached entry.
                    PresenceStatus status = MsnStatusToPresenceStatus(messengerContact.Status);

                    // have to call SendMail on the MSN object
                    if (contact.PresenceProvider == PresenceProvider.MSN && 
                        (status == PresenceStatus.offline || 
                        status == PresenceStatus.nostatus))
                    {
                        // Mail is used for MSN alone; an offline LCS contact still goes to
                        // InstantMessage.
                        messenger.SendMail(messengerContact.ToObject());
                    }
                    else // ok to use Instant Message
                    {
                        // The activator is built from a window class and a name before the message
                        // is requested, and Activate is called after the request.
                        ExternalWindowActivator imWindow = 
                            new ExternalWindowActivator("IMWindowClass", "OUTLOOK");

                        //External window
                        if (contact.PresenceProvider == PresenceProvider.MSN)
                        {
                            messenger.InstantMessage(messengerContact.ToObject());
                        }
                        else
                        {
                            communicator.InstantMessage(messengerContact.ToObject());
                        }
                        imWindow.Activate();
                    }
                }
                catch (Exception e)
                {
                    // Failures of the COM calls are logged with their message only.
                    Log.LogWarning("MSNMessengerService", "Exception caught in Chat: " + e.Message);
                }
            }
        }		
			
		/// <summary>
		/// Case-insensitive match on display name across both providers. Returns null, not an empty
		/// array, when no COM object exists, the name is null or empty, or nothing matches. Locking
		/// SyncRoot keeps the synchronized writers out while Values is enumerated.
		/// </summary>
		IPresenceContact[] IPresenceService.GetContactsByDisplayName(string name)
		{
			lock(contactsTable.SyncRoot)
			{
				if (messenger != null || communicator != null)
				{
					if (name != null && name.Length > 0)
					{
						ArrayList listPings = new ArrayList();

						foreach (IPresenceContact presenceContact in contactsTable.Values)
						{
							if (presenceContact.DisplayName.ToLower() == name.ToLower())
							{
								listPings.Add(presenceContact);
							}
						}

						if (listPings.Count > 0)
						{
							return (IPresenceContact[])listPings.ToArray(typeof (IPresenceContact));
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Direct key lookup from the given contact's login and provider; null when no COM object
		/// exists, the input is null or nothing is cached under that key.
		/// </summary>
		IPresenceContact IMSNMessengerService.GetContactByPresenceInfo(IPresenceContact inContact)
		{
			IPresenceContact contact = null;
			if(messenger != null || communicator != null)
			{
				if (inContact != null)
				{
					contact = contactsTable[GetContactKey(inContact)] as IPresenceContact;
				}
			}
			return contact;
		}
			
		/// <summary>
		/// Same lookup from a login name and provider; a null or empty name gives null.
		/// </summary>
		IPresenceContact IMSNMessengerService.GetContactByPresenceInfo(string loginName, PresenceProvider provider)
		{
			IPresenceContact contact = null;
			if(messenger != null || communicator != null)
			{
				if (loginName != null && loginName != string.Empty)
				{
					contact = contactsTable[GetContactKey(loginName, provider)] as IPresenceContact;
				}
			}
			return contact;
		}

		/// <summary>
		/// Snapshot copy of the table taken under SyncRoot; null when the table is empty or no COM
		/// object exists.
		/// </summary>
		IPresenceContact[] IPresenceService.GetContacts()
		{
			lock(contactsTable.SyncRoot)
			{
				if (messenger != null || communicator != null)
				{						
					ArrayList listPings = new ArrayList();

					foreach (IPresenceContact presenceContact in contactsTable.Values)
					{
						listPings.Add(presenceContact);
					}
					if (listPings.Count > 0)
					{
						return (IPresenceContact[])listPings.ToArray(typeof (IPresenceContact));
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Picks the icon list by provider and indexes it with the contact's PresenceStatus.
		/// Returns null when the provider's COM object is gone or its local status is exactly
		/// OFFLINE; SIP contacts use the Communicator status and need no COM object.
		/// </summary>
		Image IPresenceService.GetStatusImage(IPresenceContact contact)
		{
			if (contact.PresenceProvider == PresenceProvider.MSN)
			{
				if (messenger == null)
				{
					return null;
				}
				// Exact equality, so both services must read exactly OFFLINE; UNKNOWN on either
				// still returns an icon.
				if (localWindowsMessengerStatus == MISTATUS.MISTATUS_OFFLINE &&
					localMsnMessengerStatus == MISTATUS.MISTATUS_OFFLINE)
				{
					return null;
				}
				return msnImages.Images[(int)contact.PresenceStatus];
			}
			else if (contact.PresenceProvider == PresenceProvider.LCS)
			{
				if (communicator == null)
				{
					return null;
				}
				if (localCommunicatorStatus == MISTATUS.MISTATUS_OFFLINE)
				{
					return null;
				}
                return communicatorImages.Images[(int)contact.PresenceStatus];
            }
            else if (contact.PresenceProvider == PresenceProvider.SIP)
            {
                if (localCommunicatorStatus == MISTATUS.MISTATUS_OFFLINE)
                {
                    return null;
                }
                // Example: a SIP contact whose PresenceStatus has integer value 5 gets position 5,
                // the chat online image.
                return chatStatusImages[(int)contact.PresenceStatus];
            }
			return null;
		}

		/// <summary>
		/// Text for a contact's status, or empty when the provider's COM object is gone, its local
		/// status is exactly OFFLINE or the contact is not an MSNContact. The local user's own text
		/// comes from the local service status; other contacts use the MSNStatus stored by
		/// CacheOrUpdateContactInfo.
		/// </summary>
		string IPresenceService.GetStatusString(IPresenceContact contact)
		{
			if (contact.PresenceProvider == PresenceProvider.MSN)
			{
				if (messenger == null)
				{
					return string.Empty;
				}
				else
				{
					if (localWindowsMessengerStatus == MISTATUS.MISTATUS_OFFLINE &&
						localMsnMessengerStatus == MISTATUS.MISTATUS_OFFLINE)
					{
						return string.Empty;
					}
					else
					{
						if (contact.IsSelf)
						{
							// Any Windows Messenger status other than exactly OFFLINE, UNKNOWN
							// included, is used; so UNKNOWN here yields an empty string even when
							// the MSN service is online.
							if (localWindowsMessengerStatus != MISTATUS.MISTATUS_OFFLINE)
							{
								return MsnStatusToStatusString(ToMISTATUSW(localWindowsMessengerStatus));
							}
							else
							{
								return MsnStatusToStatusString(ToMISTATUSW(localMsnMessengerStatus));
							}
						}
						else
						{
							MSNContact msnContact = contact as MSNContact;
							if (msnContact != null)
							{
								return MsnStatusToStatusString(msnContact.MSNStatus);
							}
						}
				
					}
				}
			}
			else if (contact.PresenceProvider == PresenceProvider.LCS)
			{
				if (communicator == null)
				{
					return string.Empty;
				}
				else
				{
					if (localCommunicatorStatus == MISTATUS.MISTATUS_OFFLINE)
					{
						return string.Empty;
					}
					else
					{
						MSNContact msnContact = contact as MSNContact;
						if (msnContact != null)
						{
							return MsnStatusToStatusString(msnContact.MSNStatus);
						}
					}
				}
			}
			return string.Empty;
		}

        /// <summary>
        /// Fires the event asynchronously through Events.FireAsync with this service as sender.
        /// </summary>
        private void Invoke(Delegate delegates, StatusChangeEventArgs args)
        {
            Events.FireAsync(delegates, this, args);
		}

		#region LocalStatus

		/// <summary>
		/// Local MSN status: the msnMessengerService status is preferred, and if it maps to offline
		/// or nostatus the Windows Messenger status is used. Example: UNKNOWN there and ONLINE here
		/// give online. Returns nostatus when messenger is null; the Communicator status is not
		/// considered.
		/// </summary>
		public PresenceStatus LocalStatus
		{
			get
			{
				if (messenger == null)
				{
					return PresenceStatus.nostatus;
				}
				else
				{
					PresenceStatus status = MsnStatusToPresenceStatus(ToMISTATUSW(localMsnMessengerStatus));
					if (status == PresenceStatus.offline || status == PresenceStatus.nostatus)
					{
						status = MsnStatusToPresenceStatus(ToMISTATUSW(localWindowsMessengerStatus));
					}
					return status;
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Public wrapper over LocalOnline, so a disabled provider reports false.
		/// </summary>
		public bool PresenceProviderIsOnline(PresenceProvider provider)
		{
			return LocalOnline(provider);
		}

        /// <summary>
        /// Marshalling signature for SetLcsOnThePhoneStatusImpl.
        /// </summary>
        private delegate void SetLcsOnThePhoneStatusImplementor(bool setOnThePhone);

        /// <summary>
        /// Runs the change on the thread behind synchronizingObject and waits for it.
        /// </summary>
        void IMSNMessengerService.SetLcsOnThePhoneStatus(bool setOnThePhone)
        {
            synchronizingObject.Invoke(new SetLcsOnThePhoneStatusImplementor(SetLcsOnThePhoneStatusImpl),
                new object[] { setOnThePhone });
        }

        /// <summary>
        /// Moves Communicator between ONLINE and ON_THE_PHONE; any other current status, such as
        /// away or busy, is left as it is. Does nothing when there is no Communicator service or
        /// its status was never read. The status is read from communicatorService but written
        /// through a new CommunicatorAPI.MessengerNativeClass instance.
        /// </summary>
        private void SetLcsOnThePhoneStatusImpl(bool setOnThePhone)
        {
            try
            {
                if (communicatorService == null || localCommunicatorStatus == MISTATUS.MISTATUS_UNKNOWN)
                {
                    return;
                }
                CommunicatorAPI.IMessenger3 communicatorMessenger3 = 
                    new CommunicatorAPI.MessengerNativeClass();
                // The current status is read fresh from the service, not from
                // localCommunicatorStatus.
                if (setOnThePhone && communicatorService.MyStatus == MISTATUS.MISTATUS_ONLINE)
                {
                    communicatorMessenger3.MyStatus = CommunicatorAPI.MISTATUS.MISTATUS_ON_THE_PHONE;
                }
                else if (!setOnThePhone && communicatorService.MyStatus == MISTATUS.MISTATUS_ON_THE_PHONE)
                {
                    communicatorMessenger3.MyStatus = CommunicatorAPI.MISTATUS.MISTATUS_ONLINE;
                }
            }
            catch (Exception e)
            {
                Log.LogError(
                    "MSNMessengerService",
                    "Exception thrown while setting or unsetting the LCS on the phone status: " + e.Message);
            }
        }

        private delegate void SetMsnOnThePhoneStatusImplementor(bool setOnThePhone);


        void IMSNMessengerService.SetMsnOnThePhoneStatus(bool setOnThePhone)
        {
            synchronizingObject.Invoke(new SetMsnOnThePhoneStatusImplementor(SetMsnOnThePhoneStatusImpl),
                new object[] { setOnThePhone });
        }

        /// <summary>
        /// MSN counterpart: prefers msnMessengerService when its status is known, else
        /// windowsMessengerService, and returns when neither is usable. The chosen service only
        /// decides whether to change; the new status is written to messenger.MyStatus.
        /// </summary>
        private void SetMsnOnThePhoneStatusImpl(bool setOnThePhone)
        {
            try
            {
                IMessengerService service;
                if (msnMessengerService != null && localMsnMessengerStatus != MISTATUS.MISTATUS_UNKNOWN)
                {
                    service = msnMessengerService;
                }
                else if (windowsMessengerService != null && localWindowsMessengerStatus != MISTATUS.MISTATUS_UNKNOWN)
                {
                    service = windowsMessengerService;
                }
                else
                {
                    return;
                }
                if (setOnThePhone && service.MyStatus == MISTATUS.MISTATUS_ONLINE)
                {
                    messenger.MyStatus = MISTATUS.MISTATUS_ON_THE_PHONE;
                }
                else if (!setOnThePhone && service.MyStatus == MISTATUS.MISTATUS_ON_THE_PHONE)
                {
                    messenger.MyStatus = MISTATUS.MISTATUS_ONLINE;
                }
            }
            catch (Exception e)
            {
                Log.LogError(
                    "MSNMessengerService",
                    "Exception thrown while setting or unsetting the MSN on the phone status: " + e.Message);
            }
        }

        /// <summary>
        /// Stores the enabled flags, launches Communicator when LCS is enabled and it is not
        /// running, and queues a full re-initialization when either provider is on. With both off
        /// nothing is queued, so existing COM objects and cached contacts remain while IsEnabled
        /// drops further events. The flags are written on the caller's thread and read on the COM
        /// thread.
        /// </summary>
        void IMSNMessengerService.SetEnabled(bool isMsnEnabled, bool isLcsEnabled)
        {
            msnEnabled = isMsnEnabled;
            lcsEnabled = isLcsEnabled;
            
            if (lcsEnabled)
            {
                CheckLCSRequirements();
            }

            // Each call with any provider enabled queues another initialization, which releases the
            // previous COM objects, creates new ones and subscribes handlers again.
            if (msnEnabled || lcsEnabled)
            {
                InitializeMessengerCOMObject();
            }
        }

		/// <summary>
		/// Finds the cached presence contact for an address-book contact, trying in order: the
		/// default messenger entry for the provider, entries of that provider, the other provider's
		/// default entry and entries, the default email, then each email. The first hit is
		/// returned; null when nothing matches.
		/// </summary>
		IPresenceContact IMSNMessengerService.MatchMessengerContact(IContact contact, PresenceProvider presenceProvider)
		{
			if (contact == null)
			{
				return null;
			}

			// first try to match by name. this will work if we are matching windows or live messenger and the default messenger is set
			if (contact.GetDefaultMessenger(presenceProvider) != null)
			{
				// Looked up by the default entry's own login name and provider.
				IPresenceContact matchedContact = ((IMSNMessengerService)this).GetContactByPresenceInfo(contact.GetDefaultMessenger(presenceProvider));
				if (matchedContact != null)
				{
					return matchedContact;
				}
			}

			// otherwise look for another messenger with the same login name
			// this might directly accomplish this, but will also provide additional info on the presence source
			if (contact.Messengers != null)
			{
				// Entries of the requested provider are looked up under that provider's key.
				foreach(IPresenceContact presenceInfo in contact.Messengers)
				{
					// if the source matches it is definitely the right contact
					if (presenceInfo.PresenceProvider == presenceProvider)
					{
						IPresenceContact matchedContact = ((IMSNMessengerService)this).GetContactByPresenceInfo(presenceInfo.LoginName, presenceProvider);
						if (matchedContact != null)
						{
							return matchedContact;
						}
					}
				}

				// i might as well convert the source. For example, I am upgrading from Outlook messenger so they may
				// have said that if you there is ever conflit between the two to pick whatever I had before.
				// their older sources wouldn't be the same as my new messenger so it might be possible to find a match
				PresenceProvider otherPresenceProvider = (presenceProvider == PresenceProvider.LCS) ? PresenceProvider.MSN : PresenceProvider.LCS;
				// The other provider is MSN when LCS is requested and LCS for anything else, SIP
				// included. Example: asking for MSN on a contact whose default LCS entry has login
				// "bob" tries key "MSN:bob" here.
				if (contact.GetDefaultMessenger(otherPresenceProvider) != null)
				{
					IPresenceContact matchedContact = ((IMSNMessengerService)this).GetContactByPresenceInfo(contact.GetDefaultMessenger(otherPresenceProvider).LoginName, presenceProvider);
					if (matchedContact != null)
					{
						return matchedContact;
					}
				}

				foreach(IPresenceContact presenceInfo in contact.Messengers)
				{
					// if the source equals the preferred source for the other direction try that
					if (presenceInfo.PresenceProvider == otherPresenceProvider)
					{
						IPresenceContact matchedContact = ((IMSNMessengerService)this).GetContactByPresenceInfo(presenceInfo.LoginName, presenceProvider);
						if (matchedContact != null)
						{
							return matchedContact;
						}
					}
				}
			}

			// still haven't found anything. try the default email
			if (contact.DefaultEmail != null)
			{
				// Email addresses are tried as login names under the requested provider.
				IPresenceContact matchedContact = ((IMSNMessengerService)this).GetContactByPresenceInfo(contact.DefaultEmail.Email, presenceProvider);
				if (matchedContact != null)
				{
					return matchedContact;
				}
			}

			// finally try all of the emails
			foreach(IEmail email in contact.Emails)
			{
				// Last resort: each email in turn, stopping at the first cached match.
				IPresenceContact matchedContact = ((IMSNMessengerService)this).GetContactByPresenceInfo(email.Email, presenceProvider);
				if (matchedContact != null)
				{
					return matchedContact;
				}
			}

			return null;
		}
		#endregion

        #region Event handlers for Messenger event sinks
        /// <summary>
        /// Handles local status changes from either COM object and is also called by
        /// OnContactStatusChange for the local user's own contact. The status argument is not used;
        /// the three local statuses are read again from the services. A provider's contacts reload
        /// when it comes back online after being seen offline, then MyStatusChanged is raised for
        /// LCS and MSN in turn, followed by ContactStatusChanged with the MSN self contact.
        /// </summary>
        private void OnMyStatusChange(MISTATUSW status)
		{
			bool msnCurrentlyOnline;
			bool lcsCurrentlyOnline;

			// Ends with the Windows Messenger status, overwritten by the MSN service status when
			// msnMessengerService exists; it stays UNKNOWN when neither service exists.
			MISTATUS tmpLocalMessengerStatus = MISTATUS.MISTATUS_UNKNOWN;

			try 
			{ 
				if (communicatorService != null) 
				{
					localCommunicatorStatus = communicatorService.MyStatus;
				}
			}
			catch 
			{
				localCommunicatorStatus = MISTATUS.MISTATUS_UNKNOWN;
			}

			try 
			{ 
				if (windowsMessengerService != null) 
				{ 
					localWindowsMessengerStatus = windowsMessengerService.MyStatus;
					tmpLocalMessengerStatus = localWindowsMessengerStatus;
				} 
			} 
			catch 
			{ 
				localWindowsMessengerStatus = MISTATUS.MISTATUS_UNKNOWN; 
			}


			try 
			{ 
				if (msnMessengerService != null) 
				{ 
					localMsnMessengerStatus = msnMessengerService.MyStatus;
					tmpLocalMessengerStatus = localMsnMessengerStatus;
				} 
			} 
			catch 
			{ 
				localMsnMessengerStatus = MISTATUS.MISTATUS_UNKNOWN; 
			}

			// Example: an MSN sign-out sets refreshMsnContacts; the next call that finds MSN
			// online clears it and reloads the MSN contacts.
			if(LocalOffline(PresenceProvider.MSN))
			{
				refreshMsnContacts = true;
			}

			if(LocalOffline(PresenceProvider.LCS))
			{
				refreshLcsContacts = true;
			}

			// These include the enabled flags, so a disabled provider neither reloads nor sends a
			// real self contact.
			msnCurrentlyOnline = LocalOnline(PresenceProvider.MSN);
			lcsCurrentlyOnline = LocalOnline(PresenceProvider.LCS);

			if (msnCurrentlyOnline && refreshMsnContacts)
			{
				refreshMsnContacts = false;
				PopulateContactsTable(PresenceProvider.MSN);
			}
			if (lcsCurrentlyOnline && refreshLcsContacts)
			{
				refreshLcsContacts = false;
				PopulateContactsTable(PresenceProvider.LCS);
			}

			StatusChangeEventArgs args = new StatusChangeEventArgs();

			// need to determine which services to send this event to (LCS, MSN, or Both)
			if(lcsCurrentlyOnline)
			{
				// Built from communicatorService's sign-in and friendly names with IsSelf true; a
				// null service or a failed read leaves the blank contact below.
				try 
				{ 
					args.contact = new MSNContact(string.Empty, communicatorService.MySigninName, PresenceProvider.LCS, MsnStatusToPresenceStatus(ToMISTATUSW(localCommunicatorStatus)), communicatorService.MyFriendlyName, true);
				}
				catch (Exception) 
				{ 
					Log.LogInfo("MSNMessengerService", "Offline");
				}
			}

			// Blank contact which will result in presence being set to "Use Outlook Presence"
			if (args.contact == null)
			{
				// Placeholder tagged LCS with empty login and nostatus.
				args.contact = new MSNContact(string.Empty, string.Empty, PresenceProvider.LCS, PresenceStatus.nostatus, string.Empty, true);
			}

			// Send change event to LCS Subscribers
			Invoke(MyStatusChanged, args);

			// A fresh args object so the LCS event's contact is not overwritten before it is
			// delivered.
			args = new StatusChangeEventArgs();

			// need to determine which services to send this event to (LCS, MSN, or Both)
			if(msnCurrentlyOnline)
			{
				try 
				{ 
					// Names come from msnMessengerService while the status may come from Windows
					// Messenger; when msnMessengerService is null the access throws and the MSN
					// placeholder is sent.
					args.contact = new MSNContact(string.Empty, msnMessengerService.MySigninName, PresenceProvider.MSN, MsnStatusToPresenceStatus(ToMISTATUSW(tmpLocalMessengerStatus)), msnMessengerService.MyFriendlyName, true);
				}
				catch (Exception) 
				{ 
					Log.LogInfo("MSNMessengerService", "Offline");
				}
			}
			// Blank contact which will result in presence being set to "Use Outlook Presence"
			if (args.contact == null)
			{
				args.contact = new MSNContact(string.Empty, string.Empty, PresenceProvider.MSN, PresenceStatus.nostatus, string.Empty, true);
			}

			// Send change event to MSN Subscribers
			Invoke(MyStatusChanged, args);
			// The same MSN args object goes to both events.
			Invoke(ContactStatusChanged, args);
		}

		/// <summary>
		/// Handles a contact's status change. Events of disabled providers are ignored, the local
		/// user's own contact first goes through OnMyStatusChange, and a cached contact is
		/// refreshed and sent with ContactStatusChanged. While the table is empty, a throwaway
		/// contact built from the event is sent and not cached. The status argument is not used;
		/// the contact's own Status is read.
		/// </summary>
		private void OnContactStatusChange(object pContact, MISTATUSW status)
		{
			try 
			{ 
				// Move to top to get contact and friendly name, before calling Logger!
				IMessengerContact contact = CreateContactForObject(pContact);
                // Objects of unknown COM types are ignored.
                if (contact == null)
                {
                    return;
                }

                PresenceProvider provider = ServiceNameToPresenceProvider(contact.ServiceName, contact.ServiceId);
                if (!IsEnabled(provider))
                {
                    return;
                }

				if (contact.IsSelf)
				{
					OnMyStatusChange(status);
				}

				// In a non-empty table, contacts without an entry are ignored below.
				if (contactsTable.Count > 0)
				{
					IPresenceContact presenceContact = contactsTable[GetContactKey(contact.SigninName, provider)] as IPresenceContact;
					// If a contact not on this machines contact list has some change, ignore it
					if (presenceContact != null)
					{
						// Returns the same stored object, now updated, or null if the update
						// threw.
						presenceContact = CacheOrUpdateContactInfo(contact, provider);

						StatusChangeEventArgs args = new StatusChangeEventArgs();
						args.contact = presenceContact;

						// Send change event to Subscribers
						Invoke(ContactStatusChanged, args);
					}
				}
				else
				{
                    // Not added to contactsTable, and IsSelf is false whatever the COM contact
                    // reports.
                    IPresenceContact presenceContact = new MSNContact(string.Empty, contact.SigninName, 
                        provider, MsnStatusToPresenceStatus(contact.Status), contact.FriendlyName, false);

					StatusChangeEventArgs args = new StatusChangeEventArgs();
                    MSNContact mContact = presenceContact as MSNContact;
                    if (mContact != null)
                    {
                        mContact.MSNStatus = contact.Status;
                    }
					args.contact = presenceContact;

					// Send change event to Subscribers
					Invoke(ContactStatusChanged, args);
				}
			} 
			catch(Exception e)
			{
                Log.LogError("MSNMessengerService", "Exception caught in OnContactStatusChanged: " + e);
			}
		}

		/// <summary>
		/// Handles a contact added to a list: caches or refreshes it and raises ContactAdded, also
		/// when the contact was already cached.
		/// </summary>
		private void OnContactListAdd(object pContact)
		{
			try 
			{ 
				IMessengerContact contact = CreateContactForObject(pContact);
				
                if (contact == null)
                {
                    return;
                }

                PresenceProvider provider = ServiceNameToPresenceProvider(contact.ServiceName, contact.ServiceId);
                if (!IsEnabled(provider))
                {
                    return;
                }

				// Check if it has already been added
                IPresenceContact presenceContact = CacheOrUpdateContactInfo(contact, provider);
				// Null means the cache update threw, and no event is raised.
				if (presenceContact != null)
				{
					StatusChangeEventArgs args = new StatusChangeEventArgs();
					args.contact = presenceContact;
					
					// Send add event to subscribers
					Invoke(ContactAdded, args);
				}
			}
			catch(Exception e)
			{
                Log.LogError("MSNMessengerService", "Exception caught in OnContactListAdd: " + e);
			}
		}

        /// <summary>
        /// Takes an already wrapped contact and its provider, unlike the other handlers, and does
        /// not check IsEnabled. ContactRemoved is raised only when an entry was actually removed.
        /// </summary>
        private void OnContactListRemove(IMessengerContact messengerContact, PresenceProvider presenceProvider)
		{
			try 
			{ 
				// Move to top to get contact and friendly name, before calling Logger!
				IPresenceContact contact = null;
			
				// An empty table has nothing to remove, so the lookup is skipped.
				if (contactsTable.Count > 0)
				{
                    contact = RemoveCachedInfo(messengerContact, presenceProvider);
				}

				if (contact != null)
				{
					StatusChangeEventArgs args = new StatusChangeEventArgs();
					args.contact = contact;
					
					// Send remove event to subscribers
					Invoke(ContactRemoved, args);
				}
			}
			catch(Exception e)
			{
                Log.LogError("MSNMessengerService", "Exception caught in OnContactListRemove: " + e);
			}
		}

		/// <summary>
		/// Handles a friendly-name change; only result 0 is processed and previousName is not used.
		/// Because CacheOrUpdateContactInfo inserts missing keys, a contact not yet cached is added
		/// before ContactChanged is raised, once the table holds at least one contact.
		/// </summary>
		private void OnContactFriendlyNameChange(int result, object pContact, string previousName)
		{
			if (result == 0)
			{
				try 
				{ 
					// Move to top to get contact and friendly name, before calling Logger!
					IMessengerContact contact = CreateContactForObject(pContact);
					
                    if (contact == null)
                    {
                        return;
                    }

                    PresenceProvider provider = ServiceNameToPresenceProvider(contact.ServiceName, contact.ServiceId);
                    if (!IsEnabled(provider))
                    {
                        return;
                    }

					// While the table is empty nothing is cached or raised.
					if (contactsTable.Count > 0)
					{
						// If a contact not on this machines contact list has some change, ignore it
						{
							IPresenceContact presenceContact = CacheOrUpdateContactInfo(contact, provider);
							if (presenceContact != null)
							{
								StatusChangeEventArgs args = new StatusChangeEventArgs();
								args.contact = presenceContact;

								// Send change event to Subscribers
								Invoke(ContactChanged, args);
							}
						}
					}
				}
				catch(Exception e)
				{
                    Log.LogError("MSNMessengerService", "Exception caught in OnContactFriendlyNameChange: " + e);
				}
			}
		}
        #endregion
    #endregion
	}
}
