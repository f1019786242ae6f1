/*
 * Connects a telephone device's ACD agent features and its per-call events to a docked shutter
 * window, and keeps that window's icon, status text, busy state and supervisor and account-code
 * controls in step with the device. The constructor looks up services, creates the nested
 * dispatcher, subscribes to offline changes and builds the window. When online, Init loads ACD
 * settings, subscribes to device events and reads the current login and busy state. Device and
 * call events pass through the dispatcher, which queues any event that arrives while another
 * handler runs and replays it afterwards. Window events go straight to controller methods that
 * issue ACD commands. Every handler reads and writes the shared m_ flags, and Shutdown sets a flag
 * that makes the line and device handlers return early from then on.
 */
namespace SyriFen.YA3.Shutters.ACD {
    
    public partial class ACDShutterController : SyriFen.Telephony.Management.ICallHandler {
        
        /// <summary>
        /// Each handler that loads localized text first applies the current language to the running
        /// thread through this service.
        /// </summary>
        private readonly SyriFen.Framework.LanguageService languageService;
        
        /// <summary>
        /// Static and reassigned by every constructor call; the static GetString reads it, so a
        /// controller must be constructed before GetString is used.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager;
        
        /// <summary>
        /// Stays null if the registry lookup finds no offline service; Shutdown checks for null
        /// before unsubscribing.
        /// </summary>
        private SyriFen.Framework.OfflineService offlineService;
        
        /// <summary>
        /// Set when the remote party puts the call on hold; cleared by the next connect or by
        /// disconnect. OnLineDisconnected also reads it to decide whether to offer timer
        /// cancellation.
        /// </summary>
        private bool m_OnHeldBy;
        
        private bool m_DND;
        
        /// <summary>
        /// Set when this side puts the call on hold; together with m_OnHeldBy it tells
        /// OnLineConnected that a connect is a resume rather than a new call.
        /// </summary>
        private bool m_OnHold;
        
        /// <summary>
        /// Set just before switching agents so that the next login status event is ignored;
        /// OnDeviceACDAgentLoginStatusChanged clears it whatever that event says.
        /// </summary>
        private bool m_ChangingAgents;
        
        /// <summary>
        /// Label of the chosen busy reason; it is shown again when a call ends while the agent is
        /// still busy.
        /// </summary>
        private string m_BusyReason;
        
        private bool m_LoggedIn;
        
        /// <summary>
        /// Busy state as last reported by the device, not as requested from the window.
        /// </summary>
        private bool m_Busy;
        
        /// <summary>
        /// True from the moment a busy request is sent until the device reports its make-busy
        /// status; while it or m_Busy is set, work-timer expiry events are dropped.
        /// </summary>
        private bool m_PendingBusy;
        
        private SyriFen.YA3.ACD.ACDShutter m_MyWindow;
        
        private SyriFen.Telephony.Device device;
        
        private SyriFen.Telephony.IActiveCallDistributionAgent acdAgent;
        
        /// <summary>
        /// Set when a call is offered with AGENT_FORCED_AVAILABLE; OnLineConnected turns it into
        /// m_InACD, and disconnect clears it.
        /// </summary>
        private bool m_OfferedACD;
        
        /// <summary>
        /// True from the connect of an offered ACD call until that call disconnects.
        /// </summary>
        private bool m_InACD;
        
        /// <summary>
        /// Set when a non-ACD call connects or conferences while the window's work timer runs, so
        /// that timer expiry shows the non-ACD status instead of available.
        /// </summary>
        private bool m_InNonACDCallWithWorkTimer;
        
        /// <summary>
        /// Settings fetched from the ACD service proxy in Init; busy reasons, call reasons and ACD
        /// groups are read from here.
        /// </summary>
        private SyriFen.YA3.ACD.IACDSettings2 m_Settings;
        
        /// <summary>
        /// Persistent store that holds the agent and supervisor lists under the keys "ACD:Agents"
        /// and "ACD:Supervisors".
        /// </summary>
        private readonly SyriFen.Framework.StoreService m_Data;
        
        /// <summary>
        /// The same list object is given to the window and to the supervisors edit form, so an edit
        /// made in the form changes this list directly before it is saved.
        /// </summary>
        private System.Collections.ArrayList m_Supervisors;
        
        /// <summary>
        /// Shared by reference with the window and the agents edit form, like m_Supervisors.
        /// </summary>
        private System.Collections.ArrayList m_Agents;
        
        /// <summary>
        /// Current device login, or empty when logged out; ValidateOperationOnAgent compares it
        /// with an entry's Number to protect the logged-in agent.
        /// </summary>
        private string m_AgentID = string.Empty;
        
        /// <summary>
        /// Name or number of the group that redirected the offered ACD call, shown as status while
        /// that call is active.
        /// </summary>
        private string m_ACDGroup = string.Empty;
        
        /// <summary>
        /// Set when a conference reports an agent-help status; cleared on an intercom connect or a
        /// disconnect.
        /// </summary>
        private bool m_GettingHelp;
        
        /// <summary>
        /// Created in the constructor before any subscription, because every device, call and
        /// offline subscription targets its methods.
        /// </summary>
        private readonly ACDShutterController.ACDShutterControllerForm syncForm;
        
        /// <summary>
        /// Created on first use by OnMyWindowAddAgentEvent and reused afterwards.
        /// </summary>
        private SyriFen.YA3.ACD.ACDShutterEditAgents agentsForm;
        
        private SyriFen.YA3.ACD.ACDShutterEditAgents supervisorsForm;
        
        /// <summary>
        /// Set first in Shutdown; the line and device handlers check it and return without touching
        /// the window.
        /// </summary>
        private bool shutdown;
        
        /// <summary>
        /// Set together with m_GettingHelp when help starts, but cleared only on disconnect, so a
        /// resume after hold still knows that help was requested during the call.
        /// </summary>
        private bool m_GotHelp;
        
        /// <summary>
        /// Order matters here: the store and the dispatcher must exist before MakeWindow runs,
        /// because MakeWindow may call Init, which reads the store and subscribes the dispatcher's
        /// methods.
        /// </summary>
        public ACDShutterController() {
            this.m_ACDGroup = string.Empty;
            this.m_GettingHelp = false;
            // Stores the manager in the static field that the static GetString uses.
            resourceManager = ResourceHelper.GetResourceManager();
            this.m_Data = ((SyriFen.Framework.StoreService)(SyriFen.Framework.App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService")));
            this.languageService = ((SyriFen.Framework.LanguageService)(SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.LanguageService).FullName)));
            // The dispatcher keeps a reference back to this controller, so its forwarding methods
            // can reach the controller's private handlers.
            this.syncForm = new ACDShutterController.ACDShutterControllerForm(this);
            this.SubscribeToOfflineService();
            this.MakeWindow();
        }
        
        /// <summary>
        /// Tears down in a fixed order: modeless edit forms, then the window (which saves its
        /// state), then the device subscriptions, then the offline subscription.
        /// </summary>
        public void Shutdown() {
            // Set before anything else, so events raised during logout or teardown are ignored by
            // the handlers.
            this.shutdown = true;
            AppSettingsService settings;
            settings = ((AppSettingsService)(SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName)));
            // Logs the agent out only when a device exists, an agent is logged in and the default
            // device setting is DeskPhone; with any other default device the ACD login is left as
            // it is.
            if ((((this.device != null) 
                        && this.m_LoggedIn) 
                        && (settings.DefaultDevice == SyriFen.Telephony.DeviceType.DeskPhone))) {
                SyriFen.Application.Log.LogInfo("ACDShutterController", "Logging out on shutdown");
                this.acdAgent.ACDLogout();
            }
            this.TearDownModelessDialogs();
            this.TearDownWindow();
            this.TearDownDevice();
            if ((this.offlineService != null)) {
                this.offlineService.Change -= new SyriFen.Framework.OfflineService.OfflineChanged(this.syncForm.OnOfflineServiceChange);
            }
        }
        
        /// <summary>
        /// Fixed identifier for this call handler.
        /// </summary>
        public string ID {
            get {
                return "ACD Shutter";
            }
        }
        
        /// <summary>
        /// Per-call subscriptions are made for every new call and removed by TearDownLine when that
        /// call disconnects, so each call's handlers live only as long as the call.
        /// </summary>
        public void OnNewCall(SyriFen.Telephony.ICall call) {
            call.Offering += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineOffering);
            call.Connected += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineConnected);
            call.Disconnected += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineDisconnected);
            call.Conferenced += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineOnConferenced);
            call.Dialtone += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineDialtone);
            call.Holding += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineHold);
            call.RemoteHolding += new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineHeldby);
        }
        
        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool DefaultPhoneOnly {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// Called from Init before subscribing again, so a repeated Init (for example after coming
        /// back online) registers each device handler once. Removal matches delegates by target and
        /// method, so new delegate instances remove the earlier ones.
        /// </summary>
        private void TearDownDevice() {
            // The ACD agent is obtained together with the device, so the device check also covers
            // acdAgent.
            if ((this.device != null)) {
                this.acdAgent.ACDAgentWorkTimerExpired -= new System.EventHandler(this.syncForm.OnDeviceACDAgentWorkTimerExpired);
                this.acdAgent.ACDAgentMakeBusyStatusChanged -= new System.EventHandler<SyriFen.Telephony.FeatureEnabledStatusChangedEventArgs>(this.syncForm.OnDeviceACDAgentMakeBusyStatusChanged);
                this.acdAgent.ACDAgentLoginStatusChanged -= new System.EventHandler<SyriFen.Telephony.FeatureEnabledStatusChangedEventArgs>(this.syncForm.OnDeviceACDAgentLoginStatusChanged);
                this.device.DndChanged -= new System.EventHandler(this.syncForm.OnDeviceDND);
            }
        }
        
        /// <summary>
        /// Reverses OnNewCall for one call; OnLineDisconnected calls it from a finally block, so
        /// the unsubscribe happens even if the disconnect handling throws.
        /// </summary>
        private void TearDownLine(SyriFen.Telephony.ICall call) {
            call.Disconnected -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineDisconnected);
            call.Connected -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineConnected);
            call.Offering -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineOffering);
            call.Conferenced -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineOnConferenced);
            call.Dialtone -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineDialtone);
            call.Holding -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineHold);
            call.RemoteHolding -= new SyriFen.Telephony.StatusChangeEventHandler(this.syncForm.OnLineHeldby);
        }
        
        /// <summary>
        /// Unsubscribes from each edit form that was created, then closes and disposes it.
        /// </summary>
        private void TearDownModelessDialogs() {
            if ((this.agentsForm != null)) {
                this.agentsForm.Added -= new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.agentsForm_Added);
                this.agentsForm.Changed -= new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.agentsForm_Changed);
                this.agentsForm.Deleted -= new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.agentsForm_Deleted);
                this.agentsForm.Close();
                this.agentsForm.Dispose();
            }
            if ((this.supervisorsForm != null)) {
                this.supervisorsForm.Added -= new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.supervisorsForm_Added);
                this.supervisorsForm.Changed -= new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.supervisorsForm_Changed);
                this.supervisorsForm.Deleted -= new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.supervisorsForm_Deleted);
                this.supervisorsForm.Close();
                this.supervisorsForm.Dispose();
            }
        }
        
        /// <summary>
        /// Saves the window's state before hiding and disposing it, and then clears the field, so a
        /// second call does nothing.
        /// </summary>
        private void TearDownWindow() {
            if ((this.m_MyWindow != null)) {
                this.m_MyWindow.ClearSupervisor();
                this.m_MyWindow.LoggedIn -= new SyriFen.YA3.ACD.ACDShutter.LoggedInEventHandler(this.syncForm.OnMyWindowLoginEvent);
                this.m_MyWindow.MadeBusy -= new SyriFen.YA3.ACD.ACDShutter.MadeBusyEventHandler(this.syncForm.OnMyWindowMakeBusyEvent);
                this.m_MyWindow.TimerCancelled -= new SyriFen.YA3.ACD.ACDShutter.TimerCancelledEventHandler(this.syncForm.OnMyWindowCancelTimerEvent);
                this.m_MyWindow.GotHelp -= new SyriFen.YA3.ACD.ACDShutter.GotHelpEventHandler(this.syncForm.OnMyWindowGetHelpEvent);
                this.m_MyWindow.AccountCodeSet -= new SyriFen.YA3.ACD.ACDShutter.AccountCodeSetEventHandler(this.syncForm.OnMyWindowAccountCodeEvent);
                this.m_MyWindow.AgentAdded -= new SyriFen.YA3.ACD.ACDShutter.AgentAddedEventHandler(this.syncForm.OnMyWindowAddAgentEvent);
                this.m_MyWindow.SupervisorAdded -= new SyriFen.YA3.ACD.ACDShutter.SupervisorAddedEventHandler(this.syncForm.OnMyWindowAddSupervisorEvent);
                this.m_MyWindow.SaveState();
                (this.m_MyWindow as System.Windows.Forms.Control).Hide();
                (this.m_MyWindow as System.ComponentModel.Component).Dispose();
                this.m_MyWindow = null;
            }
        }
        
        /// <summary>
        /// Looks up the offline service and, when found, routes its change notifications through
        /// the dispatcher.
        /// </summary>
        private void SubscribeToOfflineService() {
            this.offlineService = ((SyriFen.Framework.OfflineService)(SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.OfflineService).FullName)));
            if ((this.offlineService != null)) {
                this.offlineService.Change += new SyriFen.Framework.OfflineService.OfflineChanged(this.syncForm.OnOfflineServiceChange);
            }
        }
        
        /// <summary>
        /// Builds the shutter window, wires its user events to the dispatcher and docks it;
        /// Starting stays true for the whole setup and is reset only at the end.
        /// </summary>
        private void MakeWindow() {
            this.m_MyWindow = new SyriFen.YA3.ACD.ACDShutter();
            this.m_MyWindow.Starting = true;
            this.m_MyWindow.LoggedIn += new SyriFen.YA3.ACD.ACDShutter.LoggedInEventHandler(this.syncForm.OnMyWindowLoginEvent);
            this.m_MyWindow.MadeBusy += new SyriFen.YA3.ACD.ACDShutter.MadeBusyEventHandler(this.syncForm.OnMyWindowMakeBusyEvent);
            this.m_MyWindow.TimerCancelled += new SyriFen.YA3.ACD.ACDShutter.TimerCancelledEventHandler(this.syncForm.OnMyWindowCancelTimerEvent);
            this.m_MyWindow.GotHelp += new SyriFen.YA3.ACD.ACDShutter.GotHelpEventHandler(this.syncForm.OnMyWindowGetHelpEvent);
            this.m_MyWindow.AccountCodeSet += new SyriFen.YA3.ACD.ACDShutter.AccountCodeSetEventHandler(this.syncForm.OnMyWindowAccountCodeEvent);
            this.m_MyWindow.AgentAdded += new SyriFen.YA3.ACD.ACDShutter.AgentAddedEventHandler(this.syncForm.OnMyWindowAddAgentEvent);
            this.m_MyWindow.SupervisorAdded += new SyriFen.YA3.ACD.ACDShutter.SupervisorAddedEventHandler(this.syncForm.OnMyWindowAddSupervisorEvent);
            // When offline, Init is not run and the window is disabled; OnOfflineServiceChange
            // runs Init later once the service reports online.
            if ((this.offlineService.GetOffline() == false)) {
                this.Init();
            }
            else {
                this.m_MyWindow.Enabled = false;
            }
            SyriFen.Framework.IDockingManager dm = ((SyriFen.Framework.IDockingManager)(SyriFen.Framework.App.DockingManagerRegistry.Lookup("YADockingManager")));
            dm.Add(this.m_MyWindow.DockablePanel);
            // The panel is shown unless the StartInTray setting equals the exact string "True";
            // any other value, such as "true", shows it.
            if ((MainClass.YASettings["StartInTray"] != "True")) {
                this.m_MyWindow.DockablePanel.Show();
            }
            this.m_MyWindow.Starting = false;
        }
        
        /// <summary>
        /// Loads settings, re-subscribes device events and sets up the window. Any exception is
        /// logged, which can leave the window only partly set up. It runs at startup and again on
        /// each switch back to online.
        /// </summary>
        private void Init() {
            try {
                this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
                this.m_Settings = SyriFen.YA3.ACD.ACDServiceProxy.GetSettings();
                string no_reason = ACDShutterController.GetString("noreason");
                // Replaces the label of the first busy reason with the localized no-reason text;
                // OnMyWindowMakeBusyEvent uses entry 0 as its fallback label.
                this.m_Settings.BusyReasons[0].Label = no_reason;
                // Removes earlier device subscriptions before adding new ones, so repeated Init
                // calls do not stack handlers.
                this.TearDownDevice();
                this.SubscribeForTelephonyEvents();
                if ((this.m_Settings.BusyReasons == null)) {
                    SyriFen.Application.Log.LogError("ACD", "Could not get ACD settings from server.");
                    return;
                }
                this.SetUpShutter();
            }
            catch (System.Exception err) {
                SyriFen.Application.Log.LogError("ACD", "An error occurred when setting up the ACD shutter", err);
            }
        }
        
        /// <summary>
        /// Feeds the reason lists, stored agent and supervisor lists and the device's current login
        /// and busy state into the window.
        /// </summary>
        private void SetUpShutter() {
            // A missing call reason list becomes an empty array, so the window always receives an
            // array.
            if ((this.m_Settings.CallReasons == null)) {
                this.m_Settings.CallReasons = new SyriFen.YA3.ACD.IReason[0];
            }
            this.m_MyWindow.SetCallReasons(this.m_Settings.CallReasons);
            this.m_MyWindow.SetBusyReasons(this.m_Settings.BusyReasons);
            // Takes the stored list, or a new empty one when the store has none or holds a value
            // of another type.
            this.m_Supervisors = (this.m_Data["ACD:Supervisors"] as System.Collections.ArrayList);
            if ((this.m_Supervisors == null)) {
                this.m_Supervisors = new System.Collections.ArrayList();
            }
            this.m_MyWindow.Supervisors = this.m_Supervisors;
            this.m_MyWindow.ClearSupervisor();
            this.m_Agents = (this.m_Data["ACD:Agents"] as System.Collections.ArrayList);
            if ((this.m_Agents == null)) {
                this.m_Agents = new System.Collections.ArrayList();
            }
            this.m_MyWindow.Agents = this.m_Agents;
            // A non-empty login means an agent is logged in; then busy state is read, the agent ID
            // is recorded, and group monitoring starts if LookupACDGroupDN finds a group for that
            // number.
            string login = this.acdAgent.GetACDLogin();
            bool busy = false;
            if ((login.Length > 0)) {
                busy = this.acdAgent.GetACDBusy();
                this.m_Busy = busy;
                this.m_LoggedIn = true;
                this.m_AgentID = login;
                string acdGroupDN = this.LookupACDGroupDN(login);
                if ((acdGroupDN != null)) {
                    this.acdAgent.StartMonitoringACDGroup(acdGroupDN);
                }
            }
            else {
                this.m_LoggedIn = false;
                this.m_AgentID = string.Empty;
            }
            SyriFen.YA3.ACD.ACDEntity curr;
            // When the window's Init returns an entity, it is appended to the shared agent list,
            // the list is handed back to the window to refresh it, and the login is selected.
            curr = this.m_MyWindow.Init(login, busy);
            if ((curr != null)) {
                this.m_Agents.Add(curr);
                this.m_MyWindow.Agents = this.m_Agents;
                this.m_MyWindow.SetAgent(login);
            }
            // If the device is already in do-not-disturb, the DND handler is run directly, not
            // through the dispatcher, so the window starts out in the DND state; the handler
            // ignores its null arguments.
            if ((this.device.DND == true)) {
                this.OnDeviceDND(null, null);
            }
        }
        
        /// <summary>
        /// Takes the application's phone device and its ACD agent and subscribes the dispatcher to
        /// login, make-busy, work-timer and DND changes.
        /// </summary>
        private void SubscribeForTelephonyEvents() {
            this.device = YAApplication.Phone;
            this.acdAgent = this.device.AcdAgent;
            this.acdAgent.ACDAgentLoginStatusChanged += new System.EventHandler<SyriFen.Telephony.FeatureEnabledStatusChangedEventArgs>(this.syncForm.OnDeviceACDAgentLoginStatusChanged);
            this.acdAgent.ACDAgentMakeBusyStatusChanged += new System.EventHandler<SyriFen.Telephony.FeatureEnabledStatusChangedEventArgs>(this.syncForm.OnDeviceACDAgentMakeBusyStatusChanged);
            this.acdAgent.ACDAgentWorkTimerExpired += new System.EventHandler(this.syncForm.OnDeviceACDAgentWorkTimerExpired);
            this.device.DndChanged += new System.EventHandler(this.syncForm.OnDeviceDND);
        }
        
        /// <summary>
        /// Loads a localized string by key through the static resource manager.
        /// </summary>
        private static string GetString(string key) {
            return SyriFen.Library.LocalizationHelper.LoadString(key, resourceManager);
        }
        
        /// <summary>
        /// Shows a modal message whose caption is the localized main window name, with the given
        /// title and combined message and empty extra fields.
        /// </summary>
        private static void ShowError(ACDShutterController.ShowErrorEventArgs args) {
            SyriFen.Controls.MessageBoxForm.ShowModalMessage(SyriFen.Library.LocalizationHelper.LoadString("mainwindowname", ResourceHelper.GetResourceManager()), args.m_Title, args.m_Message1, string.Empty, string.Empty);
        }
        
        /// <summary>
        /// The title is used as given, while message1 and message2 are resource keys. For example,
        /// the keys "eithertheagentlogged" and "pressOKtoreturn" produce the first text, a newline
        /// and then the second text. The box is shown by running ShowError through the main UI
        /// thread's Execute.
        /// </summary>
        public static void DisplayErrorMessage(string title, string message1, string message2) {
            string lineSep = System.Environment.NewLine;
            string message;
            message = ACDShutterController.GetString(message1);
            message = (message + (lineSep + ACDShutterController.GetString(message2)));
            ACDShutterController.ShowErrorEventArgs args;
            args = new ACDShutterController.ShowErrorEventArgs(title, message);
            SyriFen.Framework.App.MainUIThread.Execute(new ACDShutterController.ErrorDelegate(ACDShutterController.ShowError), new object[] {
                        args});
        }
        
        /// <summary>
        /// Returns true only for a non-empty string made entirely of the ASCII digits 0 to 9. For
        /// example, "4120" is true, while "", "12a", "-5" and " 12" are false. The argument must
        /// not be null, because Length is read first.
        /// </summary>
        public static bool IsNumberic(string test) {
            if ((test.Length == 0)) {
                return false;
            }
            for (int idx = 0; (idx < test.Length); idx++) {
                switch (test[idx]) {
                    case '0':
                        continue;
                    case '1':
                        continue;
                    case '2':
                        continue;
                    case '3':
                        continue;
                    case '4':
                        continue;
                    case '5':
                        continue;
                    case '6':
                        continue;
                    case '7':
                        continue;
                    case '8':
                        continue;
                    case '9':
                        continue;
                    default:
                        return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Validator passed to the agents edit form. A null current entity means an add, a null new
        /// entity means a delete, and both set means an edit. Deleting or editing the entry whose
        /// Number equals the logged-in m_AgentID is refused, and any other delete is allowed. An
        /// add is refused once the list holds more than 8 entries: with 8 entries an add is allowed
        /// (giving 9), and with 9 it is refused.
        /// </summary>
        public bool ValidateOperationOnAgent(SyriFen.YA3.ACD.ACDEntity currentACDEntity, SyriFen.YA3.ACD.ACDEntity newACDEntity, System.Collections.ArrayList agents) {
            SyriFen.YA3.ACD.ACDEntity entity;
            if ((currentACDEntity != null)) {
                if ((this.m_LoggedIn && (this.m_AgentID == currentACDEntity.Number))) {
                    return false;
                }
                if ((newACDEntity == null)) {
                    return true;
                }
            }
            if (((currentACDEntity == null) 
                        && (agents.Count > 8))) {
                return false;
            }
            // The new number must be non-empty and made only of digits.
            if ((newACDEntity.Number.Length == 0)) {
                return false;
            }
            if ((ACDShutterController.IsNumberic(newACDEntity.Number) == false)) {
                return false;
            }
            int i;
            // Duplicate check over all other entries; the edited entry itself is skipped by
            // reference, so keeping its own number or label is allowed.
            for (i = 0; (i < agents.Count); i++) {
                entity = ((SyriFen.YA3.ACD.ACDEntity)(agents[i]));
                if ((object.ReferenceEquals(entity, currentACDEntity) == false)) {
                    if ((entity.Number == newACDEntity.Number)) {
                        return false;
                    }
                    // Labels must be unique only when the new label is non-empty, so any number of
                    // entries may leave the label blank.
                    if (((newACDEntity.Label.Length > 0) 
                                && (entity.Label == newACDEntity.Label))) {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// A delete is handled like any other change: refresh the window, store and save.
        /// </summary>
        private void supervisorsForm_Deleted(object sender, System.EventArgs args) {
            this.supervisorsForm_Changed(this, System.EventArgs.Empty);
        }
        
        /// <summary>
        /// Reassigns the shared list to the window so it redraws, then writes the list back to the
        /// store and saves it.
        /// </summary>
        private void supervisorsForm_Changed(object sender, System.EventArgs args) {
            this.m_MyWindow.Supervisors = this.m_Supervisors;
            this.m_Data["ACD:Supervisors"] = this.m_Supervisors;
            this.m_Data.Save();
        }
        
        private void supervisorsForm_Added(object sender, System.EventArgs args) {
            this.supervisorsForm_Changed(this, System.EventArgs.Empty);
        }
        
        private void agentsForm_Deleted(object sender, System.EventArgs args) {
            this.agentsForm_Changed(this, System.EventArgs.Empty);
        }
        
        private void agentsForm_Added(object sender, System.EventArgs args) {
            this.agentsForm_Changed(this, System.EventArgs.Empty);
        }
        
        /// <summary>
        /// Same as the supervisors version, plus a width adjustment of the window's agent combo
        /// after the list is redrawn.
        /// </summary>
        private void agentsForm_Changed(object sender, System.EventArgs args) {
            this.m_MyWindow.Agents = this.m_Agents;
            this.m_MyWindow.Adjust_AgentCombo_Width();
            this.m_Data["ACD:Agents"] = this.m_Agents;
            this.m_Data.Save();
        }
        
        /// <summary>
        /// Runs directly from the dispatcher, not through the event queue. Going online enables the
        /// window, resets it and runs Init again to reload settings and device state. Going offline
        /// disables the window and hides any visible edit form; the forms are kept for later reuse.
        /// </summary>
        private void OnOfflineServiceChange() {
            bool state;
            state = (this.offlineService.GetOffline() == false);
            this.m_MyWindow.Enabled = state;
            if (state) {
                this.m_MyWindow.Reset();
                this.Init();
                return;
            }
            if (((this.agentsForm != null) 
                        && this.agentsForm.Visible)) {
                this.agentsForm.Hide();
            }
            if (((this.supervisorsForm != null) 
                        && this.supervisorsForm.Visible)) {
                this.supervisorsForm.Hide();
            }
        }
        
        /// <summary>
        /// Dialtone shows a busy icon, in its logged-in or logged-out form depending on m_LoggedIn.
        /// </summary>
        private void OnLineDialtone(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            if (this.m_LoggedIn) {
                this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.busy);
            }
            else {
                this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.loggedoutbusy);
            }
        }
        
        /// <summary>
        /// Reached only while neither m_Busy nor m_PendingBusy is set, because the dispatcher drops
        /// the event otherwise. It hides the cancel-timer control and allows making busy again.
        /// </summary>
        private void OnDeviceACDAgentWorkTimerExpired(object sender, System.EventArgs e) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            this.m_MyWindow.SetCancelTimer(false);
            this.m_MyWindow.BusyAvailable = true;
            // If a non-ACD call started during the work timer, expiry shows the non-ACD status
            // with the busy icon instead of available, and clears the flag so the next expiry
            // behaves normally.
            if ((this.m_InNonACDCallWithWorkTimer == true)) {
                this.m_InNonACDCallWithWorkTimer = false;
                this.m_MyWindow.SetStatusString(ACDShutterController.GetString("innonacd"));
                this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.busy);
                return;
            }
            this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.loggedin);
            this.m_MyWindow.SetStatus(string.Empty);
        }
        
        /// <summary>
        /// An AGENT_FORCED_AVAILABLE status detail marks the offered call as an ACD call and
        /// records the group that redirected it. Every offering also updates the icon according to
        /// m_LoggedIn.
        /// </summary>
        private void OnLineOffering(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            SyriFen.Telephony.LineStatusDetail sd;
            sd = args.StatusDetail;
            if ((sd == SyriFen.Telephony.LineStatusDetail.AGENT_FORCED_AVAILABLE)) {
                this.m_OfferedACD = true;
                // Reads the first party, so the call data must contain at least one party. If its
                // redirecting name is empty, the redirecting number is used; for example, an empty
                // name and the number "4100" give the group text "4100".
                SyriFen.Telephony.Party party = args.CallData.Parties[0];
                string name = party.RedirectingName;
                if ((name.Length == 0)) {
                    name = party.RedirectingNumber;
                }
                this.m_ACDGroup = name;
                this.m_MyWindow.SetStatus(this.m_ACDGroup);
                this.m_MyWindow.SetBusyString(this.m_ACDGroup);
            }
            if (this.m_LoggedIn) {
                this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.busy);
            }
            else {
                this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.loggedoutbusy);
            }
        }
        
        /// <summary>
        /// While the call is on hold, the supervisor and account-code combos are disabled;
        /// OnLineConnected restores the supervisor state on resume.
        /// </summary>
        private void OnLineHold(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            this.m_MyWindow.SetSupervisorComboState(false);
            this.m_MyWindow.SetAccountCodeComboState(false);
            this.m_OnHold = true;
        }
        
        /// <summary>
        /// The checks run in a fixed order and the early returns give them priority: first resume
        /// after hold, then a pending ACD offer, then an intercom connect during a help request,
        /// and last the non-ACD case.
        /// </summary>
        private void OnLineConnected(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            // A connect after a local or remote hold restores the window's ACD state. The
            // supervisor combo is re-enabled only if no help was requested during the call.
            if ((this.m_OnHold || this.m_OnHeldBy)) {
                this.m_MyWindow.InACD = this.m_InACD;
                if ((this.m_GettingHelp || this.m_GotHelp)) {
                    this.m_MyWindow.ClearSupervisor();
                    this.m_MyWindow.SetSupervisorComboState(false);
                }
                else {
                    this.m_MyWindow.SupervisorEnabled = true;
                }
                this.m_OnHold = false;
                this.m_OnHeldBy = false;
            }
            // A pending offer turns into an active ACD call here; the group name is shown as
            // status and busy text, and the in-ACD status string is set.
            if (this.m_OfferedACD) {
                this.m_OfferedACD = false;
                this.m_InACD = true;
                this.m_MyWindow.InACD = true;
                this.m_MyWindow.Status = this.m_ACDGroup;
                this.m_MyWindow.SetBusyString(this.m_ACDGroup);
                this.m_MyWindow.SetStatusString(ACDShutterController.GetString("inacd"));
                return;
            }
            // When the connect has status detail StatLnedAcdTermIntrcom while a help request is
            // pending, the request counts as answered: the flag is cleared and the supervisor
            // selection reset.
            if (((args.CallData.StatusDetail == SyriFen.Telephony.LineStatusDetail.StatLnedAcdTermIntrcom) 
                        && this.m_GettingHelp)) {
                this.m_GettingHelp = false;
                this.m_MyWindow.ClearSupervisor();
                return;
            }
            // A connect that is not an ACD call shows the non-ACD status, unless the work timer is
            // running; then the flag is set so timer expiry shows that status instead.
            if ((this.m_InACD == false)) {
                if ((this.m_MyWindow.WorkTimerOn == false)) {
                    this.m_MyWindow.SetStatusString(ACDShutterController.GetString("innonacd"));
                }
                else {
                    this.m_InNonACDCallWithWorkTimer = true;
                }
            }
        }
        
        /// <summary>
        /// Resets per-call state and sets the window's status after the call that sent this event
        /// ends; the sender must be that ICall, because the finally block unsubscribes from it.
        /// </summary>
        private void OnLineDisconnected(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            try {
                this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
                bool wasInACD;
                // Recorded before m_InACD is cleared, because the status logic below needs to know
                // whether the call that just ended was an ACD call.
                wasInACD = this.m_InACD;
                if (this.m_InACD) {
                    this.m_InACD = false;
                    // After an ACD call, cancelling the work timer is offered only when the agent
                    // is not busy, was not being held, is not in DND and the event reports an
                    // active work timer.
                    if (((((this.m_Busy == false) 
                                && (this.m_OnHeldBy == false)) 
                                && (this.m_DND == false)) 
                                && args.IsWorkTimerActive)) {
                        this.m_MyWindow.SetCancelTimer(true);
                    }
                }
                this.m_OnHeldBy = false;
                this.m_OnHold = false;
                this.m_OfferedACD = false;
                this.m_MyWindow.InACD = false;
                this.m_MyWindow.ClearSupervisor();
                if (this.m_LoggedIn) {
                    if ((this.m_Busy == false)) {
                        this.m_MyWindow.SetStatus(string.Empty);
                        // A status is chosen only when the ended call was not an ACD call or no
                        // work timer is active. For example, after an ACD call with an active work
                        // timer, only the status is cleared and the timer keeps running until its
                        // expiry event.
                        if (((wasInACD == false) 
                                    || !args.IsWorkTimerActive)) {
                            // With the window's timer off, the agent is shown as available, or as
                            // busy with the DND texts when DND is on. With the timer on, the
                            // non-ACD flag is cleared and the timer is left to run.
                            if ((this.m_MyWindow.WorkTimerOn == false)) {
                                if ((this.m_DND == false)) {
                                    this.m_MyWindow.SetStatusString(ACDShutterController.GetString("available"));
                                    this.m_MyWindow.SetBusyString(string.Empty);
                                    this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.loggedin);
                                }
                                else {
                                    this.m_MyWindow.Busy = true;
                                    this.m_MyWindow.SetBusyStringDND();
                                    this.m_MyWindow.SetAvailStringDND(true);
                                }
                            }
                            else {
                                this.m_InNonACDCallWithWorkTimer = false;
                            }
                        }
                    }
                    else {
                        // A busy agent gets the stored busy reason back as status and busy text,
                        // with the busy icon.
                        this.m_MyWindow.SetStatusString(this.m_BusyReason);
                        this.m_MyWindow.SetBusyString(this.m_BusyReason);
                        this.m_MyWindow.ClearStatus();
                        this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.busy);
                    }
                }
                else {
                    this.m_MyWindow.ClearStatus();
                    this.m_MyWindow.SetStatusString(string.Empty);
                    this.m_MyWindow.SetIcon(SyriFen.YA3.ACD.ACDShutter.IconState.loggedout);
                }
                // Help flags last for one call only.
                this.m_GotHelp = false;
                this.m_GettingHelp = false;
            }
            finally {
                this.TearDownLine(((SyriFen.Telephony.ICall)(sender)));
            }
        }
        
        /// <summary>
        /// Applies the same non-ACD status rule as OnLineConnected. A StatLnedAcdTermAgentHelp
        /// status detail marks a help request and locks the supervisor combo for the rest of the
        /// call.
        /// </summary>
        private void OnLineOnConferenced(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            if ((this.m_InACD == false)) {
                if ((this.m_MyWindow.WorkTimerOn == false)) {
                    this.m_MyWindow.SetStatusString(ACDShutterController.GetString("innonacd"));
                }
                else {
                    this.m_InNonACDCallWithWorkTimer = true;
                }
            }
            if ((args.CallData.StatusDetail == SyriFen.Telephony.LineStatusDetail.StatLnedAcdTermAgentHelp)) {
                this.m_GettingHelp = true;
                this.m_GotHelp = true;
                this.m_MyWindow.ClearSupervisor();
                this.m_MyWindow.SetSupervisorComboState(false);
            }
        }
        
        /// <summary>
        /// Applies device login changes to the window unless an agent switch is in progress;
        /// m_ChangingAgents makes exactly one event be skipped, because it is cleared at the end
        /// either way.
        /// </summary>
        private void OnDeviceACDAgentLoginStatusChanged(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            if ((this.m_ChangingAgents == false)) {
                // FeatureStatus carries the enabled state that the dispatcher copied from the
                // device's login event.
                this.m_LoggedIn = (args.FeatureStatus == SyriFen.Telephony.FeatureEnableStatus.Enabled);
                this.m_MyWindow.IsLoggedIn = this.m_LoggedIn;
                if (this.m_LoggedIn) {
                    string login;
                    login = this.acdAgent.GetACDLogin();
                    SyriFen.YA3.ACD.ACDEntity curr;
                    // When SetAgent returns an entity for the login, it is appended to the shared
                    // agent list, the list is given back to the window, and that entity's number
                    // is selected.
                    curr = this.m_MyWindow.SetAgent(login);
                    if ((curr != null)) {
                        this.m_Agents.Add(curr);
                        this.m_MyWindow.Agents = this.m_Agents;
                        this.m_MyWindow.SetAgent(curr.Number);
                    }
                    this.m_AgentID = login;
                }
                else {
                    this.m_AgentID = string.Empty;
                }
                // Refreshes the open agents form so that it reflects the new login state.
                if ((this.agentsForm != null)) {
                    this.agentsForm.DoRefresh();
                }
            }
            this.m_ChangingAgents = false;
        }
        
        /// <summary>
        /// Device confirmation of a make-busy change; it updates m_Busy, mirrors it in the window
        /// and ends any pending busy request.
        /// </summary>
        private void OnDeviceACDAgentMakeBusyStatusChanged(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            this.m_Busy = (args.FeatureStatus == SyriFen.Telephony.FeatureEnableStatus.Enabled);
            this.m_MyWindow.Busy = this.m_Busy;
            this.m_PendingBusy = false;
            if (this.m_Busy) {
                // If no reason was recorded before the device reported busy, the window's
                // no-reason text is used as the label.
                if (string.IsNullOrEmpty(this.m_BusyReason)) {
                    this.m_BusyReason = this.m_MyWindow.NoReasonString;
                }
                this.m_MyWindow.SetBusyString(this.m_BusyReason);
                this.m_MyWindow.SetAvailString(this.m_BusyReason);
            }
        }
        
        /// <summary>
        /// Marks the call as held by the remote party and locks the supervisor and account-code
        /// combos until the call resumes.
        /// </summary>
        private void OnLineHeldby(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            this.m_OnHeldBy = true;
            this.m_MyWindow.SetSupervisorComboState(false);
            this.m_MyWindow.SetAccountCodeComboState(false);
        }
        
        /// <summary>
        /// Copies the device's DND state. During an ACD call, only the cancel-timer control
        /// changes. Otherwise the window's busy state follows DND, with DND texts when on, and the
        /// available or logged-out text when off.
        /// </summary>
        private void OnDeviceDND(object sender, System.EventArgs e) {
            if (this.shutdown) {
                return;
            }
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            this.m_DND = this.device.DND;
            this.m_MyWindow.SetCancelTimer(false);
            if ((this.m_InACD == false)) {
                this.m_MyWindow.Busy = this.m_DND;
                if (this.m_DND) {
                    this.m_MyWindow.SetBusyStringDND();
                    this.m_MyWindow.SetAvailStringDND(true);
                }
                else {
                    if (this.m_LoggedIn) {
                        this.m_MyWindow.SetAvailStringAvailable();
                    }
                    else {
                        this.m_MyWindow.SetAvailStringDND(false);
                    }
                    this.m_MyWindow.ClearBusyString();
                }
            }
        }
        
        /// <summary>
        /// Returns the DN of the first group on the device's switch IP whose agent ranges include
        /// the agent number; both range ends count. For example, a range from 100 to 199 matches
        /// "150" and "199" but not "200". Returns null when there are no groups or no match.
        /// </summary>
        private string LookupACDGroupDN(string agent) {
            SyriFen.YA3.ACD.IACDGroup[] groups;
            groups = this.m_Settings.ACDGroups;
            if ((groups.Length == 0)) {
                return null;
            }
            int agentNumber;
            // The agent string is converted with Convert.ToInt32, so it must be integer text
            // within the int range.
            agentNumber = System.Convert.ToInt32(agent);
            int i;
            for (i = 0; (i < groups.Length); i++) {
                SyriFen.YA3.ACD.IACDGroup agroup = groups[i];
                if ((agroup.SwitchIP == this.device.SwitchIP)) {
                    int j;
                    for (j = 0; (j < agroup.Agents.Length); j++) {
                        SyriFen.YA3.ACD.IAgentRange ranges = agroup.Agents[j];
                        if (((agentNumber >= ranges.FirstValue) 
                                    && (agentNumber <= ranges.LastValue))) {
                            return agroup.ACDGroupDN;
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Starts monitoring the agent's group before the login request, and stops monitoring again
        /// if the login fails; returns the device's login result.
        /// </summary>
        private bool ACDLoginAgent(string agent) {
            string acdGroupDN;
            acdGroupDN = this.LookupACDGroupDN(agent);
            if ((acdGroupDN != null)) {
                this.acdAgent.StartMonitoringACDGroup(acdGroupDN);
            }
            bool status;
            status = this.acdAgent.ACDLogin(agent);
            if ((status == false)) {
                this.acdAgent.StopMonitoringACDGroup();
            }
            return status;
        }
        
        private void ACDLogoutAgent() {
            this.acdAgent.ACDLogout();
        }
        
        /// <summary>
        /// Handles a login or logout request from the window, then re-reads the device login and
        /// selects it, so the window shows the real state whether or not the request succeeded.
        /// </summary>
        private void OnMyWindowLoginEvent(object sender, SyriFen.YA3.ACD.LoginEventArgs args) {
            this.languageService.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
            string oldLogin;
            oldLogin = this.acdAgent.GetACDLogin();
            if (args.Login) {
                // Switching from one logged-in agent to another: m_ChangingAgents is set so the
                // logout's status event is skipped, any busy state is cancelled, and the old agent
                // is logged out.
                if ((this.m_LoggedIn 
                            && (oldLogin != args.LogonCode))) {
                    this.m_ChangingAgents = true;
                    if (this.m_Busy) {
                        this.acdAgent.ACDCancelBusy();
                    }
                    this.ACDLogoutAgent();
                    this.m_MyWindow.Busy = false;
                }
                // A login with the code that is already logged in does nothing.
                if ((oldLogin != args.LogonCode)) {
                    bool status;
                    status = this.ACDLoginAgent(args.LogonCode);
                    if ((status == false)) {
                        string error;
                        error = ACDShutterController.GetString("therewasanerror");
                        // If an agent was logged in before the request, the error tells the user
                        // and the old login is tried again. Otherwise a different message is shown
                        // and nothing is retried.
                        if (this.m_LoggedIn) {
                            ACDShutterController.DisplayErrorMessage(error, "eithertheagentlogged", "pressOKtoreturn");
                            this.ACDLoginAgent(oldLogin);
                        }
                        else {
                            ACDShutterController.DisplayErrorMessage(error, "eithertheagentphone", "pressOKtoreturnYA");
                        }
                    }
                }
            }
            else {
                bool hasLogin;
                hasLogin = (oldLogin.Length != 0);
                // Logout is requested only when the device reports a login.
                if (hasLogin) {
                    this.ACDLogoutAgent();
                    this.m_MyWindow.Busy = false;
                }
            }
            oldLogin = this.acdAgent.GetACDLogin();
            this.m_MyWindow.SetAgent(oldLogin);
        }
        
        /// <summary>
        /// Ignored unless logged in. A busy request sends the reason code, marks the request as
        /// pending and shows the reason's label. A request to become available cancels busy if the
        /// device reports busy; otherwise it cancels the work timer.
        /// </summary>
        private void OnMyWindowMakeBusyEvent(object sender, SyriFen.YA3.ACD.MakeBusyEventArgs args) {
            if (this.m_LoggedIn) {
                if (args.Busy) {
                    this.acdAgent.ACDMakeBusy(args.Reason);
                    this.m_PendingBusy = true;
                    // Starts from the label of reason 0, then uses the label of the first reason
                    // whose Code, parsed as an int, equals the requested reason. For example, with
                    // codes "0", "3" and "7", reason 3 gets the second label. Every code checked
                    // must parse as an int.
                    this.m_BusyReason = this.m_Settings.BusyReasons[0].Label;
                    int i;
                    for (i = 0; (i < this.m_Settings.BusyReasons.Length); i++) {
                        if ((int.Parse(this.m_Settings.BusyReasons[i].Code) == args.Reason)) {
                            this.m_BusyReason = this.m_Settings.BusyReasons[i].Label;
                            break;
                        }
                    }
                    this.m_MyWindow.SetBusyString(this.m_BusyReason);
                    this.m_MyWindow.SetAvailString(this.m_BusyReason);
                }
                else {
                    if (this.m_Busy) {
                        this.acdAgent.ACDCancelBusy();
                    }
                    else {
                        this.OnMyWindowCancelTimerEvent(sender);
                    }
                    this.m_BusyReason = string.Empty;
                }
            }
        }
        
        /// <summary>
        /// Asks the ACD agent to cancel the work timer; it is called from the window and from the
        /// make-available path.
        /// </summary>
        private void OnMyWindowCancelTimerEvent(object sender) {
            SyriFen.Application.Log.LogInfo("ACDShutter", "Cancelling timer");
            this.acdAgent.CancelTimer();
        }
        
        /// <summary>
        /// Help is requested only during an ACD call with a non-empty supervisor DN, after which
        /// the supervisor combo is locked. In every other case the combo stays enabled.
        /// </summary>
        private void OnMyWindowGetHelpEvent(object sender, SyriFen.YA3.ACD.GetHelpEventArgs args) {
            if ((this.m_InACD && (args.SupervisorDN.Length > 0))) {
                this.acdAgent.ACDGetHelp(args.SupervisorDN);
                this.m_MyWindow.SetSupervisorComboState(false);
            }
            else {
                this.m_MyWindow.SupervisorEnabled = true;
            }
        }
        
        private void OnMyWindowAccountCodeEvent(object sender, SyriFen.YA3.ACD.AccountCodeEventArgs args) {
            this.device.SetAccountCode(args.AccountCode);
        }
        
        /// <summary>
        /// Creates the agents form once, wired to ValidateOperationOnAgent and to the change
        /// handlers and sharing m_Agents. Later calls show the same form again and keep it on
        /// screen.
        /// </summary>
        private void OnMyWindowAddAgentEvent(object sender, SyriFen.YA3.ACD.AgentEventArgs e) {
            if ((this.agentsForm == null)) {
                this.agentsForm = new SyriFen.YA3.ACD.ACDShutterEditAgents(new SyriFen.YA3.ACD.OperationValidator(this.ValidateOperationOnAgent));
                this.agentsForm.Added += new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.agentsForm_Added);
                this.agentsForm.Changed += new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.agentsForm_Changed);
                this.agentsForm.Deleted += new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.agentsForm_Deleted);
                this.agentsForm.Agents = this.m_Agents;
                this.agentsForm.Caption = ACDShutterController.GetString("addanagent");
                this.agentsForm.Instruction = ACDShutterController.GetString("enteranAgent");
                this.agentsForm.NumberLabelText = ACDShutterController.GetString("agentID");
                this.agentsForm.HelpString = "ACDLogin.html";
            }
            this.agentsForm.Show();
            this.agentsForm.Activate();
            SyriFen.Library.Gfx.ForceLocationOnScreen(this.agentsForm, this.agentsForm.Width, this.agentsForm.Height);
        }
        
        /// <summary>
        /// Same as the agents form, but for m_Supervisors and ValidateOperationOnSupervisor.
        /// </summary>
        private void OnMyWindowAddSupervisorEvent(object sender) {
            if ((this.supervisorsForm == null)) {
                this.supervisorsForm = new SyriFen.YA3.ACD.ACDShutterEditAgents(new SyriFen.YA3.ACD.OperationValidator(this.ValidateOperationOnSupervisor));
                this.supervisorsForm.Added += new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.supervisorsForm_Added);
                this.supervisorsForm.Changed += new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.supervisorsForm_Changed);
                this.supervisorsForm.Deleted += new SyriFen.YA3.ACD.ACDShutterEditAgents.ChangedHandler(this.supervisorsForm_Deleted);
                this.supervisorsForm.Agents = this.m_Supervisors;
                this.supervisorsForm.Caption = ACDShutterController.GetString("addasupervisor");
                this.supervisorsForm.Instruction = ACDShutterController.GetString("enterasupervisor");
                this.supervisorsForm.NumberLabelText = ACDShutterController.GetString("supervisordn");
                this.supervisorsForm.HelpString = "ACDGetHelp.html";
            }
            this.supervisorsForm.Show();
            this.supervisorsForm.Activate();
            SyriFen.Library.Gfx.ForceLocationOnScreen(this.supervisorsForm, this.supervisorsForm.Width, this.supervisorsForm.Height);
        }
        
        /// <summary>
        /// Dispatcher that receives device, call and offline events and forwards them to the
        /// controller's private handlers. Line and device events pass through
        /// InvokeStatusChangeHandler, which runs them one at a time.
        /// </summary>
        internal class ACDShutterControllerForm : System.Windows.Forms.Form {
            
            /// <summary>
            /// Holds arrays of delegate, sender and arguments for events that arrive while a
            /// handler is already running.
            /// </summary>
            private readonly System.Collections.Queue eventQueue = new System.Collections.Queue();
            
            private readonly ACDShutterController controller;
            
            /// <summary>
            /// True while a handler or the queue drain is running; any event that arrives then is
            /// queued instead of run.
            /// </summary>
            private bool inEvent;
            
            public ACDShutterControllerForm(ACDShutterController controller) {
                this.controller = controller;
            }
            
            /// <summary>
            /// Forwarded directly, without the queue.
            /// </summary>
            internal void OnOfflineServiceChange() {
                this.controller.OnOfflineServiceChange();
            }
            
            internal void OnLineDialtone(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineDialtone), sender, args);
            }
            
            /// <summary>
            /// Work-timer expiry is dropped, not queued, while the agent is busy or a busy request
            /// is pending, so the window is not switched back to available.
            /// </summary>
            internal void OnDeviceACDAgentWorkTimerExpired(object sender, System.EventArgs e) {
                if (((this.controller.m_Busy == false) 
                            && (this.controller.m_PendingBusy == false))) {
                    this.InvokeStatusChangeHandler(new System.EventHandler(this.controller.OnDeviceACDAgentWorkTimerExpired), sender, e);
                }
            }
            
            internal void OnLineOffering(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineOffering), sender, args);
            }
            
            internal void OnLineHold(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineHold), sender, args);
            }
            
            internal void OnLineConnected(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineConnected), sender, args);
            }
            
            internal void OnLineDisconnected(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineDisconnected), sender, args);
            }
            
            internal void OnLineOnConferenced(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineOnConferenced), sender, args);
            }
            
            /// <summary>
            /// Login status arrives as FeatureEnabledStatusChangedEventArgs; it is rewrapped as
            /// StatusChangeEventArgs carrying only the enabled status, so it can pass through the
            /// same queue as the line events. The controller reads the status back from its
            /// FeatureStatus.
            /// </summary>
            internal void OnDeviceACDAgentLoginStatusChanged(object sender, SyriFen.Telephony.FeatureEnabledStatusChangedEventArgs e) {
                // Login status arrives as FeatureEnabledStatusChangedEventArgs; it is rewrapped as
                // StatusChangeEventArgs carrying only the enabled status, so it can pass through
                // the same queue as the line events. The controller reads the status back from
                // its FeatureStatus.
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnDeviceACDAgentLoginStatusChanged), sender, new SyriFen.Telephony.StatusChangeEventArgs(0, SyriFen.Telephony.LineStatus.Idle, null, false, e.FeatureEnabledStatus));
            }
            
            /// <summary>
            /// Rewrapped the same way as login status, so the controller reads the make-busy state
            /// from FeatureStatus.
            /// </summary>
            internal void OnDeviceACDAgentMakeBusyStatusChanged(object sender, SyriFen.Telephony.FeatureEnabledStatusChangedEventArgs e) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnDeviceACDAgentMakeBusyStatusChanged), sender, new SyriFen.Telephony.StatusChangeEventArgs(0, SyriFen.Telephony.LineStatus.Idle, null, false, e.FeatureEnabledStatus));
            }
            
            internal void OnLineHeldby(object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                this.InvokeStatusChangeHandler(new SyriFen.Telephony.StatusChangeEventHandler(this.controller.OnLineHeldby), sender, args);
            }
            
            internal void OnDeviceDND(object sender, System.EventArgs e) {
                this.InvokeStatusChangeHandler(new System.EventHandler(this.controller.OnDeviceDND), sender, e);
            }
            
            /// <summary>
            /// Runs the handler, unless one is already running; then the event is queued and this
            /// call returns at once. For example, if a handler's work raises a second event, that
            /// event runs only after the first handler returns. Exceptions from the handler are
            /// logged and not rethrown.
            /// </summary>
            private void InvokeStatusChangeHandler(System.EventHandler handler, object sender, System.EventArgs e) {
                if (this.inEvent) {
                    this.eventQueue.Enqueue(new object[] {
                                handler,
                                sender,
                                e});
                    return;
                }
                try {
                    this.inEvent = true;
                    handler(sender, e);
                }
                catch (System.Exception ex) {
                    SyriFen.Application.Log.LogException("ACDShutterController", ex);
                }
                finally {
                    // Drains the queue in arrival order. Events queued during the drain run too,
                    // because the count is checked on each pass, and a failing queued handler is
                    // logged without stopping the rest.
                    try {
                        while ((this.eventQueue.Count > 0)) {
                            object[] parameters;
                            parameters = (this.eventQueue.Dequeue() as object[]);
                            try {
                                ((System.Delegate)(parameters[0])).DynamicInvoke(parameters[1], parameters[2]);
                            }
                            catch (System.Exception ex) {
                                SyriFen.Application.Log.LogException("ACDShutterController", ex);
                            }
                        }
                    }
                    finally {
                        // Cleared in a finally block, so a failure during the drain cannot leave
                        // later events stuck in the queue.
                        this.inEvent = false;
                    }
                }
            }
            
            /// <summary>
            /// Same logic for StatusChangeEventHandler; both overloads share the queue and the
            /// inEvent flag, so line and device events stay in one order.
            /// </summary>
            private void InvokeStatusChangeHandler(SyriFen.Telephony.StatusChangeEventHandler handler, object sender, SyriFen.Telephony.StatusChangeEventArgs args) {
                if (this.inEvent) {
                    this.eventQueue.Enqueue(new object[] {
                                handler,
                                sender,
                                args});
                    return;
                }
                try {
                    this.inEvent = true;
                    handler(sender, args);
                }
                catch (System.Exception ex) {
                    SyriFen.Application.Log.LogException("ACDShutterController", ex);
                }
                finally {
                    try {
                        while ((this.eventQueue.Count > 0)) {
                            object[] parameters;
                            parameters = (this.eventQueue.Dequeue() as object[]);
                            try {
                                ((System.Delegate)(parameters[0])).DynamicInvoke(parameters[1], parameters[2]);
                            }
                            catch (System.Exception ex) {
                                SyriFen.Application.Log.LogException("ACDShutterController", ex);
                            }
                        }
                    }
                    finally {
                        this.inEvent = false;
                    }
                }
            }
            
            /// <summary>
            /// Window events are forwarded directly to the controller, without the queue.
            /// </summary>
            internal void OnMyWindowLoginEvent(object sender, SyriFen.YA3.ACD.LoginEventArgs args) {
                this.controller.OnMyWindowLoginEvent(sender, args);
            }
            
            internal void OnMyWindowMakeBusyEvent(object sender, SyriFen.YA3.ACD.MakeBusyEventArgs args) {
                this.controller.OnMyWindowMakeBusyEvent(sender, args);
            }
            
            internal void OnMyWindowCancelTimerEvent(object sender) {
                this.controller.OnMyWindowCancelTimerEvent(sender);
            }
            
            internal void OnMyWindowGetHelpEvent(object sender, SyriFen.YA3.ACD.GetHelpEventArgs args) {
                this.controller.OnMyWindowGetHelpEvent(sender, args);
            }
            
            internal void OnMyWindowAccountCodeEvent(object sender, SyriFen.YA3.ACD.AccountCodeEventArgs args) {
                this.controller.OnMyWindowAccountCodeEvent(sender, args);
            }
            
            internal void OnMyWindowAddAgentEvent(object sender, SyriFen.YA3.ACD.AgentEventArgs e) {
                this.controller.OnMyWindowAddAgentEvent(sender, e);
            }
            
            internal void OnMyWindowAddSupervisorEvent(object sender) {
                this.controller.OnMyWindowAddSupervisorEvent(sender);
            }
        }
        
        /// <summary>
        /// Delegate type for ShowError, so it can be run through the main UI thread's Execute.
        /// </summary>
        private delegate void ErrorDelegate(ACDShutterController.ShowErrorEventArgs arg);
        
        /// <summary>
        /// Carries the title and the combined, already localized message from DisplayErrorMessage
        /// to ShowError.
        /// </summary>
        private class ShowErrorEventArgs {
            
            public readonly string m_Title;
            
            public readonly string m_Message1;
            
            public ShowErrorEventArgs(string title, string message1) {
                this.m_Title = title;
                this.m_Message1 = message1;
            }
        }
    }
}
