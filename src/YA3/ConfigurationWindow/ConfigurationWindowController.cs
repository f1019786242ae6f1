using System;
using System.Collections;
using System.Windows.Forms;

using SyriFen.YA3;
using SyriFen.Library;
using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.Controls.Services;
using SyriFen.BootStrapper;


namespace SyriFen.YA3.ConfigurationWindow
{
    /// <summary>
    /// Powered up lazily on first use by the action handlers below, so the boot attributes only
    /// name what must already be running before Powerup.
    /// </summary>
    [
    Bootable(BootableType.PropertySheetManager, true),
    Prerequisite("SyriFen.Controls.Services.AppearanceService"),
    Prerequisite("SyriFen.YA3.MainWindowController"),
    Prerequisite("SyriFen.Framework.ActionListService"),
    Prerequisite("SyriFen.Framework.HelpService.HelpService"),
    MainUIThreadMember
    ]
    public class ConfigurationWindowController : PropertySheetManager, IBootable
    {
        private AppearanceService appearanceService;
        private int previousPropertySheet;

        #region IBootable Members

        string IBootable.ID
        {
            get
            {
                return "Configuration Window";
            }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Runs only after a successful Powerup. It hides the window and saves the last page index
        /// under the same store key that Powerup reads back.
        /// </summary>
        public void Shutdown()
        {
            lock(this)
            {
                if (started)
                {
                    if (owner != null && owner.Visible)
                        owner.Hide();

                    // The store may be absent; then the page index is simply not kept for the next
                    // session.
                    StoreService store = (StoreService)App.ServiceRegistry.Lookup(
                                             "SyriFen.Framework.StoreService");
                    if (store != null)
                        store[this.GetType().FullName + ":LastLoadedPropertySheet"] =
                                                                this.previousPropertySheet;
                    started = false;
                }
            }
        }

        #endregion

		#region "Methods"
		/// <summary>
		/// configuration window's ApplyButton control will only be enabled if some property
		/// sheet has had its Dirty property equal to true.
		/// </summary>
		private void SetConfigWindowApplyButtonState() 
		{
            ConfigurationWindow configWindow = owner as ConfigurationWindow;

			if (configWindow != null) 
			{
				configWindow.ApplyButtonEnabledState = this.Dirty;
			}
		}
	
		/// <summary>
		/// QueryCloseAll() asks all the managed property sheets whether they can be
		/// closed and shows the first one that refuses.
		/// </summary>
		public bool QueryCloseAll() 
		{
            IPropertySheet ps;
			// QueryClose returns the first sheet that refuses to close, or null when all agree.
			// The refusing sheet is shown so the user can see why the dialog stayed open.
			if ((ps = base.QueryClose()) == null)
				return true;

            ShowConfigurationWindow(ps.Name);
            return false;
		}


		
		/// <summary>
		/// Validates and saves the changes for all the pages
		/// </summary>
		public override bool Save() 
		{
            IPropertySheet ps;
			// Validate returns the first invalid sheet, or null. Nothing is saved unless every
			// sheet validates, so a failure leaves all sheets unsaved.
			if ((ps = base.Validate()) == null)
			{
                base.Save();
				// Saving clears the Dirty state, so the Apply button must be refreshed after
				// base.Save, not before.
				SetConfigWindowApplyButtonState();
				return true;
			}

            ShowConfigurationWindow(ps.Name);
            return false;
		}

		/// <summary>
		/// Cancel the changes made in the property sheet
		/// </summary>
		public override void Cancel() 
		{
			base.Cancel();
			SetConfigWindowApplyButtonState();
		}


		/// <summary>
		/// Updates the apply button state whenever a property sheet changes
		/// </summary>
		/// <param name="args"></param>
		protected override void OnPropertySheetChangedEvent(object sender,
                                    SyriFen.Framework.PropertySheetChangedEventArgs args)
		{
			base.OnPropertySheetChangedEvent(sender, args);
			SetConfigWindowApplyButtonState();
		}


		#region "Appearance Handling"
		/// <summary>
		/// OnAppearanceChange() will be invoked by the IAppearenceService implementation
		/// whenever it changes the appearance and all the components have to refresh
		/// their UI to reflect the new changes
		/// </summary>
		private void OnAppearanceChange()
		{
			// Appearance changes can arrive on another thread, so the refresh is marshalled with
			// Invoke. Without a handle, Invoke would throw, so the call is skipped until the
			// window exists.
			if (owner != null && owner.IsHandleCreated) 
			{
				owner.Invoke(new System.Windows.Forms.MethodInvoker(owner.Refresh));	
			}
		}		
		#endregion
		#endregion
	   #region "Message Handling and Delegates"



		#region "Window Display"
		/// <summary>
		/// declares a delegate
		/// </summary>
		/// <param name="propertySheet"></param>
	    private delegate void ShowConfigurationWindowDelegate(string propertySheet);


		/// <summary>
		/// ShowConfigurationWindowActionHandler is executed by the action manager when the
		/// Action named ShowConfigurationWindow is executed. 
		/// This method opens the configuration dialog window.
		/// </summary>
		/// <param name="initiator"></param>
		/// <param name="args"></param>
		private void ShowConfigurationWindowActionHandler(
            object initiator, params object[] args)
		{
			// The action can fire before the controller has been booted. This forces Powerup so
			// propSheets is populated before the window is built.
			if (!started)
			{
				FastBootManager.Instance.PowerupLazyBootable(this.GetType());
			}

            // check how many arguments this method receives
			string propertySheet;
			// there are no arguments, so just show the dialog.
			if ((null == args) || (0 == args.Length))
			{
				propertySheet = string.Empty;
			}
			else
			{
                // Exactly one string argument is accepted. Passing an empty string behaves like
                // passing no argument and keeps the current page.
                if (args.Length == 1 && args[0] is string)
                {
                    propertySheet = args[0] as string;
                }
                else
                {
                    throw new System.ArgumentException(
                        "ShowConfigurationWindowAction: Invalid argument: " +
                        "Argument not a string or empty string");
                }
			}

			// must be performed on the main UI thread.
            App.MainUIThread.Execute(new ShowConfigurationWindowDelegate(
                this.ShowConfigurationWindow),
                new object[] {propertySheet});
		}


		private void CloseConfigurationWindowActionHandler(
            object initiator, params object[] args)
		{
			if (!started)
			{
				FastBootManager.Instance.PowerupLazyBootable(this.GetType());
			}

			if (owner != null)
				owner.Close();
		}

		/// <summary>
		/// Sorts the list of IPropertySheets by their SortName.
		/// </summary>
		private void SortPropertySheets()
		{
			// propSheets is copied out and re-added in sorted order, which suggests it has no Sort
			// of its own.
			ArrayList propSheetsArray = new ArrayList(propSheets.Count);
			propSheetsArray.AddRange(propSheets);

			propSheetsArray.Sort(new PropertySheetComparer());
			propSheets.Clear();
			
			for (int i=0;i<propSheetsArray.Count;i++)
			{
				propSheets.Add(propSheetsArray[i]);
			}
		}

		private readonly object syncObj = new object();
		private bool firstTimeShown;
		private bool tryShowing;
		/// <summary>
		/// Opens the configuration dialog window
		/// </summary>
		private void ShowConfigurationWindow(string propertySheet)
		{
			// display it only if not already displayed
			lock(syncObj)
			{
				// Guards against re-entry while a show is in progress, for example a nested
				// message loop during Show raising the action again. A second request is dropped,
				// not queued.
				if(tryShowing)
					return;
				tryShowing = true;
			}

			try
			{
				// Sorting happens once, on first display, after every sheet has been added in
				// Powerup.
				if (firstTimeShown) 
				{
					SortPropertySheets();
					firstTimeShown = false;
				}	
				
				// create and show the main configuration window.
				int _propertySheet = this.previousPropertySheet;
				ConfigurationWindow configWindow = owner as ConfigurationWindow;

				if (configWindow != null)
				{
					// An open window's current page beats the remembered index, so reopening
					// without a page name stays where the user left off.
					_propertySheet = configWindow.CurrentPropertySheetIndex;
				}

				// make sure we don't have an invalid property sheet here.
				if (_propertySheet >= propSheets.Count)
				{
					_propertySheet = 0;
				}
				

				/// checking for a supplied property sheet name. We need to find 
				/// the index of the property sheet within the property sheets list 
				/// and initialize the property sheet at that position.
				if (propertySheet != null && propertySheet.Length > 0)
				{	
					int propertySheetIndex = 0;

					foreach (IPropertySheet tempPropertySheet in propSheets)
					{
						if (tempPropertySheet.Name == propertySheet)
						{
							_propertySheet = propertySheetIndex;
							break;
						}

						propertySheetIndex++;
					}
				}

				if (owner == null)
				{
					// Sheets are initialized and loaded before the window is constructed, because
					// the window receives the same propSheets list.
					InitializePropertySheets();
					Load();

                    owner = new ConfigurationWindow(this, this.propSheets);
					owner.VisibleChanged += new EventHandler(
                                    OnConfigurationWindowVisibleChanged);

					// Show the configuration window.
					owner.Show();

					// the property sheet dialog properties set below are only available
					// for the default property sheet dialog.
                    configWindow = owner as ConfigurationWindow;
				}
				else if (!owner.Visible)
				{
					owner.Show();
				}

				if (configWindow != null)
				{
					configWindow.CurrentPropertySheetIndex = _propertySheet;
				}

				// If the window is iconic, show it restored
				if (owner.WindowState == FormWindowState.Minimized)
				{
					owner.WindowState = FormWindowState.Normal;
				}

				// Make sure the window is on top and active
				owner.Activate();
			}
			finally
			{
                // Cleared in finally so that an exception while showing does not block every later
                // request.
                lock(syncObj)
                    tryShowing = false;
			}
		}

		private void OnConfigurationWindowVisibleChanged(object sender, EventArgs e) 
		{
			if(owner != null && !owner.Visible) 
			{
                ConfigurationWindow configWindow = owner as ConfigurationWindow;
                if (configWindow == null)
                    return;
				// Remembers the page when the window is hidden or closed; Shutdown persists this
				// value.
				this.previousPropertySheet = configWindow.CurrentPropertySheetIndex;
			}
		}
		#endregion
		#region "Bootable and ActionList handlers"
		
		/// <summary>
		/// HandleFastBootManagerProgress indicates that a new Bootable has been loaded by the
		/// FastBootManager. We need to register our actions once the services are available.
		/// </summary>
		/// <param name="args"></param>
		public override void HandleFastBootManagerProgress(
                                    FastBootManager.ProgressEventArgs args)
		{
			// We need to watch for the Action List Service and the App Settings
			// Service to register the ConfigurationWindowController actions.
			
			if ((FastBootManager.BootActionType.Complete == args.BootAction) && 
                (FastBootManager.BootPhaseType.ServicePowerup == args.BootPhase) &&
                (typeof(ActionListService).FullName==args.BootableID))
			{
				actionListService = (ActionListService)App.ServiceRegistry.Lookup(
					    typeof(ActionListService).FullName);
				actionListService.RegisterAction("ShowConfigurationWindow",
                    new ActionListService.ActionHandler(
                                    ShowConfigurationWindowActionHandler));
				actionListService.RegisterAction("CloseConfigurationWindow",
                    new ActionListService.ActionHandler(
                                    CloseConfigurationWindowActionHandler));
			}

			// Reuses the actionListService captured above. This relies on ActionListService
			// starting before AppSettingsService.
			if ((FastBootManager.BootActionType.Complete == args.BootAction) 
                && (FastBootManager.BootPhaseType.ServicePowerup == args.BootPhase)
                && (typeof(AppSettingsService).FullName==args.BootableID) 
                && App.FeatureTable[(int)YAFeature.CallForwarding].Available
				) 
			{
				actionListService.RegisterAction("ShowCallForwardProfilesPropertySheet",
                    new ActionListService.ActionHandler(
                                ShowPropertySheetActionHandler));
			}
		}

		
		/// <summary>
		/// The ActionHandler that handles the ShowCallForwardProfiles Action execution. This
		/// handler invokes the ShowConfigurationWindow Action thus bringing up the 
		/// configuration window with the callforward properties
		/// begin shown.
		/// </summary>
		/// <param name="initiator"></param>
		/// <param name="args"></param>
		private void ShowPropertySheetActionHandler(object initiator, params object[] args)
		{
			// The sheet is found by its localized display name, so this key must match the one
			// used for its GetSheetName call in Powerup.
			string propertySheet = LocalizationHelper.LoadString(
                            "callforwardprofiles", 
                            ResourceHelper.GetResourceManager());
			if(actionListService!=null) 
			{
                actionListService.ExecuteAction("ShowConfigurationWindow", 
                    this, new object[] {propertySheet});
            }
		}
        #endregion
        #endregion


        /// <summary>
        /// Initializes all the sheets to be displayed
        /// </summary>
        public override bool Powerup(FastBootManager mgr)
        {
            // A second Powerup throws instead of adding duplicate sheets.
            lock (this)
            {
                if (!started)
                {
                    Load();

                    // register for appearance changes
                    appearanceService = (AppearanceService)
						    App.ServiceRegistry.Lookup(
						    typeof(AppearanceService).FullName);
                    if (appearanceService != null)
                    {
                        appearanceService.Change +=
                            new AppearanceService.AppearanceChanged(
                                           this.OnAppearanceChange);
                    }

                    App.PropertySheetManagerRegistry.Add(
                                "ConfigurationWindowPropertySheetManager", this);

                    StoreService store = (StoreService)App.ServiceRegistry.Lookup(
                                             "SyriFen.Framework.StoreService");
                    if (store != null)
                    {
                        object obj = store[this.GetType().FullName +
                                            ":LastLoadedPropertySheet"];
                        if (obj != null)
                            this.previousPropertySheet = (Int32)obj;
                    }
                    
                    // The order of adding here does not matter, because the list is sorted by
                    // SortName on first display.
                    this.Add(new CallNotificationPropertySheet(
                        GetSheetName("callnotification")));
                    this.Add(new HandleCallsPropertySheet(
                        GetSheetName("handlecallsusing")));
                    if (App.FeatureTable[(int)YAFeature.Presence].Available)
                    {
						this.Add(new PresencePropertySheet(
                            GetSheetName("presenceandavailability")));
                    }
                    this.Add(new AppearancePropertySheet(
                        GetSheetName("appearance")));
                    // new system startup property sheet
                    this.Add(new StartupPropertySheet(
                        GetSheetName("startupproperty")));
                    this.Add(new TeleworkerPropertySheet(
                        GetSheetName("teleworker")));
                    // Some sheets depend on a feature being Available, others on it being Enabled;
                    // the two flags are checked separately.
                    if (App.FeatureTable[(int)YAFeature.WebWindow].Enabled)
                    {
                        this.Add(new WebWindowPropertySheet(
                                GetSheetName("webwindow")));
                    }
                    if (App.FeatureTable[(int)YAFeature.CallForwarding].Available) 
                    {
                        this.Add(new CallForwardProfilesPropertySheet(
                                GetSheetName("callforwardprofiles")));
                    }
					if (App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
					{
						this.Add(new SyriFen.KMUserInterface.PropertySheet.KMPropertySheet(
                                GetSheetName("knowledgemanagement")));
					}
                    this.Add(new SyriFen.DesktopAssistant.PIM.ContactIndexingPropertySheet(
                            GetSheetName("contactindexingname")));
                    // The flag is set last, so a sort is scheduled only once every sheet has been
                    // added.
                    this.firstTimeShown = true;
                    started = true;
                }
                else
                {
                    throw new ApplicationException(
                        "ConfigurationWindowController object already initialized");
                }
            }
            return started;
        }

        private static string GetSheetName(string resourceKey)
        {
            return LocalizationHelper.LoadString(resourceKey,
                        ResourceHelper.GetResourceManager());
        }


		/// <summary>
		/// This class orders the PropertySheets based on their SortName
		/// </summary>
		private class PropertySheetComparer : IComparer
		{
			/// <summary>
			/// Method to compare two objects. In this case PropertySheet objects.
			/// </summary>
			/// <param name="x">First PropertySheet object.</param>
			/// <param name="y">Second PropertySheet object.</param>
			/// <returns>-1 if the object 'x' is less than object 'y'
			///           0 if the object 'x' is equal to object 'y'
			///           1 if the object 'x' is greater than object 'y'
			/// </returns>
			public int Compare(Object x, Object y)
			{
	            IPropertySheet propertySheetObject1 = x as IPropertySheet;
	            IPropertySheet propertySheetObject2 = y as IPropertySheet;

				// Null or non-sheet entries sort before real sheets, so the comparison never
				// dereferences null.
				if (propertySheetObject1 == null && propertySheetObject2 == null)
				{
					return 0;
				}
				else if (propertySheetObject1 == null)
				{
					return -1;
				}
				else if (propertySheetObject2 == null)
				{
					return 1;
				}

				// A culture-sensitive comparison, so the order follows the current culture's rules
				// for the localized names.
				return string.Compare(propertySheetObject1.SortName, propertySheetObject2.SortName);
			}
		}
    }
}
