/*
 * Builds the application's menu bar and routes each item's click to a named action in the action
 * list service. The constructor creates the fixed designer items. InitializeMainMenu with services
 * must then run: it reads feature flags, builds or removes the conference menu and the chat
 * history entry, and finally calls the parameterless overload, which attaches the handlers. Those
 * handlers rely on the items the first step created. The favourites menu is rebuilt from contacts
 * through RefreshFavouritesMenu, and AddMenuItemForShutter adds one HideShowMenuItem per dockable
 * to the view menu. JoinQCSubMenuItem dials a saved meeting; HideShowMenuItem toggles a dockable
 * and keeps its caption in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SyriFen.Contacts;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.MSN;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;
using SyriFen.YA3.QuickConference;
using System.Resources;

namespace SyriFen.YA3
{
	/// <summary>
	/// The designer builds the top-level items; which of them survive and what they do is decided
	/// later by InitializeMainMenu.
	/// </summary>
	public class MainMenuStrip : MenuStrip
	{
		/// <summary>
		/// Copied from the feature table during initialisation; both InitializeCollabMenu and
		/// InitializeMainMenu branch on these flags, so they must not change between the two calls.
		/// </summary>
		private bool collabEnabled;
		private bool videoEnabled;
		/// <summary>
		/// True only when feature 22 is present in the table and enabled; showQCmenu starts from
		/// this value and may widen to true without a licence.
		/// </summary>
		private bool qcLicensed;
		private bool showQCmenu;

		private ActionListService actionListService;

		private bool canChat;

		/// <summary>
		/// These three items are created only when collab or video is enabled and stay null
		/// otherwise, so every use of them sits behind the same condition.
		/// </summary>
		private ToolStripMenuItem startConferenceNowMenuItem;

		private ToolStripMenuItem customizeConferenceMenuItem;

		private ToolStripMenuItem viewMeetingMenuItem;

		/// <summary>
		/// Created only when showQCmenu is true.
		/// </summary>
		private ToolStripMenuItem configureQCMenuItem;

		private MainWindow mainWindow;

		private IContainer components;
		internal ToolStripMenuItem fileMenuItem;
		internal ToolStripMenuItem viewMenuItem;
		internal ToolStripMenuItem exitMenuItem;
		internal ToolStripMenuItem showAllMenuItem;
		internal ToolStripMenuItem favouritesMenuItem;
		internal ToolStripMenuItem toolsMenuItem;
		internal ToolStripMenuItem helpMenuItem;
		internal ToolStripMenuItem hideAllMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		internal ToolStripMenuItem callLogsMenuItem;
		internal ToolStripMenuItem showHelpMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		internal ToolStripMenuItem aboutMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		internal ToolStripMenuItem importContactsMenuItem;
		private ToolStripSeparator toolStripSeparator5;
		internal ToolStripMenuItem configurationMenuItem;
		internal ToolStripMenuItem chatHistoryMenuItem;
		internal ToolStripMenuItem collabMenuItem;
        /// <summary>
        /// Created only when qcLicensed is true; PopulateQCJoinMenu also locks on this instance.
        /// </summary>
        internal ToolStripMenuItem qcJoinMenuItem;
        private ToolStripMenuItem logInMenuItem;
        private ToolStripSeparator toolStripFileMenuSeparator;

		public MainMenuStrip()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Order matters here: the flags must be set before InitializeCollabMenu reads them, and
		/// the items it creates must exist before the parameterless InitializeMainMenu attaches
		/// handlers to them.
		/// </summary>
		public void InitializeMainMenu(AppSettingsService appSettings, ActionListService actionListService, MainWindow mainWindow)
		{
			this.actionListService = actionListService;
			this.mainWindow = mainWindow;
			this.collabEnabled = SyriFen.Framework.App.FeatureTable[9].Enabled;
			this.videoEnabled = SyriFen.Framework.App.FeatureTable[8].Enabled;
			this.showHelpMenuItem.Text = LocalizationHelper.ReplaceProductName(this.showHelpMenuItem.Text);
			this.aboutMenuItem.Text = LocalizationHelper.ReplaceProductName(this.aboutMenuItem.Text);
			this.Text = LocalizationHelper.ReplaceProductName(this.Text);
            // Contains is checked before indexing feature 22, whereas entries 9, 8 and 3 are
            // indexed directly.
            qcLicensed = (SyriFen.Framework.App.FeatureTable.Features.Contains(22) && SyriFen.Framework.App.FeatureTable[22].Enabled);
		    showQCmenu = qcLicensed;
            // Example: unlicensed, not connected to the server, and the QC settings service holds
            // 2 entries, so showQCmenu becomes true. Only the configure item is then built,
            // because the join item also needs qcLicensed.
            if (!showQCmenu && !appSettings.ConnectedToYAServer)
		    {
		        var qcSettingsService = (QCSettingsService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (QCSettingsService).FullName);
		        showQCmenu = qcSettingsService.Count > 0;
		    }

			this.InitializeCollabMenu();
			this.canChat = SyriFen.Framework.App.FeatureTable[3].Available;
			
			// The entry is kept when chat is available or a chatHistory.txt file exists in the
			// roaming user data directory, so old logs stay reachable after chat is turned off;
			// otherwise the item is hidden.
			var display_ChatLog = this.canChat || File.Exists(Win32Utility.RoamableUserDataDirectory + "\\chatHistory.txt");
			if (!display_ChatLog)
			{
				this.chatHistoryMenuItem.Visible = false;
				this.Items.Remove(this.chatHistoryMenuItem);
			}
			// Handlers are attached only after the menu's final shape is known.
			this.InitializeMainMenu();
		}

		/// <summary>
		/// Fills the collab drop-down according to the three flags, or removes the top-level collab
		/// item when none is set.
		/// </summary>
		private void InitializeCollabMenu()
		{
			if (this.collabEnabled || this.videoEnabled || showQCmenu)
			{
				this.collabMenuItem.Text = LocalizationHelper.LoadString("mainMenu_CollabItem_Collab", ResourceHelper.GetResourceManager());
				// Holds the next free MergeIndex. With collab and a QC licence, the three
				// conference items take 0, 1 and 2, leaving 3; the separator takes 3, join takes
				// 4, and configure gets 5 + 1 = 6.
				var collabItemMergeIndex = 0;

				if (this.collabEnabled || this.videoEnabled)
				{
					this.startConferenceNowMenuItem = new ToolStripMenuItem();
					this.customizeConferenceMenuItem = new ToolStripMenuItem();
					this.viewMeetingMenuItem = new ToolStripMenuItem();

					this.startConferenceNowMenuItem.MergeIndex = 0;
					// When both collab and video are enabled, the collab wording wins.
					if (this.collabEnabled)
						this.startConferenceNowMenuItem.Text = LocalizationHelper.LoadString("startnowCollab_under", ResourceHelper.GetResourceManager());
					else
						this.startConferenceNowMenuItem.Text = LocalizationHelper.LoadString("startnowVideo_under", ResourceHelper.GetResourceManager());

					this.customizeConferenceMenuItem.MergeIndex = 1;
					if (this.collabEnabled)
						this.customizeConferenceMenuItem.Text = LocalizationHelper.LoadString("customizeCollab_under", ResourceHelper.GetResourceManager());
					else
						this.customizeConferenceMenuItem.Text = LocalizationHelper.LoadString("customizeVideo_under", ResourceHelper.GetResourceManager());

					this.viewMeetingMenuItem.MergeIndex = 2;
					this.viewMeetingMenuItem.Text = LocalizationHelper.LoadString("viewmeetings_under", ResourceHelper.GetResourceManager());

					this.collabMenuItem.DropDownItems.AddRange(new ToolStripMenuItem[]{
                                                                                          this.startConferenceNowMenuItem,
                                                                                          this.customizeConferenceMenuItem, this.viewMeetingMenuItem });
					collabItemMergeIndex = 3;
				}

                if (showQCmenu)
                {
                    // A separator is added only when conference items come before the QC items.
                    // With QC alone, the index is 0, so no separator is added and configure gets
                    // MergeIndex 1.
                    if (collabItemMergeIndex > 0)
                    {
                        var sep = new ToolStripSeparator();
                        sep.MergeIndex = collabItemMergeIndex++;
                        this.collabMenuItem.DropDownItems.Add(sep);
                    }
                    if (qcLicensed)
                    {
                        // build the QC join menu item
                        qcJoinMenuItem = new ToolStripMenuItem();
                        qcJoinMenuItem.MergeIndex = collabItemMergeIndex++;
                        qcJoinMenuItem.Text = LocalizationHelper.LoadString("rs_qc_joinmenutext",
                                                                            ResourceHelper.GetResourceManager());
                        this.collabMenuItem.DropDownItems.Add(qcJoinMenuItem);
                    }

                    // build the QC configure menu item
                    configureQCMenuItem = new ToolStripMenuItem();
                    configureQCMenuItem.MergeIndex = collabItemMergeIndex + 1;
                    configureQCMenuItem.Text = LocalizationHelper.LoadString("rs_qc_configmenutext", ResourceHelper.GetResourceManager());
                    this.collabMenuItem.DropDownItems.Add(configureQCMenuItem);
                }
			}
			else
			{
				this.Items.Remove(this.collabMenuItem);
			}
		}

		/// <summary>
		/// Event Handlers for MainMenu Click events - for all menu choices that have a
		/// corresponding ActionList entry, we execute the action (which fires an event,
		/// provided that the action exists and the user has correct permissions)
		/// </summary>
		public void InitializeMainMenu()
		{
			this.exitMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("Exit", this); };
		    this.logInMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("LogIn", this); };
		    // The log-in item starts disabled even though its handler is attached.
		    this.logInMenuItem.Enabled = false;
			this.hideAllMenuItem.Click += this.OnMenuViewHideAllClick;
			this.showAllMenuItem.Click += this.OnMenuViewShowAllClick;

			// Starts with the disabled placeholder until RefreshFavouritesMenu supplies contacts.
			this.favouritesMenuItem.DropDownItems.Add(EmptyFavoriteMenuItem);

			this.callLogsMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("ShowCallLogWindow", this); };
			this.importContactsMenuItem.Click +=
				delegate(object sender, EventArgs e) { ContactImporterService.GetInstance().Show(false); };
			this.configurationMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("ShowConfigurationWindow", this); };

			// Re-evaluates the same condition used to keep the item, including a fresh file check,
			// so a handler is attached only to an item that was kept.
			if (this.canChat || File.Exists(Win32Utility.RoamableUserDataDirectory + "\\chatHistory.txt"))
			{
				this.chatHistoryMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("ShowChatLogWindow", this); };
			}

			// These conditions mirror InitializeCollabMenu exactly; if one is changed without the
			// other, a handler could be attached to a null item.
			if (this.collabEnabled || this.videoEnabled || showQCmenu)
            {
                if (this.collabEnabled || this.videoEnabled)
                {
                    this.startConferenceNowMenuItem.Click +=
                        delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("StartCollabNow", this); };
                    this.customizeConferenceMenuItem.Click +=
                        delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("CustomizeCollab", this); };
                    this.viewMeetingMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("ViewCollabMeetings", this); };
                }

                if (showQCmenu)
                {
                    if (qcLicensed)
                    {
                        // Fills the submenu once now, before any settings change arrives.
                        PopulateQCJoinMenu();
                        // The join submenu follows the saved conferences as they are added, changed or deleted.
                        QCSettingsService.Instance.QCSettingsChanged += args => PopulateQCJoinMenu();
                    }
                    configureQCMenuItem.Click += (sender, e) => this.actionListService.ExecuteAction("ShowQCConfigWindow", this);
                }
			}

			
			// ShowHelp receives a single empty-string argument.
			this.showHelpMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("ShowHelp", this, new object[] {""}); };
			this.aboutMenuItem.Click += delegate(object sender, EventArgs e) { this.actionListService.ExecuteAction("ShowAboutWindow", this); };

			this.Width = (this.MinimumSize.Width - 10);
		}


        /// <summary>
        /// Rebuilds the join submenu from the saved meetings; it runs at start-up and again on
        /// every QCSettingsChanged event. The online state is read once, so all items in one
        /// rebuild share it. Example: with 3 meetings while offline, there are 3 disabled items
        /// with MergeIndex 0, 1 and 2.
        /// </summary>
        private void PopulateQCJoinMenu()
        {
            var isOnline = !YAApplication.IsOffline;
            // The lock serialises overlapping rebuilds, so two calls cannot interleave the Clear
            // and AddRange steps.
            lock (qcJoinMenuItem)
            {
                qcJoinMenuItem.DropDownItems.Clear();
                var svc = QCSettingsService.Instance;
                var meetings = svc.GetQCMeetings();
                // A null or empty result yields one disabled placeholder and returns before
                // DialService is looked up.
                if (meetings == null || meetings.Length == 0)
                {
                    var emptyMenuItem = new ToolStripMenuItem();
                    emptyMenuItem.MergeIndex = 0;
                    emptyMenuItem.Text = LocalizationHelper.LoadString("rs_qc_emptymenutext",
                                                                       ResourceHelper.GetResourceManager());
                    emptyMenuItem.Enabled = false;
                    qcJoinMenuItem.DropDownItems.Add(emptyMenuItem);
                    return;
                }
                var dialSrv = (DialService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (DialService).FullName);

                // Items are collected into an array and added in a single AddRange call.
                var menuItems = new ToolStripMenuItem[meetings.Length];
                for (int i = 0; i < meetings.Length; i++)
                {
                    var mi = new JoinQCSubMenuItem(meetings[i], dialSrv, svc);
                    mi.MergeIndex = i;
                    mi.Enabled = isOnline;
                    menuItems[i] = mi; 
                }
                qcJoinMenuItem.DropDownItems.AddRange(menuItems);
            }
        }


		/// <summary>
		/// Event handler that can be attached to the 'hide-all dockables' menu item
		/// </summary>
		/// <param name="sender">menuitem</param>
		/// <param name="e"></param>
		private void OnMenuViewHideAllClick(object sender, EventArgs e)
		{
			this.SetVisibleOnDockables(false);
		}

		/// <summary>
		/// <p>Set the Visible property of every IDockable on MainWindow and the 
		/// subsequent text of the 'HideShowMenuItem</p>
		/// </summary>
		/// <param name="visible"></param>
		private void SetVisibleOnDockables(bool visible)
		{
			// Sets every dockable first, then refreshes the captions of the HideShowMenuItems in
			// the view menu, because those items do not track visibility changes made elsewhere.
			foreach (IDockable dockable in this.mainWindow.Dockables)
			{
				dockable.Visible = visible;
			}
			foreach (ToolStripItem mi in this.viewMenuItem.DropDownItems)
			{
				if (mi is HideShowMenuItem)
				{
					((HideShowMenuItem) mi).SetItemText();
				}
			}
		}

		/// <summary>
		/// Event handler that can be attached to the 'show-all dockables' menu item
		/// </summary>
		/// <param name="sender">menu item</param>
		/// <param name="e"></param>
		private void OnMenuViewShowAllClick(object sender, EventArgs e)
		{
			this.SetVisibleOnDockables(true);
		}

		/// <summary>
		/// Called by MainWindow after loading server-enabled dockable shutter-windows.  We add
		/// an instance of <see cref="HideShowMenuItem"/> on the viewMenuItem for every dockable
		/// that hasn't asked not to appear on the viewMenuItem <seealso cref="ShutterWindow.ShowInViewMenu"/>
		/// </summary>
		/// <param name="dockable"></param>
		public void AddMenuItemForShutter(IDockable dockable)
		{
			// A ShutterWindow can opt out through ShowInViewMenu; any other owner is added without
			// that check.
			var shutterWindow = dockable.OriginalOwnerForm as ShutterWindow;
			if ((shutterWindow == null) || shutterWindow.ShowInViewMenu)
			{
				ToolStripMenuItem viewMenuItem = new HideShowMenuItem(dockable);
				this.viewMenuItem.DropDownItems.Add(viewMenuItem);
			}
		}

		/// <summary>
		/// Clears the menu, then walks contacts in the list's sorted key order and collects
		/// favourite phones, emails and messengers as items. These are sorted with the items' own
		/// comparison before they are added. An empty list yields the placeholder instead.
		/// </summary>
		private void PopulateFavoritesMenu(SortedList<string, IContact> contacts)
		{
			this.favouritesMenuItem.DropDownItems.Clear();
			if (contacts.Count == 0)
			{
				this.favouritesMenuItem.DropDownItems.Add(EmptyFavoriteMenuItem);
				return;
			}

			var favItems = new List<FavoriteToolStripMenuItem>();

			foreach (string key in contacts.Keys)
			{
				// phone numbers
				foreach (IPhone phoneNumber in contacts[key].Phones)
				{
					if (phoneNumber.Favorite)
					{
						string number = phoneNumber.Number;
						// The first account code is appended only when it is non-empty. Example:
						// number "1234" with code "99" becomes "123499".
						if (phoneNumber.AccountCodes != null && phoneNumber.AccountCodes.Length > 0 &&
						    phoneNumber.AccountCodes[0].Number.Length > 0)
						{
							number += phoneNumber.AccountCodes[0].Number;
						}
						var favPhoneItem = new FavoriteToolStripMenuItem(phoneNumber.Label, number, FavoriteType.PhoneNumber,
						                                                 contacts[key]);
						// Phone favourites are disabled while the application is offline; email
						// favourites are always enabled.
						favPhoneItem.Enabled = !YAApplication.IsOffline;
						favItems.Add(favPhoneItem);
					}
				}

				// email
				foreach (IEmail email in contacts[key].Emails)
				{
					if (email.Favorite)
					{
						var favEmailItem = new FavoriteToolStripMenuItem(email.Label, email.Email, FavoriteType.EmailAddress,
						                                                 contacts[key]);
						favEmailItem.Enabled = true;

						favItems.Add(favEmailItem);
					}
				}


				// Instant Messagers
				foreach (IPresenceContact messenger in contacts[key].Messengers)
				{
					if (messenger.Favorite)
					{
						// Any provider other than MSN is treated as LCS, and the item is enabled
						// only while that provider is online.
						var msn = (MSNMessengerService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (MSNMessengerService).FullName);
						FavoriteType favType;
						bool isOnline;

						if (messenger.PresenceProvider == PresenceProvider.MSN)
						{
							favType = FavoriteType.InstantMessengerMSN;
							isOnline = msn.PresenceProviderIsOnline(PresenceProvider.MSN);
						}
						else
						{
							favType = FavoriteType.InstantMessengerLCS;
							isOnline = msn.PresenceProviderIsOnline(PresenceProvider.LCS);
						}

						FavoriteToolStripMenuItem favMessengerItem = new FavoriteToolStripMenuItem(messenger.Label, messenger.LoginName,
						                                                                           favType, contacts[key]);
						favMessengerItem.Enabled = isOnline;
						favItems.Add(favMessengerItem);
					}
				}
			}

			// Sorting happens after all contacts are gathered, so the final order comes from the
			// items' comparison rather than from the contact keys.
			favItems.Sort();
			this.favouritesMenuItem.DropDownItems.AddRange(favItems.ToArray());
		}

		/// <summary>
		/// Returns a new item on each access, so every Clear can be followed by a fresh
		/// placeholder.
		/// </summary>
		private static ToolStripMenuItem EmptyFavoriteMenuItem
		{
			get
			{
				// The localized text is wrapped in angle brackets, and the item is disabled so it
				// cannot be clicked.
				return new ToolStripMenuItem(string.Concat("<", LocalizationHelper.LoadString("menunone", ResourceHelper.GetResourceManager()), ">"))
				       	{Size = new Size(75, 18), Enabled = false};
			}
		}

		/// <summary>
		/// Keys combine the display name, a space and the contact ID, so contacts with the same
		/// display name stay distinct and sort by name. A repeated name-and-ID pair would make
		/// SortedList.Add throw ArgumentException.
		/// </summary>
		public void RefreshFavouritesMenu(IContact[] contacts)
		{
			SortedList<string, IContact> fullNameIdList = new SortedList<string, IContact>(contacts.Length);
			foreach (IContact contact in contacts)
			{
				fullNameIdList.Add(ContactDisplaySettingsService.Instance.DisplayName(contact) + " " + contact.ID, contact);
			}
            this.PopulateFavoritesMenu(fullNameIdList);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the fixed items and takes their captions and layout from resources;
		/// InitializeMainMenu may later hide or remove some of them.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainMenuStrip));
			this.fileMenuItem = new ToolStripMenuItem();
			this.logInMenuItem = new ToolStripMenuItem();
			this.toolStripFileMenuSeparator = new ToolStripSeparator();
			this.exitMenuItem = new ToolStripMenuItem();
			this.viewMenuItem = new ToolStripMenuItem();
			this.hideAllMenuItem = new ToolStripMenuItem();
			this.showAllMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.favouritesMenuItem = new ToolStripMenuItem();
			this.toolsMenuItem = new ToolStripMenuItem();
			this.callLogsMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.importContactsMenuItem = new ToolStripMenuItem();
			this.chatHistoryMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator5 = new ToolStripSeparator();
			this.configurationMenuItem = new ToolStripMenuItem();
			this.helpMenuItem = new ToolStripMenuItem();
			this.showHelpMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.aboutMenuItem = new ToolStripMenuItem();
			this.collabMenuItem = new ToolStripMenuItem();
			this.SuspendLayout();
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.logInMenuItem,
				this.toolStripFileMenuSeparator,
				this.exitMenuItem});
			this.fileMenuItem.Name = "fileMenuItem";
			this.fileMenuItem.Padding = new Padding(0);
			resources.ApplyResources(this.fileMenuItem, "fileMenuItem");
			// 
			// logInMenuItem
			// 
			this.logInMenuItem.Name = "logInMenuItem";
			resources.ApplyResources(this.logInMenuItem, "logInMenuItem");
			// 
			// toolStripFileMenuSeparator
			// 
			this.toolStripFileMenuSeparator.Name = "toolStripFileMenuSeparator";
			resources.ApplyResources(this.toolStripFileMenuSeparator, "toolStripFileMenuSeparator");
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Name = "exitMenuItem";
			resources.ApplyResources(this.exitMenuItem, "exitMenuItem");
			// 
			// viewMenuItem
			// 
			this.viewMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.hideAllMenuItem,
				this.showAllMenuItem,
				this.toolStripSeparator1});
			this.viewMenuItem.Name = "viewMenuItem";
			this.viewMenuItem.Padding = new Padding(0);
			resources.ApplyResources(this.viewMenuItem, "viewMenuItem");
			// 
			// hideAllMenuItem
			// 
			this.hideAllMenuItem.Name = "hideAllMenuItem";
			resources.ApplyResources(this.hideAllMenuItem, "hideAllMenuItem");
			// 
			// showAllMenuItem
			// 
			this.showAllMenuItem.Name = "showAllMenuItem";
			resources.ApplyResources(this.showAllMenuItem, "showAllMenuItem");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// favouritesMenuItem
			// 
			resources.ApplyResources(this.favouritesMenuItem, "favouritesMenuItem");
			this.favouritesMenuItem.Name = "favouritesMenuItem";
			this.favouritesMenuItem.Padding = new Padding(0);
			// 
			// toolsMenuItem
			// 
			this.toolsMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.callLogsMenuItem,
				this.toolStripSeparator3,
				this.importContactsMenuItem,
				this.chatHistoryMenuItem,
				this.toolStripSeparator5,
				this.configurationMenuItem});
			resources.ApplyResources(this.toolsMenuItem, "toolsMenuItem");
			this.toolsMenuItem.Name = "toolsMenuItem";
			this.toolsMenuItem.Padding = new Padding(0);
			// 
			// callLogsMenuItem
			// 
			this.callLogsMenuItem.Name = "callLogsMenuItem";
			resources.ApplyResources(this.callLogsMenuItem, "callLogsMenuItem");
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// importContactsMenuItem
			// 
			this.importContactsMenuItem.Name = "importContactsMenuItem";
			resources.ApplyResources(this.importContactsMenuItem, "importContactsMenuItem");
			// 
			// chatHistoryMenuItem
			// 
			this.chatHistoryMenuItem.Name = "chatHistoryMenuItem";
			resources.ApplyResources(this.chatHistoryMenuItem, "chatHistoryMenuItem");
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// configurationMenuItem
			// 
			this.configurationMenuItem.Name = "configurationMenuItem";
			resources.ApplyResources(this.configurationMenuItem, "configurationMenuItem");
			// 
			// helpMenuItem
			// 
			this.helpMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.showHelpMenuItem,
				this.toolStripSeparator2,
				this.aboutMenuItem});
			resources.ApplyResources(this.helpMenuItem, "helpMenuItem");
			this.helpMenuItem.Name = "helpMenuItem";
			this.helpMenuItem.Padding = new Padding(0);
			// 
			// showHelpMenuItem
			// 
			this.showHelpMenuItem.Name = "showHelpMenuItem";
			resources.ApplyResources(this.showHelpMenuItem, "showHelpMenuItem");
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Name = "aboutMenuItem";
			resources.ApplyResources(this.aboutMenuItem, "aboutMenuItem");
			// 
			// collabMenuItem
			// 
			resources.ApplyResources(this.collabMenuItem, "collabMenuItem");
			this.collabMenuItem.Name = "collabMenuItem";
			this.collabMenuItem.Padding = new Padding(0);
			// 
			// MainMenuStrip
			// 
			this.GripMargin = new Padding(0);
			this.Items.AddRange(new ToolStripItem[] {
				this.fileMenuItem,
				this.viewMenuItem,
				this.favouritesMenuItem,
				this.toolsMenuItem,
				this.collabMenuItem,
				this.helpMenuItem});
			this.LayoutStyle = ToolStripLayoutStyle.Flow;
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
	}

    /// <summary>
    /// The caption is the meeting name followed by its access number in parentheses, for example
    /// "Weekly (1234)".
    /// </summary>
    internal class JoinQCSubMenuItem : ToolStripMenuItem
    {
        private readonly QCMeeting meeting;
        private readonly DialService dialSrv;
        private readonly QCSettingsService qcService;

        public JoinQCSubMenuItem(QCMeeting meeting, DialService dialSrv, QCSettingsService qcService) : base(meeting.Name + " (" + meeting.AccessNumber + ")")
        {
            this.meeting = meeting;
            this.dialSrv = dialSrv;
            this.qcService = qcService;
        }
        protected override void OnClick(EventArgs e)
        {
            // Dials first, then records the meeting as the last dialled one, and only then raises
            // Click for any other subscribers.
            dialSrv.Dial(meeting);
            this.qcService.LastDialedQCMeeting = meeting;
            base.OnClick(e);
        }
    }



    /// <summary>
    /// The caption is loaded with a resource key formed from a hide or show prefix plus the
    /// shutter's display name, so it always describes the action the next click will take.
    /// </summary>
    internal class HideShowMenuItem : ToolStripMenuItem
	{
		private readonly IDockable dockable;
		private readonly ResourceManager resourceManager;

		/// <summary>
		/// Create a hide/show menu item for the specified dockable.
		/// </summary>
		/// <param name="aDockable"></param>
		public HideShowMenuItem(IDockable aDockable)
		{
			this.resourceManager = ResourceHelper.GetResourceManager();
			this.dockable = aDockable;
			// The cast assumes the dockable's owner form is a ShutterWindow.
			var shutter = (ShutterWindow) this.dockable.OriginalOwnerForm;
			this.Text = shutter.DisplayName;

			if (this.dockable.Visible)
				this.Text = LocalizationHelper.LoadString("menuhide%%" + this.Text, this.resourceManager);
			else
				this.Text = LocalizationHelper.LoadString("menushow%%" + this.Text, this.resourceManager);
		}

		protected override void OnClick(EventArgs e)
		{
			var shutter = (ShutterWindow) this.dockable.OriginalOwnerForm;
			// Text is reset to the plain display name first, so the key is built from the name and
			// not from the previous caption.
			this.Text = shutter.DisplayName;
			if (this.dockable.Visible)
			{
				this.dockable.Visible = false;
				this.Text = LocalizationHelper.LoadString("menushow%%" + this.Text, this.resourceManager);
			}
			else
			{
				this.dockable.Visible = true;
				this.Text = LocalizationHelper.LoadString("menuhide%%" + this.Text, this.resourceManager);
			}
			// The base Click is raised after the toggle, so subscribers see the new visibility.
			base.OnClick(e);
		}
		/// <summary>
		/// Set the text of this item after the dockable's visibility has been set by other means
		/// </summary>
		public void SetItemText()
		{
			// Rebuilds the caption from the current visibility; SetVisibleOnDockables calls this
			// after changing dockables directly.
			var shutter = (ShutterWindow) this.dockable.OriginalOwnerForm;
			this.Text = shutter.DisplayName;
			if (this.dockable.Visible)
				this.Text = LocalizationHelper.LoadString("menuhide%%" + this.Text, this.resourceManager);
			else
				this.Text = LocalizationHelper.LoadString("menushow%%" + this.Text, this.resourceManager);
		}
	}
}
