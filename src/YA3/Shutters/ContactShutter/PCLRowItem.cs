/*
 * Draws one row of a contact list, showing either a contact (its name, a bracketed status message
 * and up to four presence icons) or a group (a folder icon and a label that can be renamed). It
 * turns clicks, drags and context-menu commands on that row into calls on the list controller and
 * on shared services. Update is the entry point: the list passes in a row's data, and SetData
 * moves the presence-service subscriptions to follow that data and refreshes the messenger
 * contacts, icons and label. Update then sets colors, the context menu and which child controls
 * are visible. Services and images sit in static fields that the first constructor fills, so every
 * row shares them, while each row adds its own handlers and removes them in Dispose. Presence
 * events come back in through the handlers near the end, which check the disposed flag and the
 * current data before touching any control.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using SyriFen.Library;
using SyriFen.Contacts;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Text;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	public partial class PCLRowItem : ListViewTreeRowItem, IPresenceEventSubscriber
	{
		#region ******** INITIATED BY DESIGNER ********

		/// <summary>
		/// Holds designer components; Dispose disposes it when it is non-null.
		/// </summary>
		Container components = null;
		/// <summary>
		/// Used only for contact rows; Update hides it and shows groupEditLabel for group rows.
		/// </summary>
		EllipsisLabel contactLabel;
		EditLabelControl groupEditLabel;
		/// <summary>
		/// Set at the very start of Dispose. Service event handlers and the double-click handlers
		/// check it, so events that arrive during or after teardown return without touching
		/// controls.
		/// </summary>
		bool disposed = false;

		#endregion

		/// <summary>
		/// Read fresh on each access; null whenever the row is not parented in a ListViewContainer.
		/// </summary>
		private ListViewContainer myListViewContainer
		{
			get
			{
				return this.Parent as ListViewContainer;
			}
		}

		/// <summary>
		/// Cached lazily. While no controller has been found, each access retries through the
		/// current parent. Once a ContactListViewController is stored, it is kept even if the
		/// parent later changes.
		/// </summary>
		private ContactListViewController myController
		{
			get
			{
				if (this.__myController == null)
				{
					ListViewContainer control = this.Parent as ListViewContainer;

					if (control != null)
					{
						this.__myController = control.Controller as ContactListViewController;
					}
				}

				return this.__myController;
			}
		}

		#region ******** STUFF ********

		/// <summary>
		/// Shared by all rows and loaded once by the first constructor; used as the left icon of
		/// search-result contacts, recolored for the current theme.
		/// </summary>
		private static Image CorporateImage;
		private static Image PersonalImage;
		/// <summary>
		/// The row's current data, replaced only in SetData. Null means the row is blank and every
		/// child control is hidden.
		/// </summary>
		private PCLRowData data;
		private ContactListViewController __myController;
		/// <summary>
		/// The MSN and LCS contacts behind this row's data, refreshed by GetMessengerContacts and
		/// by messenger events. Null hides the matching icon.
		/// </summary>
		private IPresenceContact msnMessengerContact;
		private IPresenceContact lcsMessengerContact;
		/// <summary>
		/// Services shared by every row. Each one is looked up only while its field is still null,
		/// so normally only the first constructor reaches the registry.
		/// </summary>
		private static IMSNMessengerService MsnMessengerService;
		private static SyriFen.Presence.WiredRedService.WiredRedService MyWiredRedService;
		private static SyriFen.YA3.Services.PresenceService MyPresenceService;
		private static AdvisoryMessageService MyAdvisoryService;
		private static SyriFen.Framework.OfflineService OfflineService;
		private static SyriFen.Framework.ActionListService ActionListSvc;
		private static AppSettingsService AppSettingsService;

		/// <summary>
		/// Created in the constructor inside expandablePanelOfIcons1 instead of by the designer, so
		/// they are readonly and never replaced.
		/// </summary>
		private readonly PictureBox msnIconBox;
		private readonly PictureBox lcsIconBox;
		private readonly PictureBox telephonyPresenceIconBox;
		private readonly PictureBox computerPresenceIconBox;
		/// <summary>
		/// The last WiredRed status seen for this row's contact. It starts at offline, so the first
		/// online status received raises Online, and later ones raise it only after a change away
		/// from online.
		/// </summary>
		private SyriFen.Contacts.PresenceStatus currentstatus = SyriFen.Contacts.PresenceStatus.offline;
		/// <summary>
		/// Mirrors OfflineService. While false, the advisory text stays empty and hidden, and the
		/// context menu is built for offline use.
		/// </summary>
		bool online = true;

		#endregion

		#region ******** LIFETIME ********

		public PCLRowItem()
		{
			// Must run first: the icon panel and the labels that the rest of the constructor and
			// OnStockPaintObjectsChanged use are created here.
			InitializeComponent();

			// Load up the required images
			Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			// Only CorporateImage is tested, because both images are always loaded together in
			// this block.
			if (CorporateImage == null)
			{
				CorporateImage = Gfx.LoadImage(assembly, "SyriFen.YA3.Resources.icon_contact.gif");
				PersonalImage = Gfx.LoadImage(assembly, "SyriFen.YA3.Resources.icon_personalcontacts_on.gif");
			}

			// Services, etc.
			if (MsnMessengerService == null)
			{
				MsnMessengerService = App.ServiceRegistry.Lookup(typeof(SyriFen.MSN.MSNMessengerService).FullName) as IMSNMessengerService;
			}

			if (MyWiredRedService == null)
			{
				// The WiredRed service is not registered on its own; it is reached through the
				// registered WiredRedClientService.
				WiredRedClientService svc = App.ServiceRegistry.Lookup(typeof(SyriFen.Presence.WiredRedService.WiredRedClientService).FullName) as WiredRedClientService;
				MyWiredRedService = svc.WiredRedService;
			}

			if (MyPresenceService == null)
			{
				MyPresenceService = App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.PresenceService).FullName) as SyriFen.YA3.Services.PresenceService;
			}

			if (MyAdvisoryService == null)
			{
				MyAdvisoryService = App.ServiceRegistry.Lookup(typeof(AdvisoryMessageService).FullName) as AdvisoryMessageService;
			}

			// Add event handlers
			MsnMessengerService.ContactsReady += new EventHandler(OnMsnMessengerServiceContactsReady);
			// Each row adds its own handlers to the shared static service, so a row that is never
			// disposed keeps receiving these events; Dispose removes them.
			MsnMessengerService.ContactAdded += new StatusChangeHandler(OnMsnOrLcsMessengerContactAdded);
			MsnMessengerService.ContactRemoved += new StatusChangeHandler(OnMsnOrLcsMessengerContactRemoved);
			MsnMessengerService.ContactStatusChanged += new StatusChangeHandler(OnMsnOrLcsMessengerContactStatusChanged);

			// Offline Handling
			if (OfflineService == null)
			{
				OfflineService = App.ServiceRegistry.Lookup(typeof(OfflineService).FullName) as OfflineService;
				if (OfflineService == null)
				{
					// A row cannot be built without OfflineService, ActionListService or
					// AppSettingsService; the constructor throws rather than leave the static
					// field null.
					throw new Exception("Could not find OfflineService.");
				}
			}

			// Action List Service
			if (ActionListSvc == null)
			{
				ActionListSvc = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
				if (ActionListSvc == null)
				{
					throw new Exception("Could not find ActionListService.");
				}
			}

			// AppSettingsService
			if (AppSettingsService == null)
			{
				AppSettingsService = App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName) as AppSettingsService;
				if (AppSettingsService == null)
				{
					throw new Exception("Could not find AppSettingsService.");
				}
			}

			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			// Called once directly so the new row starts with the current theme colors. With data
			// still null, it only sets the background colors.
			this.OnStockPaintObjectsChanged();

			online = !OfflineService.GetOffline();
			TabStop = false;
			OfflineService.Change += new OfflineService.OfflineChanged(OnOfflineServiceChanged);

			// Create our own image boxes because I don't like the ones I created with the designer
			this.telephonyPresenceIconBox = this.expandablePanelOfIcons1.AddIconAtPosition(0);
			this.telephonyPresenceIconBox.MouseDown += new MouseEventHandler(OnTelephonyPresenceIconBoxMouseDown);
			this.telephonyPresenceIconBox.MouseMove += new MouseEventHandler(OnTelephonyPresenceIconBoxMouseMove);
			this.telephonyPresenceIconBox.MouseUp += new MouseEventHandler(OnTelephonyPresenceIconBoxMouseUp);
			this.telephonyPresenceIconBox.Click += new EventHandler(OnTelephonyPresenceIconBoxClick);
			this.telephonyPresenceIconBox.DoubleClick += new EventHandler(OnTelephonyPresenceIconBoxDoubleClick);

			this.computerPresenceIconBox = this.expandablePanelOfIcons1.AddIconAtPosition(1);
			this.computerPresenceIconBox.MouseDown += new MouseEventHandler(OnComputerPresenceIconBoxMouseDown);
			this.computerPresenceIconBox.MouseMove += new MouseEventHandler(OnComputerPresenceIconBoxMouseMove);
			this.computerPresenceIconBox.MouseUp += new MouseEventHandler(OnComputerPresenceIconBoxMouseUp);
			this.computerPresenceIconBox.Click += new EventHandler(OnComputerPresenceIconBoxClick);
			this.computerPresenceIconBox.DoubleClick += new EventHandler(OnComputerPresenceIconBoxDoubleClick);

			this.lcsIconBox = this.expandablePanelOfIcons1.AddIcon();
			this.lcsIconBox.MouseDown += new MouseEventHandler(OnLcsIconBoxMouseDown);
			this.lcsIconBox.MouseMove += new MouseEventHandler(OnLcsIconBoxMouseMove);
			this.lcsIconBox.MouseUp += new MouseEventHandler(OnLcsIconBoxMouseUp);
			this.lcsIconBox.Click += new EventHandler(OnLcsIconBoxClick);
			this.lcsIconBox.DoubleClick += new EventHandler(OnLcsIconBoxDoubleClick);

			this.msnIconBox = this.expandablePanelOfIcons1.AddIcon();
			this.msnIconBox.MouseDown += new MouseEventHandler(OnMsnIconBoxMouseDown);
			this.msnIconBox.MouseMove += new MouseEventHandler(OnMsnIconBoxMouseMove);
			this.msnIconBox.MouseUp += new MouseEventHandler(OnMsnIconBoxMouseUp);
			this.msnIconBox.Click += new EventHandler(OnMsnIconBoxClick);
			this.msnIconBox.DoubleClick += new EventHandler(OnMsnIconBoxDoubleClick);
		}

		/// <summary>
		/// Re-runs the whole Update with the current data, so the advisory text, label layout and
		/// context menu all reflect the new offline state.
		/// </summary>
		private void OnOfflineServiceChanged()
		{
			this.online = !OfflineService.GetOffline();
			this.Update(this.data);
		}

		protected override void Dispose(bool disposing)
		{
			// Set before anything else, so handlers that fire while services are being detached
			// already see the row as disposed.
			disposed = true;

			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				// A new delegate built from the same target and method compares equal to the one
				// that was added, so these removals detach the handlers added in the constructor.
				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

				if (MsnMessengerService != null)
				{
					MsnMessengerService.ContactsReady -= new EventHandler(OnMsnMessengerServiceContactsReady);
					MsnMessengerService.ContactAdded -= new StatusChangeHandler(OnMsnOrLcsMessengerContactAdded);
					MsnMessengerService.ContactRemoved -= new StatusChangeHandler(OnMsnOrLcsMessengerContactRemoved);
					MsnMessengerService.ContactStatusChanged -= new StatusChangeHandler(OnMsnOrLcsMessengerContactStatusChanged);
				}

				if (OfflineService != null)
					OfflineService.Change -= new OfflineService.OfflineChanged(this.OnOfflineServiceChanged);

				try
				{
					// The presence-service handlers exist only while data is non-null (see
					// SetData), so they are removed only in that case. The registry check and the
					// empty catch keep disposal from failing if the service is already gone during
					// shutdown.
					if (App.ServiceRegistry.IsRegistered(typeof(SyriFen.YA3.Services.PresenceService).FullName) && MyPresenceService != null && this.data != null)
					{
						MyPresenceService.ContactStatusChanged -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
						MyPresenceService.MyStatusChanged -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
						MyPresenceService.ContactAdded -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
						MyPresenceService.ContactRemoved -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
					}
				}
				catch
				{
				}
			}

			if (this.msnIconBox != null)
			{
				msnIconBox.Image = null;
			}

			if (this.telephonyPresenceIconBox != null)
			{
				this.telephonyPresenceIconBox.Image = null;
			}

			if (this.computerPresenceIconBox != null)
			{
				this.computerPresenceIconBox.Image = null;
			}

			base.Dispose(disposing);
		}

		#endregion

		#region ******** DESIGNER CODE ********

		/// <summary>
		/// iconPictureBox and mirroredPanel are not created here, only configured. Each
		/// SetChildIndex call moves its control to index 0, so after the five calls the z-order
		/// from front to back is iconPictureBox, advisoryLabel, expandablePanelOfIcons1,
		/// contactLabel, groupEditLabel.
		/// </summary>
		private void InitializeComponent()
		{
			this.contactLabel = new EllipsisLabel();
			this.groupEditLabel = new EditLabelControl();
			this.expandablePanelOfIcons1 = new ExpandablePanelOfIcons();
			this.advisoryLabel = new EllipsisLabel();
			((ISupportInitialize)(this.iconPictureBox)).BeginInit();
			this.mirroredPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// iconPictureBox
			//
			this.iconPictureBox.Click += new EventHandler(this.iconPictureBox_Click);
			this.iconPictureBox.MouseDown += new MouseEventHandler(this.iconPictureBox_MouseDown);
			this.iconPictureBox.MouseUp += new MouseEventHandler(this.iconPictureBox_MouseUp);
			//
			// mirroredPanel
			//
			this.mirroredPanel.Controls.Add(this.advisoryLabel);
			this.mirroredPanel.Controls.Add(this.expandablePanelOfIcons1);
			this.mirroredPanel.Controls.Add(this.contactLabel);
			this.mirroredPanel.Controls.Add(this.groupEditLabel);
			this.mirroredPanel.Controls.SetChildIndex(this.groupEditLabel, 0);
			this.mirroredPanel.Controls.SetChildIndex(this.contactLabel, 0);
			this.mirroredPanel.Controls.SetChildIndex(this.expandablePanelOfIcons1, 0);
			this.mirroredPanel.Controls.SetChildIndex(this.advisoryLabel, 0);
			this.mirroredPanel.Controls.SetChildIndex(this.iconPictureBox, 0);
			//
			// contactLabel
			//
			this.contactLabel.Location = new Point(20, 1);
			this.contactLabel.Name = "contactLabel";
			this.contactLabel.Size = new Size(94, 17);
			this.contactLabel.TabIndex = 0;
			this.contactLabel.Text = "";
			this.contactLabel.TextAlign = ContentAlignment.BottomLeft;
			this.contactLabel.WordWrap = false;
			this.contactLabel.DoubleClick += new EventHandler(this.contactLabel_DoubleClick);
			this.contactLabel.Click += new EventHandler(this.contactLabel_Click);
			this.contactLabel.MouseDown += new MouseEventHandler(this.contactLabel_MouseDown);
			this.contactLabel.MouseMove += new MouseEventHandler(this.OnContactLabelMouseMove);
			this.contactLabel.MouseUp += new MouseEventHandler(this.contactLabel_MouseUp);
			//
			// groupEditLabel
			//
			this.groupEditLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupEditLabel.AutoHideEmptyEdit = true;
			this.groupEditLabel.BackColor = SystemColors.Control;
			this.groupEditLabel.EditLabel = true;
			this.groupEditLabel.EmptyLabel = "";
			this.groupEditLabel.GrayPaint = true;
			this.groupEditLabel.Location = new Point(20, 1);
			this.groupEditLabel.MaxLength = 127;
			this.groupEditLabel.Multiline = false;
			this.groupEditLabel.Name = "groupEditLabel";
			this.groupEditLabel.SelectBeforeEdit = true;
			this.groupEditLabel.Size = new Size(221, 17);
			this.groupEditLabel.TabIndex = 3;
			this.groupEditLabel.TabStop = false;
			this.groupEditLabel.TextAlign = ContentAlignment.BottomLeft;
			this.groupEditLabel.DoubleClick += new EventHandler(this.groupEditLabel_DoubleClick);
			this.groupEditLabel.StartedEditing += new EventHandler(this.groupEditLabel_StartedEditing);
			this.groupEditLabel.Click += new EventHandler(this.groupEditLabel_Click);
			this.groupEditLabel.MouseDown += new MouseEventHandler(this.groupEditLabel_MouseDown);
			this.groupEditLabel.MouseMove += new MouseEventHandler(this.OnGroupEditLabelMouseMove);
			this.groupEditLabel.MouseUp += new MouseEventHandler(this.groupEditLabel_MouseUp);
			this.groupEditLabel.FinishedEditing += new EventHandler(this.groupEditLabel_FinishedEditing);
			//
			// expandablePanelOfIcons1
			//
			this.expandablePanelOfIcons1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.expandablePanelOfIcons1.Location = new Point(233, 2);
			this.expandablePanelOfIcons1.Name = "expandablePanelOfIcons1";
			this.expandablePanelOfIcons1.Size = new Size(16, 16);
			this.expandablePanelOfIcons1.TabIndex = 5;
			this.expandablePanelOfIcons1.Click += new EventHandler(this.expandablePanelOfIcons1_Click);
			this.expandablePanelOfIcons1.MouseDown += new MouseEventHandler(this.expandablePanelOfIcons1_MouseDown);
			this.expandablePanelOfIcons1.MouseMove += new MouseEventHandler(this.expandablePanelOfIcons1_MouseMove);
			this.expandablePanelOfIcons1.MouseUp += new MouseEventHandler(this.expandablePanelOfIcons1_MouseUp);
			//
			// advisoryLabel
			//
			this.advisoryLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.advisoryLabel.Location = new Point(126, 1);
			this.advisoryLabel.Name = "advisoryLabel";
			this.advisoryLabel.Size = new Size(97, 17);
			this.advisoryLabel.TabIndex = 6;
			this.advisoryLabel.Text = "";
			this.advisoryLabel.TextAlign = ContentAlignment.BottomLeft;
			this.advisoryLabel.WordWrap = false;
			this.advisoryLabel.DoubleClick += new EventHandler(this.advisoryLabel_DoubleClick);
			this.advisoryLabel.Click += new EventHandler(this.advisoryLabel_Click);
			this.advisoryLabel.MouseDown += new MouseEventHandler(this.advisoryLabel_MouseDown);
			this.advisoryLabel.MouseMove += new MouseEventHandler(this.advisoryLabel_MouseMove);
			this.advisoryLabel.MouseUp += new MouseEventHandler(this.advisoryLabel_MouseUp);
			//
			// PCLRowItem
			//
			this.Name = "PCLRowItem";
			((ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.mirroredPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region ******** INITIATED BY DESIGNER ********

		/// <summary>
		/// Holds the four presence icons. It is anchored to the right, and AdjustLabels subtracts
		/// its Width when sizing contactLabel.
		/// </summary>
		ExpandablePanelOfIcons expandablePanelOfIcons1;
		EllipsisLabel advisoryLabel;
		#endregion

		#region ******** STUFF ********
		/// <summary>
		/// Null when the row has no data or the data has no WiredRed contact.
		/// </summary>
		public string PresenceContactLoginName
		{
			get
			{
				if (this.data != null)
				{
					if (this.data.GetWiredRedContact() != null)
					{
						return this.data.GetWiredRedContact().LoginName;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Reads both messenger contacts from the current data, or null for a blank row. The image
		/// updates run even when the contact reference is unchanged, so a status change on the same
		/// contact still redraws its icon.
		/// </summary>
		private void GetMessengerContacts()
		{
			IPresenceContact msnContact = null;

			if (data != null)
			{
				msnContact = data.GetMessengerContact(PresenceProvider.MSN);
			}

			if ((object)msnContact != (object)this.msnMessengerContact)
			{
				this.msnMessengerContact = msnContact;
			}

			this.UpdateMsnMessengerImage();

			IPresenceContact lcsContact = null;

			if (data != null)
			{
				lcsContact = data.GetMessengerContact(PresenceProvider.LCS);
			}

			if ((object)lcsContact != (object)this.lcsMessengerContact)
			{
				this.lcsMessengerContact = lcsContact;
			}

			this.UpdateLcsMessengerImage();
		}

		/// <summary>
		/// When online and the parsed status message is not empty, shows it in parentheses (a
		/// parsed message busy becomes (busy)) and sets "Label: (busy)" as the tooltip of both
		/// labels. When offline or the message is empty, it clears the text and both tooltips.
		/// Tooltips are rewritten only when contactLabel's current tooltip differs.
		/// </summary>
		private void UpdateAdvisoryMessageOnGui(IWiredRedContact wrc)
		{
			if (this.online)
			{
				// Add the status text message, if available
				string advMsg = MyAdvisoryService.ParseMessage(wrc.StatusMessage);
				if (advMsg.Length > 0)
				{
					advMsg = '(' + advMsg + ')';

					if (advMsg != advisoryLabel.Text)
					{
						advisoryLabel.Text = advMsg;
						advisoryLabel.Invalidate();
					}

					string ttAdvMsg = this.data.Label + ": " + advMsg;
					if (ttAdvMsg != ToolTips.GetToolTip(this.contactLabel))
					{
						ToolTips.SetToolTip(this.contactLabel, ttAdvMsg);
						ToolTips.SetToolTip(this.advisoryLabel, ttAdvMsg);
					}

					return;
				}
			}

			if (advisoryLabel.Text.Length != 0)
			{
				advisoryLabel.Text = string.Empty;
				advisoryLabel.Invalidate();
			}

			ToolTips.ClearToolTip(this.contactLabel);
			ToolTips.ClearToolTip(this.advisoryLabel);
		}

		/// <summary>
		/// Recolors the telephony image for the FlatControl theme. Layout and tooltip change only
		/// when the image reference differs from the one shown. A null image gets an empty tooltip
		/// instead of a status string.
		/// </summary>
		private void UpdateTelephonyPresenceIcon(IWiredRedContact wrc)
		{
			Image statImg = AppColors.FlatControl.ReplaceColor(MyWiredRedService.GetTelephonyStatusImage(wrc));

			if (this.telephonyPresenceIconBox.Image != statImg)
			{
				this.telephonyPresenceIconBox.Image = statImg;
				this.expandablePanelOfIcons1.Reposition();
				this.expandablePanelOfIcons1.Invalidate();

				if (this.telephonyPresenceIconBox.Image == null)
				{
					ToolTips.SetToolTip(this.telephonyPresenceIconBox, string.Empty);
				}
				else
				{
					ToolTips.SetToolTip(this.telephonyPresenceIconBox, MyWiredRedService.GetTelephonyStatusString(wrc));
				}
			}
		}

		/// <summary>
		/// Only an online WiredRed contact gets a computer icon: its status overlay drawn over the
		/// status image recolored to the theme text color. Otherwise any existing icon is removed
		/// and the panel re-laid out.
		/// </summary>
		private void UpdateComputerPresenceIcon(IWiredRedContact wrc)
		{
			if (wrc != null && wrc.IsOnline)
			{
				Image statImg = Images.ComposeImages(MyWiredRedService.GetStatusImageOverlay(wrc) as Bitmap,
					Images.ReplaceColor(MyWiredRedService.GetStatusImage(wrc), AppColors.FlatArea.Text.Color) as Bitmap);

				if (this.computerPresenceIconBox.Image != statImg)
				{
					this.computerPresenceIconBox.Image = statImg;
					this.expandablePanelOfIcons1.Reposition();
					this.expandablePanelOfIcons1.Invalidate();
					ToolTips.SetToolTip(this.computerPresenceIconBox, MyWiredRedService.GetStatusString(wrc));
				}
			}
			else if (this.computerPresenceIconBox.Image != null)
			{
				this.computerPresenceIconBox.Image = null;
				this.expandablePanelOfIcons1.Reposition();
				this.expandablePanelOfIcons1.Invalidate();
				ToolTips.SetToolTip(this.computerPresenceIconBox, string.Empty);
			}
		}

		/// <summary>
		/// Runs UpdateWiredRedStatus when at least one of the controls it writes to exists.
		/// </summary>
		private void TestUpdateWiredRedStatus()
		{
			if (this.telephonyPresenceIconBox != null || this.computerPresenceIconBox != null || this.advisoryLabel != null)
			{
				this.UpdateWiredRedStatus();
			}
		}

		/// <summary>
		/// Keeps only selected contacts that have a default WiredRed messenger whose login differs
		/// from AppSettingsService.WiredRedUID. This leaves the user's own entry out of presence
		/// subscribe and unsubscribe calls.
		/// </summary>
		private IContact[] GetSelectedContactsExceptSelf()
		{
			PCLRowData[] rows = this.GetSelectedRows();
			ArrayList contacts = new ArrayList();

			for (int i = 0; i < rows.Length; i++)
			{
				IContact contact = rows[i].GetContact();

				if (contact != null && contact.GetDefaultMessenger(PresenceProvider.WiredRed) != null &&
					contact.GetDefaultMessenger(PresenceProvider.WiredRed).LoginName !=
					AppSettingsService.WiredRedUID)
				{
					contacts.Add(contact);
				}
			}

			return (contacts.ToArray(typeof(IContact)) as IContact[]);
		}

		/// <summary>
		/// Group rows and blank rows only lose their tooltips. A contact with a WiredRed contact
		/// gets its advisory text and both presence icons refreshed. A contact without one has its
		/// advisory text and both icons cleared unconditionally.
		/// </summary>
		private void UpdateWiredRedStatus()
		{
			if (data == null || data.IsContact == false)
			{
				ToolTips.ClearToolTip(this.contactLabel);
				ToolTips.ClearToolTip(this.advisoryLabel);
				return;
			}

			IWiredRedContact wrc = data.GetWiredRedContact();

			if (wrc != null)
			{
				this.UpdateAdvisoryMessageOnGui(wrc);
				this.UpdateTelephonyPresenceIcon(wrc);
				this.UpdateComputerPresenceIcon(wrc);
			}
			else
			{
				ToolTips.ClearToolTip(this.contactLabel);
				ToolTips.ClearToolTip(this.advisoryLabel);

				if (advisoryLabel.Text.Length != 0)
				{
					advisoryLabel.Text = string.Empty;
					advisoryLabel.Invalidate();
				}

				this.telephonyPresenceIconBox.Image = null;
				this.computerPresenceIconBox.Image = null;
				this.expandablePanelOfIcons1.Reposition();
				this.expandablePanelOfIcons1.Invalidate();
			}
		}

		/// <summary>
		/// With no MSN contact, any icon is removed. Otherwise the service's status image is shown,
		/// and the tooltip and layout change only when that image reference differs from the
		/// current one.
		/// </summary>
		private void UpdateMsnMessengerImage()
		{
			if (this.msnMessengerContact == null)
			{
				if (this.msnIconBox.Image != null)
				{
					this.msnIconBox.Image = null;
					ToolTips.SetToolTip(this.msnIconBox, string.Empty);
					this.expandablePanelOfIcons1.Reposition();
					this.expandablePanelOfIcons1.Invalidate();
				}
			}
			else
			{
				Image statImg = MsnMessengerService.GetStatusImage(this.msnMessengerContact);

				if (this.msnIconBox.Image != statImg)
				{
					this.msnIconBox.Image = statImg;
					ToolTips.SetToolTip(this.msnIconBox, MsnMessengerService.GetStatusString(this.msnMessengerContact));
					this.expandablePanelOfIcons1.Reposition();
					this.expandablePanelOfIcons1.Invalidate();
				}
			}
		}

		/// <summary>
		/// Same pattern as the MSN icon. Both the status image and the tooltip for the LCS contact
		/// come from MsnMessengerService.
		/// </summary>
		private void UpdateLcsMessengerImage()
		{
			if (this.lcsMessengerContact == null)
			{
				if (this.lcsIconBox.Image != null)
				{
					this.lcsIconBox.Image = null;
					ToolTips.SetToolTip(this.lcsIconBox, string.Empty);
					this.expandablePanelOfIcons1.Reposition();
					this.expandablePanelOfIcons1.Invalidate();
				}
			}
			else
			{
				Image statImg = MsnMessengerService.GetStatusImage(this.lcsMessengerContact);

				if (this.lcsIconBox.Image != statImg)
				{
					this.lcsIconBox.Image = statImg;
					ToolTips.SetToolTip(this.lcsIconBox, MsnMessengerService.GetStatusString(this.lcsMessengerContact));
					this.expandablePanelOfIcons1.Reposition();
					this.expandablePanelOfIcons1.Invalidate();
				}
			}
		}

		/// <summary>
		/// Contact rows write the label into contactLabel and group rows into groupEditLabel; the
		/// comparison skips assigning unchanged text.
		/// </summary>
		private void SetLabel()
		{
			if (this.data == null)
			{
				return;
			}

			if (this.data.IsContact)
			{
				if (contactLabel.Text != this.data.Label)
				{
					this.contactLabel.Text = this.data.Label;
				}
			}
			else if (this.groupEditLabel.Text != this.data.Label)
			{
				this.groupEditLabel.Text = this.data.Label;
			}
		}

		/// <summary>
		/// Only contact rows are laid out. Example with Width 250, icon panel 16 and Left 20:
		/// contactLabel gets 250-16-20-1 = 213. If the name needs 200 pixels, which is more than
		/// 213-30 = 183, the name gets 183 and the advisory label 27, starting at 20+183+3 = 206.
		/// If the name needs 120, it gets exactly 120 and the advisory label gets 213-120-3 = 90,
		/// starting at 143.
		/// </summary>
		private void AdjustLabels()
		{
			if (this.data != null && this.data.IsContact)
			{
				if (this.data.IsSearchResult)
				{
					this.contactLabel.Left = 20;
				}
				else
				{
					this.contactLabel.Left = this.labelLeft;
				}

				// contactLabel width normally amounts to  everything in this row.
				this.contactLabel.Width = (this.Width - this.expandablePanelOfIcons1.Width) - this.contactLabel.Left - 1;

				// The advisory label is shown only when it has non-blank text and the row is
				// online; otherwise it is hidden, whatever Update set before.
				if (advisoryLabel.Text.Trim().Length != 0 && this.online)
				{
					int PreferredWidthOfText = this.contactLabel.PreferredWidth;

					if (PreferredWidthOfText > (this.contactLabel.Width - 30))	// Don't use 27,we want at LEAST 3 pixels of text.
					{
						// Reduce contactLabel width by (3+27) pixels
						this.contactLabel.Width -= 30;

						// Set the advisoryLabel to (now available) remaining width
						this.advisoryLabel.Width = 27;
					}
					else
					{
						// Set the adivsoryLabel to what it takes to display entire status label + 3 pixels padding
						this.advisoryLabel.Width = this.contactLabel.Width - PreferredWidthOfText - 3;

						// Set contactLabel to exactly what it takes to display full contact text
						this.contactLabel.Width = PreferredWidthOfText;
					}

					this.advisoryLabel.Visible = true;
					this.advisoryLabel.Left = this.contactLabel.Left + this.contactLabel.Width + 3;
				}
				else
				{
					this.advisoryLabel.Visible = false;
				}
			}
		}

		/// <summary>
		/// Re-runs the label layout after every size change, because the widths depend on Width.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			AdjustLabels();
		}

		/// <summary>
		/// Every child control sends its mouse-down here, so pressing anywhere on a contact row
		/// whose default phone passes PhoneParser.IsValidPhone also loads that contact into the
		/// quick-connect display. The combo box's contact is cleared first, then the row takes
		/// focus before base selection handling.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Showing the contact in the quickconnect control.
			SyriFen.Contacts.IContact quickConnectcontact = null;
			if (data != null && data.IsContact)
			{
				SyriFen.Contacts.IContact IPIMcontact = data.GetContact();

				if (IPIMcontact.DefaultPhone != null &&
					PhoneParser.IsValidPhone(IPIMcontact.DefaultPhone.Number))
				{
					quickConnectcontact = IPIMcontact;
				}
			}
			if (quickConnectcontact != null)
			{
				YAComboBoxControl.Contact = null;
				ActionListSvc.ExecuteAction("SetQuickConnectDisplay", quickConnectcontact, new object[] { quickConnectcontact.DefaultPhone, null, false });
			}

			Focus();
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Does nothing until a controller is found. Group and blank rows get a new menu on every
		/// Update, and an old ContactRowContextMenu is detached and disposed first. Contact rows
		/// keep an existing ContactRowContextMenu and create one only when there is none or it is
		/// another type; its items are built on each popup by OnContextMenuPopup.
		/// </summary>
		private void SetContextMenu()
		{
			if (this.myController == null)
				return;

			// We will always change the context menu for the group
			if (this.data == null || this.data.IsContact == false)
			{
				if (this.ContextMenu != null && this.ContextMenu is ContactRowContextMenu)
				{
					this.ContextMenu.Popup -= new EventHandler(OnContextMenuPopup);
					this.ContextMenu.Dispose();
				}

				this.ContextMenu = PCLContextMenus.GetContextMenu(this.data, myController.ViewType);
			}

			if (this.data != null && this.data.IsContact)
			{
				if (this.ContextMenu == null || (this.ContextMenu is ContactRowContextMenu) == false)
				{
					this.ContextMenu = PCLContextMenus.GetContextMenu(this.data, myController.ViewType);
					this.ContextMenu.Popup += new EventHandler(OnContextMenuPopup);
				}
			}
		}

		/// <summary>
		/// Selected rows use the FlatArea basis color, all others the FlatControl basis color. The
		/// color is copied to the labels and the icon panel only when the row's BackColor actually
		/// changes, except for blank rows, which are always reset.
		/// </summary>
		protected void RefreshSelectedColors(bool force)
		{
			if (data == null)
			{
				this.BackColor = AppColors.FlatControl.Basis.Color;
				this.groupEditLabel.BackColor = this.BackColor;
				this.contactLabel.BackColor = this.BackColor;
				this.expandablePanelOfIcons1.BackColor = this.BackColor;
				return;
			}

			Color desiredColor = (data.IsSelected ? AppColors.FlatArea.Basis.Color : AppColors.FlatControl.Basis.Color);

			if (this.BackColor != desiredColor)
			{
				this.BackColor = desiredColor;
				this.groupEditLabel.BackColor = this.BackColor;
				this.contactLabel.BackColor = this.BackColor;
				this.expandablePanelOfIcons1.BackColor = this.BackColor;
			}
		}

		/// <summary>
		/// A row is subscribed to the four presence events exactly while data is non-null: the old
		/// handlers are removed before data is replaced and added again afterwards, so repeated
		/// Updates never stack duplicate handlers. The refresh calls at the end read this.data, so
		/// they must follow the assignment.
		/// </summary>
		private void SetData(IRowData theData)
		{
			PCLRowData newData = theData as PCLRowData;

			// Unsubscribe ourselves to any pending changes
			if (MyPresenceService != null && this.data != null)
			{
				MyPresenceService.ContactStatusChanged -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				MyPresenceService.MyStatusChanged -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				MyPresenceService.ContactAdded -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				MyPresenceService.ContactRemoved -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
			}

			if (newData != null)
			{
				if ((object)newData != (object)data)
				{
					// The left icon is recomputed only when a different data object arrives, not
					// on every Update.
					SetPictureBoxData(newData);
				}
			}

			if ((newData != null) && newData.EditGroupName)
			{
				this.groupEditLabel.Edit();
			}
			else
			{
				this.groupEditLabel.CancelEdit();
			}

			this.data = newData;

			// Subscribe ourselves to any pending changes
			if (MyPresenceService != null && this.data != null)
			{
				MyPresenceService.ContactStatusChanged += new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				MyPresenceService.MyStatusChanged += new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				MyPresenceService.ContactAdded += new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				MyPresenceService.ContactRemoved += new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
			}

			GetMessengerContacts();
			UpdateWiredRedStatus();
			SetLabel();
		}

		/// <summary>
		/// Search-result contacts get the corporate image or, for Personal and PIM types, the
		/// personal image, each with a localized tooltip. Otherwise, if the row's stored data wraps
		/// a ContactTreeGroupItem, the folder image follows its expanded flag; in every other case
		/// the icon is hidden.
		/// </summary>
		private void SetPictureBoxData(PCLRowData newData)
		{
			if (newData.IsContact && newData.IsSearchResult)
			{
				IContact contact = newData.GetContact();
				if (contact != null)
				{
					if (contact.ContactType == ContactType.Corporate)
					{
						this.iconPictureBox.Image = AppColors.FlatControl.ReplaceColor(CorporateImage);
						ToolTips.SetToolTip(this.iconPictureBox, LocalizationHelper.LoadString("tooltipclicktoopenincorporatecontacts", ResourceHelper.GetResourceManager()));
					}
					else if (contact.ContactType == ContactType.Personal ||
						contact.ContactType == ContactType.PIM)
					{
						this.iconPictureBox.Image = AppColors.FlatControl.ReplaceColor(PersonalImage);
						ToolTips.SetToolTip(this.iconPictureBox, LocalizationHelper.LoadString("tooltipclicktoopeninpersonalcontacts", ResourceHelper.GetResourceManager()));
					}
					else
					{
						ToolTips.SetToolTip(this.iconPictureBox, null);
					}
				}

				// iconPictureBox.Image already set above.
				this.iconPictureBox.Visible = true;
			}
			else if (this.data != null)
			{
				ContactTreeGroupItem groupItem = this.data.Data as ContactTreeGroupItem;

				if (groupItem != null)
				{
					this.iconPictureBox.Image = groupItem.expanded ? AppColors.FlatControl.ReplaceColor(OpenFolderImage) : AppColors.FlatControl.ReplaceColor(ClosedFolderImage);
				}
				else
				{
					this.iconPictureBox.Visible = false;
				}
			}
			else
			{
				this.iconPictureBox.Visible = false;
			}
		}

		/// <summary>
		/// Needs a controller. Returns the controller's selection in the same order and count; a
		/// selected row that is not a PCLRowData becomes a null entry.
		/// </summary>
		private PCLRowData[] GetSelectedRows()
		{
			List<IRowData> rowData = myController.GetSelectedRows();
			PCLRowData[] profileRows = new PCLRowData[rowData.Count];
			int i = 0;
			foreach (IRowData row in rowData)
			{
				profileRows[i++] = row as PCLRowData;
			}
			return profileRows;
		}

		/// <summary>
		/// Maps each IGroup to an ArrayList of the selected contacts. A contact nested under a
		/// group item maps to that parent's pimGroup. A top-level contact maps to every group
		/// ContactShutterUtilities.GetGroupsByContact returns. Example: A under G, plus top-level B
		/// in G1 and G2, gives {G:[A], G1:[B], G2:[B]}. Selected group rows add nothing.
		/// </summary>
		private Hashtable GetMapOfSelectedGroupsToSelectedContacts()
		{
			Hashtable groupsToContacts = new Hashtable();
			PCLRowData[] rows = GetSelectedRows();
			foreach (PCLRowData rowData in rows)
			{
				if (rowData.IsContact)
				{
					IContact contact = rowData.GetContact();
					ContactTreeContactItem contactTreeItem = rowData.Data as ContactTreeContactItem;
					if (contactTreeItem != null)
					{
						if (contactTreeItem.parent == null)
						{
							IGroup[] groups = ContactShutterUtilities.GetGroupsByContact(contact);

							foreach (IGroup group in groups)
							{
								AddContactGroupPair(contact, groupsToContacts, group);
							}
						}
						else
						{
							ContactTreeGroupItem contactGroup = contactTreeItem.parent as ContactTreeGroupItem;
							if (contactGroup != null)
							{
								IGroup group = contactGroup.pimGroup;
								AddContactGroupPair(contact, groupsToContacts, group);
							}
						}
					}
				}
			}
			return groupsToContacts;
		}

		/// <summary>
		/// Creates the list the first time a group is seen. The same contact can be added to a
		/// group's list more than once.
		/// </summary>
		private static void AddContactGroupPair(IContact contact, Hashtable groupsToContacts, IGroup group)
		{
			if (!groupsToContacts.ContainsKey(group))
			{
				groupsToContacts[group] = new ArrayList();
			}
			((ArrayList)groupsToContacts[group]).Add(contact);
		}

		/// <summary>
		/// Hands the address array to the LaunchEmail action, with this row as the source.
		/// </summary>
		private void Email(object[] emailAddresses)
		{
			//Emails
			ActionListSvc.ExecuteAction("LaunchEmail", this, emailAddresses);
		}

		#endregion

		#region ******** EVENTS ********
		/// <summary>
		/// Raised when this row's WiredRed contact changes to online (see
		/// OnMyPresenceServiceContactStatusChanged).
		/// </summary>
		public event EventHandler Online;

		#endregion

		#region ******** ListViewRow METHODS ********

		/// <summary>
		/// Layout is suspended for the whole refresh. SetData runs before base.Update, the colors
		/// and the menu because they all read the new data. Contact rows then make the advisory
		/// label visible, and AdjustLabels may hide it again. Group rows stretch groupEditLabel
		/// from labelLeft to one pixel before the right edge and are read-only under a
		/// CorporateListViewController.
		/// </summary>
		public override void Update(IRowData row)
		{
			this.SuspendLayout();

			SetData(row);
			base.Update(row);
			RefreshSelectedColors(false);
			SetContextMenu();

			if (data != null)
			{
				if (data.IsContact)
				{
					groupEditLabel.Visible = false;
					contactLabel.Visible = true;
					advisoryLabel.Visible = true;
					expandablePanelOfIcons1.Visible = true;
					this.iconPictureBox.Visible = myController is SearchResultsViewController;

					AdjustLabels();
				}
				else
				{
					ContactTreeGroupItem groupItem = data.Data as ContactTreeGroupItem;

					if (groupItem != null)
					{
						this.iconPictureBox.Image = groupItem.expanded ? AppColors.FlatControl.ReplaceColor(OpenFolderImage) : AppColors.FlatControl.ReplaceColor(ClosedFolderImage);
					}
					this.iconPictureBox.Visible = true;

					if (this.myController is CorporateListViewController)
					{
						this.groupEditLabel.EditLabel = false;
						this.groupEditLabel.GrayPaint = false;
					}
					else
					{
						this.groupEditLabel.EditLabel = true;
					}

					groupEditLabel.Visible = true;
					contactLabel.Visible = false;
					advisoryLabel.Visible = false;
					expandablePanelOfIcons1.Visible = false;

					this.iconPictureBox.Left = this.iconLeft;
					this.groupEditLabel.Left = this.labelLeft;
					this.groupEditLabel.Width = this.Width - 1 - groupEditLabel.Left;
				}
			}
			else
			{
				this.groupEditLabel.Visible = false;
				this.iconPictureBox.Visible = false;
				this.advisoryLabel.Visible = false;
				this.contactLabel.Visible = false;
				this.expandablePanelOfIcons1.Visible = false;
			}

			this.ResumeLayout(true);
			this.Invalidate();
		}

		/// <summary>
		/// After base handling, rebuilds the controller's row array and redraws the view so a
		/// group's changed expanded state appears. Double-clicking a group label comes here too.
		/// </summary>
		protected override void iconPictureBox_DoubleClick(object sender, EventArgs e)
		{
			base.iconPictureBox_DoubleClick(sender, e);

			if (this.myController != null)
			{
				this.myController.BuildRowDataArray();
				myController.UpdateView();
			}
		}

		/// <summary>
		/// Dropping files on a contact row starts a DoFileTransfer of those paths to its WiredRed
		/// contact, but only when the chat feature is on and the contact is online and
		/// chat-enabled. The base drop handling runs in every case.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			if (this.data != null && MyWiredRedService.ChatFeatureEnabled)
			{
				IWiredRedContact wrc = data.GetWiredRedContact();
				if ((wrc != null) && wrc.IsOnline && wrc.ChatEnabled &&
					e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
					ActionListSvc.ExecuteAction("DoFileTransfer", this,
						new object[] { null, new IWiredRedContact[] { wrc }, files });
				}
			}

			base.OnDragDrop(e);
		}

		#endregion

		#region ******** PCL EVENT HANDLERS ********
		private void iconPictureBox_MouseDown(object sender, MouseEventArgs e)
		{
			this.OnMouseDown(e);
		}

		/// <summary>
		/// In the search view, a left-button release on a row with a contact jumps to that
		/// contact's first instance in the Corporate or Personal view and skips the normal
		/// mouse-up. A contact of any other type also skips it without jumping.
		/// </summary>
		private void iconPictureBox_MouseUp(object sender, MouseEventArgs e)
		{
			if (this.myController != null && myController.ViewType == ViewType.Search &&
				e.Button == MouseButtons.Left && this.data != null)
			{
				IContact contact = this.data.GetContact();
				if (contact != null)
				{
					if (contact.ContactType == ContactType.Corporate)
					{
						this.myController.ContactShutter.GoToFirstInstance(contact, ViewType.Corporate);
					}
					else if (contact.ContactType == ContactType.Personal ||
						contact.ContactType == ContactType.PIM)
					{
						this.myController.ContactShutter.GoToFirstInstance(contact, ViewType.Personal);
					}

					return;
				}
			}

			OnMouseUp(e);
		}

		/// <summary>
		/// The click, move and mouse-up forwarders below pass child-control events to the row's own
		/// handlers, so the row reacts the same wherever it is clicked.
		/// </summary>
		private void iconPictureBox_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void groupEditLabel_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void groupEditLabel_DoubleClick(object sender, EventArgs e)
		{
			this.iconPictureBox_DoubleClick(sender, e);
		}

		private void contactLabel_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void expandablePanelOfIcons1_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void expandablePanelOfIcons1_MouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void expandablePanelOfIcons1_MouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void expandablePanelOfIcons1_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void advisoryLabel_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		/// <summary>
		/// Double-clicking the status text dials the contact, the same as double-clicking the name.
		/// </summary>
		private void advisoryLabel_DoubleClick(object sender, EventArgs e)
		{
			this.contactLabel_DoubleClick(sender, e);
		}

		private void advisoryLabel_MouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void advisoryLabel_MouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void contactLabel_MouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		/// <summary>
		/// On a row that is already selected the mouse-down is not forwarded, so quick-connect,
		/// focus and selection handling do not run again. Otherwise it is forwarded and the label
		/// is marked selected.
		/// </summary>
		private void groupEditLabel_MouseDown(object sender, MouseEventArgs e)
		{
			if (data != null && data.IsSelected)
			{
				return;
			}

			OnMouseDown(e);
			this.groupEditLabel.Selected = true;
		}

		private void groupEditLabel_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void advisoryLabel_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void contactLabel_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		/// <summary>
		/// Tab while a group name is being edited commits the edit and moves focus to the row. The
		/// key is still passed to base handling.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Tab && data != null && data.EditGroupName)
			{
				groupEditLabel_FinishedEditing(this, new EventArgs());
				Focus();
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Only group rows respond. Blank text restores the old label and returns without moving
		/// focus. Changed text is trimmed, saved to the group's pimGroup.Name and sent to the
		/// controller. The change test compares the untrimmed text, so " Team" against "Team" still
		/// saves the trimmed "Team".
		/// </summary>
		private void groupEditLabel_FinishedEditing(object sender, EventArgs e)
		{
			if (this.data != null && this.data.IsContact == false)
			{
				this.data.EditGroupName = false;

				if (this.groupEditLabel.GetSavedEditedText().Trim().Length == 0)
				{
					this.groupEditLabel.Text = this.data.Label;
					return;
				}
				else
				{
					if (this.groupEditLabel.GetSavedEditedText() != this.data.Label)
					{
						this.groupEditLabel.Text = groupEditLabel.GetSavedEditedText().Trim();

						if (myController != null)
						{
							ContactTreeGroupItem groupItem = data.Data as ContactTreeGroupItem;

							if (groupItem != null)
							{
								groupItem.pimGroup.Name = this.groupEditLabel.Text;
								myController.UpdateGroup(groupItem.pimGroup);
							}
						}
					}
				}

				Parent.Focus();
			}
		}

		/// <summary>
		/// Clears the edit flag on every other group row in the controller's RowData before setting
		/// this row's own flag, so only one group is ever marked as being renamed.
		/// </summary>
		private void groupEditLabel_StartedEditing(object sender, EventArgs e)
		{
			if (this.data != null && this.data.IsContact == false)
			{
				foreach (PCLRowData dt in this.myController.RowData)
				{
					if (dt.IsContact == false && dt.EditGroupName)
					{
						dt.EditGroupName = false;
					}
				}
				this.data.EditGroupName = true;
			}
		}

		private void OnContactLabelMouseMove(object sender, MouseEventArgs e)
		{
			this.OnMouseMove(e);
		}

		private void OnGroupEditLabelMouseMove(object sender, MouseEventArgs e)
		{
			this.OnMouseMove(e);
		}

		private void OnTelephonyPresenceIconBoxMouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void OnTelephonyPresenceIconBoxMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void OnTelephonyPresenceIconBoxClick(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void OnTelephonyPresenceIconBoxMouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void OnComputerPresenceIconBoxMouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void OnComputerPresenceIconBoxMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void OnComputerPresenceIconBoxClick(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void OnComputerPresenceIconBoxMouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void OnLcsIconBoxClick(object sender, EventArgs e)
		{
			OnClick(e);
		}

		/// <summary>
		/// The lock and disposed check stop a chat from starting on a row that is already being
		/// disposed. Nothing happens without an LCS contact.
		/// </summary>
		private void OnLcsIconBoxDoubleClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (disposed)
				{
					return;
				}

				if (this.lcsMessengerContact != null)
				{
					ActionListSvc.ExecuteAction("ChatMessengerContact", this, this.lcsMessengerContact);
				}
			}
		}

		private void OnLcsIconBoxMouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void OnLcsIconBoxMouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void OnLcsIconBoxMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void OnMsnIconBoxMouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void OnMsnIconBoxMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void OnMsnIconBoxClick(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void OnMsnIconBoxMouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void OnMsnIconBoxDoubleClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (disposed)
				{
					return;
				}

				if (this.msnMessengerContact != null)
				{
					ActionListSvc.ExecuteAction("ChatMessengerContact", this, this.msnMessengerContact);
				}
			}
		}

		/// <summary>
		/// Starts a WiredRed chat with the whole current selection, not just this row.
		/// </summary>
		private void OnComputerPresenceIconBoxDoubleClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (disposed)
				{
					return;
				}

				this.StartWiredRedChat();
			}
		}

		/// <summary>
		/// Double-clicking the telephony icon dials the contact, the same as double-clicking the
		/// name.
		/// </summary>
		private void OnTelephonyPresenceIconBoxDoubleClick(object sender, EventArgs e)
		{
			this.contactLabel_DoubleClick(sender, e);
		}

		/// <summary>
		/// Dials this row's contact. It returns silently when the row is disposed, has no data, the
		/// app is offline, or the contact has no default phone. When PrepareToDial returns true,
		/// the user first edits the number in a dialog; Dial runs in both cases.
		/// </summary>
		private void contactLabel_DoubleClick(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			if (this.data == null)
				return;
			if (this.data.Data == null)
				return;
			if (OfflineService.GetOffline())
			{
				return;
			}

			IContact contact = data.GetContact();
			if (contact == null)
			{
				return;
			}

			if (contact.DefaultPhone == null)
			{
				return;
			}

			DialService dialSvc = App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.DialService.DialService).FullName) as DialService;

			IDialHandler handler;
			if (dialSvc.PrepareToDial(contact, out handler))
			{
				handler.EditedNumber = dialSvc.ShowEditPhoneDialog(handler.EditedNumber);
			}
			dialSvc.Dial(handler);
		}
		#endregion

		#region ******** RIGHT-CLICK/CONTEXT MENU EVENT HANDLER ********
		/// <summary>
		/// Rebuilt on every popup from the current selection, online state, view type and number of
		/// user-created groups. IsContextMenuShowing is set only when at least one item was added;
		/// a row without a contact leaves the menu empty.
		/// </summary>
		private void OnContextMenuPopup(object sender, EventArgs e)
		{

			ContextMenu.MenuItems.Clear();

			PCLRowData[] rows = GetSelectedRows();

			// Do not rebuild the menu for a group
			if (this.data != null)
			{
				IContact contact = data.GetContact();

				if (contact != null)
				{
					PCLContextMenus.PopulateContactContextMenu(this.ContextMenu as ContactRowContextMenu, data, rows, this.online,
						this.myController.ViewType, this.myController.NumberOfUserCreatedGroups);

					if (this.ContextMenu.MenuItems.Count > 0)
						this.data.IsContextMenuShowing = true;
				}
			}
		}
		#endregion

		#region ******** CONTEXT MENU METHODS ********
		/// <summary>
		/// Passes the group the new group should relate to: the parent group of a contact, a group
		/// row's own group, or null for a blank row or a contact with no parent group.
		/// </summary>
		public void AddGroup()
		{
			if (data != null)
			{
				if (data.IsContact)
				{
					IGroup selectedGroup = null;
					ContactTreeContactItem contactTreeItem = data.Data as ContactTreeContactItem;

					// If a contact isn't in a group, we still need to pass something to the method to create a group for
					// the contact or add him to the selection.
					if (contactTreeItem != null && contactTreeItem.parent != null)
					{
						ContactTreeGroupItem contactGroup = contactTreeItem.parent as ContactTreeGroupItem;
						if (contactGroup != null)
						{
							selectedGroup = contactGroup.pimGroup;
						}
					}

					myController.AddGroup(selectedGroup);
				}
				else
				{
					ContactTreeGroupItem groupItem = data.Data as ContactTreeGroupItem;

					if (groupItem != null)
					{
						myController.AddGroup(groupItem.pimGroup);
					}
				}
			}
			else
			{
				myController.AddGroup(null);
			}
		}

		/// <summary>
		/// A group that still has leaves or a child branch goes through the controller's
		/// confirmation; an empty group is deleted directly.
		/// </summary>
		public void DeleteGroup()
		{
			if (this.data != null && this.data.IsContact == false)
			{
				ContactTreeGroupItem groupItem = this.data.Data as ContactTreeGroupItem;

				if (groupItem != null)
				{
					if (groupItem.leafCount > 0 || groupItem.firstChildBranch != null)
					{
						myController.ConfirmDeleteGroup(groupItem.pimGroup);
					}
					else
					{
						myController.DeleteGroup(groupItem.pimGroup);
					}
				}
			}
		}

		/// <summary>
		/// Selected rows whose GetContact returns null, such as rows without a contact, are
		/// skipped.
		/// </summary>
		public void CopyToGroup(IGroup group)
		{
			PCLRowData[] rows = GetSelectedRows();
			ArrayList contacts = new ArrayList(rows.Length);

			foreach (PCLRowData rowData in rows)
			{
				IContact contact = rowData.GetContact();

				if (contact != null)
				{
					contacts.Add(contact);
				}
			}

			myController.CopyContactsToGroup((IContact[])contacts.ToArray(typeof(IContact)), group);
		}

		/// <summary>
		/// Sends the group-to-contacts map so the controller knows which group each contact is
		/// moved from.
		/// </summary>
		public void MoveToGroup(IGroup group)
		{
			Hashtable groupsToContacts = GetMapOfSelectedGroupsToSelectedContacts();
			myController.MoveContactsToGroup(groupsToContacts, group);
		}

		public void RenameGroup()
		{
			this.groupEditLabel.Edit();
		}

		/// <summary>
		/// A group row adds to that group. A contact row adds to its parent group when the parent
		/// is a ContactTreeGroupItem and does nothing otherwise. The remaining case adds with no
		/// group.
		/// </summary>
		public void AddContact()
		{
			if (this.data != null && this.data.IsContact == false)
			{
				ContactTreeGroupItem groupItem = data.Data as ContactTreeGroupItem;

				if (groupItem != null)
				{
					myController.AddContact(null, groupItem.pimGroup);
				}
			}
			else if (this.Data != null && this.data.IsContact)
			{
				ContactTreeContactItem contactItem = data.Data as ContactTreeContactItem;
				if (contactItem != null)
				{
					ContactTreeGroupItem groupItem = contactItem.parent as ContactTreeGroupItem;

					if (groupItem != null)
					{
						myController.AddContact(null, groupItem.pimGroup);
					}
				}
			}
			else
			{
				myController.AddContact(null, null);
			}
		}

		public void EditContact()
		{
			if (this.data != null)
			{
				IContact contact = this.data.GetContact();
				if (contact != null)
				{
					myController.EditContact(contact);
				}
			}
		}

		/// <summary>
		/// Asks for confirmation only when the setting is on and more than one selected row is a
		/// contact. One contact plus one group counts as 1 and deletes directly.
		/// </summary>
		public void DeleteContacts()
		{
			// If we have more than 1 selected row and it's a contact, confirm.
			PCLRowData[] rows = GetSelectedRows();
			int numOfContacts = 0;

			foreach (PCLRowData row in rows)
			{
				if (row.IsContact)
				{
					numOfContacts++;
				}
			}

			Hashtable GroupsToContacts = GetMapOfSelectedGroupsToSelectedContacts();

			if (AppSettingsService.ShowDeleteContactsConfirmation == true && numOfContacts > 1)
			{
				myController.ConfirmDeleteContacts(GroupsToContacts);
			}
			else
			{
				myController.DeleteContacts(GroupsToContacts);
			}
		}

		/// <summary>
		/// The 15-contact limit counts rows whose CanChatToThisContact is true: 16 such rows show a
		/// warning and start nothing. The session itself then includes only WiredRed contacts that
		/// are online and chat-enabled, which is a separate test from the count.
		/// </summary>
		public void StartWiredRedChat()
		{
			if (!MyWiredRedService.ChatFeatureEnabled)
			{
				return;
			}

			PCLRowData[] rows = GetSelectedRows();

			// Count how many contacts are in this group
			int count = 0;
			foreach (PCLRowData row in rows)
			{
				ContactTreeContactItem ctci = row.Data as ContactTreeContactItem;

				if (ctci != null && ctci.CanChatToThisContact == true)
				{
					count++;
				}
			}

			if (count > 15)
			{
				MessageHelper.ShowModalMessage("warninglowercase",
					"warninguppercase",
					"exceedsmaxchatallowance%%" + 15,
					string.Empty,
					ResourceHelper.GetResourceManager());
				return;
			}

			// Now start a chat mon!
			ArrayList presenceContacts = new ArrayList(rows.Length);
			foreach (PCLRowData rowData in rows)
			{
				IWiredRedContact wrc = rowData.GetWiredRedContact();
				if ((wrc != null) && wrc.IsOnline && wrc.ChatEnabled)
				{
					presenceContacts.Add(wrc);
				}
			}

			MyWiredRedService.CreateChatSession((IWiredRedContact[])
				presenceContacts.ToArray(typeof(IWiredRedContact)));
		}

		/// <summary>
		/// Reuses the icon double-click path, including its disposed check and lock.
		/// </summary>
		public void StartMsnChat()
		{
			this.OnMsnIconBoxDoubleClick(this, System.EventArgs.Empty);
		}

		public void StartLcsChat()
		{
			this.OnLcsIconBoxDoubleClick(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Includes only contacts with a PIM contact, an online WiredRed contact and a
		/// collaboration contact. The StartCollaboration action still runs when that filtered list
		/// is empty, but not when nothing is selected.
		/// </summary>
		public void StartCollaboration()
		{
			PCLRowData[] rows = GetSelectedRows();

			if (rows == null || rows.Length == 0)
			{
				return;
			}

			ArrayList contacts = new ArrayList();
			foreach (PCLRowData row in rows)
			{
				ContactTreeContactItem contactItem = row.Data as ContactTreeContactItem;

				if (contactItem != null && contactItem.pimContact != null)
				{
					IWiredRedContact wrc = row.GetWiredRedContact();

					if (wrc != null && wrc.IsOnline == true)
					{
						IPresenceContact collabContact =
							SyriFen.Collaboration.CollaborationTools.GetCollaborationContact(contactItem.pimContact);

						if (collabContact != null)
						{
							contacts.Add(contactItem.pimContact);
						}
					}
				}
			}

			IContact[] collabContacts = (IContact[])contacts.ToArray(typeof(IContact));
			SyriFen.Collaboration.CollaborationSettings collabSettings =
				SyriFen.Collaboration.CollaborationSettingsFactory.CreateDefaultCollaborationSettings(
					AppSettingsService.CollabUserName, string.Empty, string.Empty, false);
			ActionListSvc.ExecuteAction(
				"StartCollaboration", this,
				new object[] { collabSettings, collabContacts, true, null });
		}

		/// <summary>
		/// Collects the default email address of each selected contact and launches email only if
		/// at least one was found.
		/// </summary>
		public void EmailDefault()
		{
			PCLRowData[] rows = GetSelectedRows();
			ArrayList emails = new ArrayList();

			foreach (PCLRowData row in rows)
			{
				IContact contact = row.GetContact();
				if (contact != null && contact.DefaultEmail != null)
				{
					emails.Add(contact.DefaultEmail.Email);
				}
			}

			if (emails.Count > 0)
			{
				Email(emails.ToArray());
			}
		}

		/// <summary>
		/// Unsubscribes presence for the selection, leaving the user's own entry out.
		/// </summary>
		public void HidePresence()
		{
			SyriFen.YA3.Services.PresenceService svc =
				(SyriFen.YA3.Services.PresenceService)
				App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.PresenceService).FullName);

			IContact[] subscriptions = GetSelectedContactsExceptSelf();
			svc.UnsubscribeToPresence(subscriptions);
		}

		/// <summary>
		/// The index is relative to the first visible row: with TopIndex 10, index 3 reads row 13.
		/// Returns null with no controller or when the row is past RowCount.
		/// </summary>
		private PCLRowData GetRowDataAt(int index)
		{
			if (this.myController == null)
			{
				return null;
			}

			ListViewContainer container = myListViewContainer;

			if ((container.TopIndex + index) >= myController.RowCount)
			{
				return null;
			}

			IRowData rowData = null;
			myController.GetRowAt(index + container.TopIndex, ref rowData);
			return (rowData as PCLRowData);
		}

		/// <summary>
		/// Old subscriptions are dropped first, then the selection is subscribed, marked for
		/// unsubscription at shutdown, and asked for status. The view refresh is started on a
		/// background thread, and UpdateView sends it back to the UI thread.
		/// </summary>
		public void ShowPresenceForThisSession()
		{
			SyriFen.YA3.Services.PresenceService svc =
				(SyriFen.YA3.Services.PresenceService)
				App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.PresenceService).FullName);

			// First remove stale subscriptions
			this.HidePresence();

			IContact[] subscriptions = GetSelectedContactsExceptSelf();
			svc.SubscribeToPresence(subscriptions);
			svc.UnsubscribeToPresenceAtShutdown(subscriptions);
			svc.RequestStatusForSubscriptions();

			Thread oThread = new Thread(
				new ThreadStart(UpdateView));
			oThread.IsBackground = true;
			oThread.Start();
		}

		/// <summary>
		/// Same as the session variant but without the shutdown unsubscription or the initial
		/// HidePresence, so the subscriptions outlast this run.
		/// </summary>
		public void ShowPresenceAlways()
		{
			SyriFen.YA3.Services.PresenceService svc =
				(SyriFen.YA3.Services.PresenceService)
				App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.PresenceService).FullName);

			IContact[] subscriptions = GetSelectedContactsExceptSelf();
			svc.SubscribeToPresence(subscriptions);
			svc.RequestStatusForSubscriptions();

			Thread oThread = new Thread(
				new ThreadStart(UpdateView));
			oThread.IsBackground = true;
			oThread.Start();
		}

		public void SearchKM()
		{
			PCLRowData[] rows = GetSelectedRows();
			foreach (PCLRowData row in rows)
			{
				if (row.IsContact)
				{
					ContactTreeContactItem contactTreeItem = row.Data as ContactTreeContactItem;
					IContact contact = contactTreeItem != null && contactTreeItem.pimContact != null ?
						contactTreeItem.pimContact as IContact : null;
					if (contact != null)
					{
						ActionListSvc.ExecuteAction("ShowKMWindow", this, contact);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Lets UpdateView post itself back to the row's UI thread through BeginInvoke.
		/// </summary>
		private delegate void UpdateViewDelegate();

		/// <summary>
		/// Started on its own thread by the presence menu items; the view is redrawn on the
		/// row's UI thread.
		/// </summary>
		private void UpdateView()
		{
			// Called from the background thread, this only posts the call and returns, so that
			// thread ends at once and the redraw happens later on the UI thread.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new UpdateViewDelegate(UpdateView));
				return;
			}

			if (this.myController != null)
			{
				this.myController.UpdateView();
			}
		}

		/// <summary>
		/// Re-applies theme-dependent visuals after a color change: background colors, the left
		/// icon (via the base RowData) and the WiredRed text and icons, whose images are recolored
		/// with AppColors.
		/// </summary>
		[System.Runtime.Remoting.Messaging.OneWay]
		private void OnStockPaintObjectsChanged()
		{
			this.RefreshSelectedColors(true);

			PCLRowData theData = this.RowData as PCLRowData;
			if (theData != null)
			{
				this.SetPictureBoxData(theData);
			}

			if (this.data != null)
			{
				IWiredRedContact wrc = this.data.GetWiredRedContact();

				if (wrc != null)
				{
					this.UpdateAdvisoryMessageOnGui(wrc);
					this.UpdateTelephonyPresenceIcon(wrc);
					this.UpdateComputerPresenceIcon(wrc);
				}
			}

			this.Invalidate();
		}

		#region ******** IPresenceEventSubscriber Members ********
		/// <summary>
		/// Shared by all four presence-service events and considers only WiredRedContact instances.
		/// A row with no WiredRed contact refreshes anyway, which clears its visuals. On a login
		/// match it refreshes and re-lays out the labels, then raises Online only when the status
		/// changes to online from the one stored in currentstatus.
		/// </summary>
		private void OnMyPresenceServiceContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (this.data == null)
			{
				return;
			}
			if (args.contact == null)
			{
				return;
			}

			Presence.WiredRedService.IWiredRedContact pc =
				args.contact as Presence.WiredRedService.WiredRedContact;
			if (pc == null)
			{
				return;
			}

			Presence.WiredRedService.IWiredRedContact wrc = this.data.GetWiredRedContact();
			if (wrc == null)
			{
				this.TestUpdateWiredRedStatus();
			}
			else if (pc.LoginName == wrc.LoginName)
			{
				this.UpdateWiredRedStatus();
				this.AdjustLabels();

				if (pc.PresenceStatus != currentstatus)
				{
					currentstatus = pc.PresenceStatus;
					if (currentstatus == SyriFen.Contacts.PresenceStatus.online && this.Online != null)
					{
						this.Online(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Any added messenger contact makes the row re-read both contacts from its data, since the
		/// added contact may belong to it.
		/// </summary>
		private void OnMsnOrLcsMessengerContactAdded(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (args.contact == null)
			{
				return;
			}

			// See if we're subscribing to MSN or LCS
			this.GetMessengerContacts();
		}

		/// <summary>
		/// Acts only when the removed contact has the same login as this row's contact of that
		/// provider. The row then re-reads that contact from its data, which may give null and
		/// remove the icon.
		/// </summary>
		private void OnMsnOrLcsMessengerContactRemoved(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (args.contact == null)
			{
				return;
			}

			switch (args.contact.PresenceProvider)
			{
				case PresenceProvider.MSN:
					{
						if (this.msnMessengerContact == null)
						{
							return;
						}

						if (this.msnMessengerContact.LoginName == args.contact.LoginName)
						{
							this.msnMessengerContact = this.data.GetMessengerContact(PresenceProvider.MSN);
							this.UpdateMsnMessengerImage();
							return;
						}
					}
					break;

				case PresenceProvider.LCS:
					{
						if (this.lcsMessengerContact == null)
						{
							return;
						}

						if (this.lcsMessengerContact.LoginName == args.contact.LoginName)
						{
							this.lcsMessengerContact = this.data.GetMessengerContact(PresenceProvider.LCS);
							this.UpdateLcsMessengerImage();
						}
					}
					break;
			}
		}

		/// <summary>
		/// With no contact yet, the row first tries to read one from its data. A matching login
		/// replaces the stored contact with the event's contact object, so the icon shows the
		/// status it carries.
		/// </summary>
		private void OnMsnOrLcsMessengerContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (args.contact == null)
			{
				return;
			}

			switch (args.contact.PresenceProvider)
			{
				case PresenceProvider.MSN:
					{
						if (this.msnMessengerContact == null)
						{
							// We're probably not set up yet
							this.GetMessengerContacts();

							if (this.msnMessengerContact == null)
							{
								return;
							}
						}

						if (this.msnMessengerContact.LoginName == args.contact.LoginName)
						{
							this.msnMessengerContact = args.contact;
							this.UpdateMsnMessengerImage();
							return;
						}
					}
					break;

				case PresenceProvider.LCS:
					{
						if (this.lcsMessengerContact == null)
						{
							// We're probably not set up yet
							this.GetMessengerContacts();

							if (this.lcsMessengerContact == null)
							{
								return;
							}
						}

						if (this.lcsMessengerContact.LoginName == args.contact.LoginName)
						{
							this.lcsMessengerContact = args.contact;
							this.UpdateLcsMessengerImage();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Once the messenger service reports its contacts are ready, the row re-reads its MSN and
		/// LCS contacts.
		/// </summary>
		private void OnMsnMessengerServiceContactsReady(object sender, EventArgs e)
		{
			this.GetMessengerContacts();
		}

		#endregion
	}
}
