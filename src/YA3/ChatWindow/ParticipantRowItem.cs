/*
 * Shows one chat participant as a list row: a name label, a bracketed advisory text and a strip of
 * presence icons for telephony, computer, optional knowledge management, LCS and MSN. Update(row)
 * is the entry point. It detaches the presence handlers chosen by the old row data, stores the new
 * data and reattaches handlers, then refreshes the messenger contacts, WiredRed status, label, KM
 * icon, colours, tooltips and label widths inside one SuspendLayout/ResumeLayout pair. The service
 * references are static, so every row shares them. Presence, contact-list and offline events
 * redraw the affected icons or re-run Update, and the disposed flag stops most late handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Library;

using SyriFen.Contacts;
using SyriFen.Presence.WiredRedService;
using SyriFen.Presence;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;
using SyriFen.Framework;

namespace SyriFen.YA3.ChatWindow
{
	public class ParticipantRowItem : RowControlBase, IPresenceEventSubscriber
	{

		#region Private Variables

		private SyriFen.Controls.EllipsisLabel contactLabel;
		private SyriFen.Controls.EllipsisLabel advisoryLabel;
		private ExpandablePanelOfIcons expandablePanelOfIcons1;

		/// <summary>
		/// Static, so only the first row built looks these services up and every later row reuses
		/// them; nothing here resets them.
		/// </summary>
		private static IMSNMessengerService msnMessengerService;
		private static SyriFen.Presence.WiredRedService.WiredRedService MyWiredRedService;
		private static PresenceService MyPresenceService;
		private static AdvisoryMessageService MyAdviosrySservice;

		private readonly PictureBox msnIconBox;
		private readonly PictureBox lcsIconBox;
		private readonly PictureBox telephonyPresenceIconBox;
		private readonly PictureBox computerPresenceIconBox;
		private readonly PictureBox knowledgeManagementIconBox;

		/// <summary>
		/// Set first thing in Dispose; event handlers test it so a call arriving after disposal
		/// does nothing.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Looked up and subscribed in the constructor, unsubscribed in Dispose.
		/// </summary>
		private readonly OfflineService offlineServ;

		#endregion

		#region properties

		/// <summary>
		/// Typed view over the base rowData. It yields null when the stored row is not a
		/// ParticipantRowData, so Update treats a row of another type like an empty row.
		/// </summary>
		private ParticipantRowData data
		{
			get
			{
				return rowData as ParticipantRowData;
			}
			set
			{
				rowData = value;
			}
		}

		/// <summary>
		/// Lazily looked up from the service registry. May still be null if no messenger service is
		/// registered, so callers in the constructor, Dispose and GetMessengerContacts test for null.
		/// </summary>
		internal static IMSNMessengerService MsnMessengerService
		{
			get
			{
				if (msnMessengerService == null)
				{
					msnMessengerService = (IMSNMessengerService)App.ServiceRegistry.Lookup(typeof(MSN.MSNMessengerService).FullName);
				}

				return msnMessengerService;
			}
		}
		#endregion

		#region Constructor


		/// <summary>
		/// InitializeComponent must run first because it creates expandablePanelOfIcons1, which
		/// every AddIcon call below uses. When the KnowledgeManagement feature is off,
		/// knowledgeManagementIconBox stays null; UpdateKnowledgeManagement tests the same feature
		/// flag first, so it never touches the null box.
		/// </summary>
		public ParticipantRowItem() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			base.OnStockPaintObjectsChanged();

			// The cast and the WiredRedService read assume a WiredRedClientService is registered.
			if(MyWiredRedService == null)
			{
				WiredRedClientService wrcs = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
				MyWiredRedService = (wrcs).WiredRedService;
			}
			if(MyPresenceService == null)
			{
				MyPresenceService = (PresenceService)App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);
			}
			if(MyAdviosrySservice == null)
			{
				MyAdviosrySservice = (AdvisoryMessageService)App.ServiceRegistry.Lookup(typeof(AdvisoryMessageService).FullName);
			}


			// Per-instance subscriptions. Dispose removes them with new delegates of the same
			// target and method, which C# delegate equality matches.
			if(MsnMessengerService != null)
			{
				MsnMessengerService.ContactAdded += new SyriFen.Presence.StatusChangeHandler(MsnMessengerService_ContactAdded);
				MsnMessengerService.ContactRemoved += new SyriFen.Presence.StatusChangeHandler(MsnMessengerService_ContactRemoved);
			}

			offlineServ = (OfflineService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.OfflineService).FullName);
			offlineServ.Change += new SyriFen.Framework.OfflineService.OfflineChanged(offlineServ_Change);

			// The menu starts empty; ContextMenu_Popup rebuilds its items each time it opens.
			ContextMenu = new ContextMenu();
			ContextMenu.Popup += ContextMenu_Popup;

			telephonyPresenceIconBox = expandablePanelOfIcons1.AddIcon();
			telephonyPresenceIconBox.DoubleClick += telephonyPresenceIconBox_DoubleClick;

			computerPresenceIconBox = expandablePanelOfIcons1.AddIcon();

			if(App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
			{
				knowledgeManagementIconBox = expandablePanelOfIcons1.AddIcon();
				knowledgeManagementIconBox.DoubleClick += new System.EventHandler(knowledgeManagementIconBox_DoubleClick);
			}
			
			lcsIconBox = expandablePanelOfIcons1.AddIcon();
			lcsIconBox.DoubleClick += lcsIconBox_DoubleClick;

			msnIconBox = expandablePanelOfIcons1.AddIcon();
			msnIconBox.DoubleClick += msnIconBox_DoubleClick;
			
		}
		
		/// <summary>
		/// Re-running Update with the same data re-evaluates the local presence state and redraws
		/// every icon after the offline state flips.
		/// </summary>
		private void offlineServ_Change()
		{
			if(disposed) return;

			if(data != null)
			{
				Update(data);
			}
		}
		#endregion

		/// <summary>
		/// Removal mirrors the subscription rules: the messenger status handler only if the current
		/// data has an MSN or LCS contact, and the WiredRed presence handlers only if it has a
		/// WiredRedContact. Images are set to null so the picture boxes let go of them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{

			disposed = true;
			
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
		
				if(data != null)
				{
					if(data.MsnMessengerContact != null || data.LcsMessengerContact != null)
					{
						if(MsnMessengerService != null)
						{
							MsnMessengerService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(OnMessengerContactStatusChanged);
						}
					}

				}
				if (MsnMessengerService != null)
				{
					MsnMessengerService.ContactAdded -= new SyriFen.Presence.StatusChangeHandler(MsnMessengerService_ContactAdded);
					MsnMessengerService.ContactRemoved -= new SyriFen.Presence.StatusChangeHandler(MsnMessengerService_ContactRemoved);
				}

				if(MyWiredRedService != null)
				{
					if (data != null && data.WiredRedContact != null)
					{
						MyPresenceService.ContactStatusChanged -= new StatusChangeHandler(MyPresenceService_ContactStatusChanged);
						MyPresenceService.MyStatusChanged -= new StatusChangeHandler(MyPresenceService_ContactStatusChanged);
					}
				}

				if(offlineServ != null)
				{
					offlineServ.Change -= new SyriFen.Framework.OfflineService.OfflineChanged(offlineServ_Change);
				}

				if (msnIconBox != null)
				{ 
					msnIconBox.Image = null;
				}
				if (lcsIconBox != null)
				{
					lcsIconBox.Image = null;
				}
				if (telephonyPresenceIconBox != null)
				{
					telephonyPresenceIconBox.Image = null;
				}
				if (computerPresenceIconBox != null)
				{
					computerPresenceIconBox.Image = null;
				}
				if (knowledgeManagementIconBox != null)
				{
					knowledgeManagementIconBox.Image = null;
				}

			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{ 
			this.contactLabel = new SyriFen.Controls.EllipsisLabel();
			this.advisoryLabel = new SyriFen.Controls.EllipsisLabel();
			this.expandablePanelOfIcons1 = new SyriFen.Controls.ExpandablePanelOfIcons();
			this.SuspendLayout();
			// 
			// contactLabel
			// 
			this.contactLabel.Location = new System.Drawing.Point(4, 1);
			this.contactLabel.Name = "contactLabel";
			this.contactLabel.Size = new System.Drawing.Size(110, 17);
			this.contactLabel.TabIndex = 0;
			this.contactLabel.Text = "contact label";
			this.contactLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.contactLabel.WordWrap = false;
			this.contactLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.contactLabel_MouseUp);
			// 
			// advisoryLabel
			// 
			this.advisoryLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.advisoryLabel.Location = new System.Drawing.Point(126, 1);
			this.advisoryLabel.Name = "advisoryLabel";
			this.advisoryLabel.Size = new System.Drawing.Size(97, 17);
			this.advisoryLabel.TabIndex = 1;
			this.advisoryLabel.Text = "(Advisory)";
			this.advisoryLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.advisoryLabel.WordWrap = false;
			// 
			// expandablePanelOfIcons1
			// 
			this.expandablePanelOfIcons1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.expandablePanelOfIcons1.Location = new System.Drawing.Point(233, 2);
			this.expandablePanelOfIcons1.Name = "expandablePanelOfIcons1";
			this.expandablePanelOfIcons1.Size = new System.Drawing.Size(16, 16);
			this.expandablePanelOfIcons1.TabIndex = 2;
			// 
			// ParticipantRowItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.Controls.Add(this.expandablePanelOfIcons1);
			this.Controls.Add(this.advisoryLabel);
			this.Controls.Add(this.contactLabel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.Name = "ParticipantRowItem";
			this.Size = new System.Drawing.Size(250, 19);
			this.ResumeLayout(false);

		}
		#endregion

		#region Messenger Presence & Status

		/// <summary>
		/// First removes any status subscription made for earlier matches, so re-matching never
		/// stacks duplicate handlers. It then matches both providers again and subscribes once if
		/// either matched. Example: an MSN match with no LCS match gives one subscription, a drawn
		/// MSN icon and a cleared LCS icon. The icon refreshes run even when data or the service is
		/// null, which clears both icons.
		/// </summary>
		private void GetMessengerContacts()
		{
			if (data != null && MsnMessengerService != null)
			{
				if (data.MsnMessengerContact != null || data.LcsMessengerContact != null)
				{
					MsnMessengerService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(OnMessengerContactStatusChanged);
				}
				data.MsnMessengerContact = null;
				data.LcsMessengerContact = null;
				
				IContact contact = data.Contact;

				data.MsnMessengerContact = MsnMessengerService.MatchMessengerContact(contact, PresenceProvider.MSN);
				data.LcsMessengerContact = MsnMessengerService.MatchMessengerContact(contact, PresenceProvider.LCS);

				if (data.MsnMessengerContact != null || data.LcsMessengerContact != null)
				{
					MsnMessengerService.ContactStatusChanged += new SyriFen.Presence.StatusChangeHandler(OnMessengerContactStatusChanged);
				}
			}

			UpdateMsnMessengerImage();
			UpdateLcsMessengerImage();
		}

		#endregion

		#region WiredRedPresence & Status

		/// <summary>
		/// Brackets are added only to a non-empty parsed message, so a parsed "Away" becomes
		/// "(Away)". An empty result leaves the label blank, and AdjustLabels then hides it.
		/// </summary>
		private void UpdateAdvisoryMessageOnGui(SyriFen.Presence.WiredRedService.IWiredRedContact wrc)
		{
			string msg = MyAdviosrySservice.ParseMessage(wrc.StatusMessage);
			if(msg.Length > 0)
				msg = "(" + msg + ")";

			advisoryLabel.Text = msg;
		}

		/// <summary>
		/// The tooltip is blanked when no image comes back, so hovering an empty slot shows
		/// nothing.
		/// </summary>
		private void UpdateTelephonyPresenceIcon(SyriFen.Presence.WiredRedService.IWiredRedContact wrc)
		{
			telephonyPresenceIconBox.Image = AppColors.FlatControl.ReplaceColor(MyWiredRedService.GetTelephonyStatusImage(wrc));

			if(telephonyPresenceIconBox.Image == null)
			{
				ToolTips.SetToolTip(telephonyPresenceIconBox, string.Empty);
			}
			else
			{
				ToolTips.SetToolTip(telephonyPresenceIconBox, MyWiredRedService.GetTelephonyStatusString(wrc));
			}
		}

		/// <summary>
		/// Only an online contact gets the computer icon; otherwise both the image and the tooltip
		/// are cleared.
		/// </summary>
		private void UpdateComputerPresenceIcon(SyriFen.Presence.WiredRedService.IWiredRedContact wrc)
		{
			if(wrc != null && wrc.IsOnline)
			{
				computerPresenceIconBox.Image = MyWiredRedService.GetStatusImageOverlay(wrc);
				ToolTips.SetToolTip(computerPresenceIconBox, MyWiredRedService.GetStatusString(wrc));
			}
			else
			{
				computerPresenceIconBox.Image = null;
				ToolTips.ClearToolTip(computerPresenceIconBox);
			}
		}

		/// <summary>
		/// With no WiredRed contact, it blanks the advisory text and both WiredRed icons and
		/// returns. In both paths Reposition runs after the images change, so the panel lays out
		/// again for the icons that now have images, and Invalidate repaints it.
		/// </summary>
		private void GetWiredRedStatus()
		{
			IWiredRedContact wrc = null;
			if(data != null)
				wrc = data.WiredRedContact;
			
			if(wrc == null)
			{
				if (advisoryLabel.Text.Length > 0)
				{
					advisoryLabel.Text = string.Empty;
				}
				telephonyPresenceIconBox.Image = null;
				computerPresenceIconBox.Image = null;

				expandablePanelOfIcons1.Reposition();
				expandablePanelOfIcons1.Invalidate();
				return;
			}

			UpdateAdvisoryMessageOnGui(wrc);
			UpdateTelephonyPresenceIcon(wrc);
			UpdateComputerPresenceIcon(wrc);
			
			expandablePanelOfIcons1.Reposition();

			expandablePanelOfIcons1.Invalidate();
		}
		#endregion


		#region UpdateICONS

		/// <summary>
		/// It clears the image and tooltip only if an image is currently set. Otherwise it fetches
		/// the status image and string fresh on every call.
		/// </summary>
		private void UpdateMsnMessengerImage()
		{
			if (data == null || data.MsnMessengerContact == null)
			{
				if (msnIconBox.Image != null)
				{
					msnIconBox.Image = null;
					ToolTips.ClearToolTip(msnIconBox);
				}
			}
			else
			{
				msnIconBox.Image = MsnMessengerService.GetStatusImage(data.MsnMessengerContact);
				ToolTips.SetToolTip(msnIconBox, MsnMessengerService.GetStatusString(data.MsnMessengerContact));
			}

			expandablePanelOfIcons1.Reposition();
			expandablePanelOfIcons1.Invalidate();
		}

		private void UpdateLcsMessengerImage()
		{
			if (data == null || data.LcsMessengerContact == null)
			{
				if (lcsIconBox != null)
				{
					lcsIconBox.Image = null;
					ToolTips.ClearToolTip(lcsIconBox);
				}
			}
			else
			{
				lcsIconBox.Image = MsnMessengerService.GetStatusImage(data.LcsMessengerContact);
				ToolTips.SetToolTip(lcsIconBox, MsnMessengerService.GetStatusString(data.LcsMessengerContact));
			}

			expandablePanelOfIcons1.Reposition();
			expandablePanelOfIcons1.Invalidate();
		}
		#endregion


		#region UI support

		/// <summary>
		/// Restyles the label only when the text changes. The new Font is built from the current
		/// one, so Bold and other style bits stay while Underline is added for contacts whose type
		/// is specified and removed otherwise. It reads data.Contact without a null check.
		/// </summary>
		private void SetLabel()
		{
			if (data == null)
			{
				return;
			}

			if(contactLabel.Text != data.Label)
			{
				if (data.Contact.ContactType != ContactType.Unspecified)
				{
					contactLabel.Font = new Font(contactLabel.Font, contactLabel.Font.Style | FontStyle.Underline);
				}
				else
				{
					contactLabel.Font = new Font(contactLabel.Font, contactLabel.Font.Style & ~FontStyle.Underline);
				}

				contactLabel.Text = data.Label;
			}
		}

		/// <summary>
		/// Reads advisoryLabel.Text, so it must run after GetWiredRedStatus has set that text.
		/// Example: label "Sales desk" with advisory "(Away)" gives both labels the tooltip "Sales
		/// desk: (Away)".
		/// </summary>
		private void SetToolTip()
		{
			if (data == null)
			{
				ToolTips.ClearToolTip(contactLabel );
				ToolTips.ClearToolTip(advisoryLabel );
				return;
			}

			if(advisoryLabel.Text.Trim().Length > 0)
			{
				string s  = data.Label + ": ";
				s += advisoryLabel.Text;
				ToolTips.SetToolTip(contactLabel , s);
				ToolTips.SetToolTip(advisoryLabel , s);
			}
			else
			{
				ToolTips.ClearToolTip(contactLabel );
				ToolTips.ClearToolTip(advisoryLabel );
			}
		}

		/// <summary>
		/// Only the row, the contact label and the icon panel are recoloured; the advisory label
		/// keeps its own BackColor.
		/// </summary>
		private void RefreshSelectedColors()
		{
			if (data == null)
			{
				BackColor = AppColors.FlatControl.Basis.Color;
				return;
			}

			if(data.IsSelected)
			{
				BackColor = AppColors.FlatArea.Basis.Color;
				contactLabel.BackColor = AppColors.FlatArea.Basis.Color;
				expandablePanelOfIcons1.BackColor = AppColors.FlatArea.Basis.Color;
			}
			else
			{
				BackColor = AppColors.FlatControl.Basis.Color;
				contactLabel.BackColor = AppColors.FlatControl.Basis.Color;
				expandablePanelOfIcons1.BackColor = AppColors.FlatControl.Basis.Color;
			}
		}

		/// <summary>
		/// Worked example with row width 250, panel width 16 and label left 4: the contact label
		/// starts at 229. A preferred width of 100 fits within 229 - 30 = 199, so the advisory
		/// width is 229 - 100 - 3 = 126 and its left is 107. A preferred width of 210 does not fit,
		/// so the contact label gets 199 and the advisory gets 27 at left 206.
		/// </summary>
		private void AdjustLabels()
		{
			if (data != null && data.Contact != null)
			{
				//reset this;
				contactLabel.Width = (Width - expandablePanelOfIcons1.Width - contactLabel.Left) - 1;

				if (advisoryLabel.Text.Trim().Length > 0)
				{
					//ok we need to adjust the space between names and messages....
					int desiredWidth = contactLabel.PreferredWidth;
					
					if(desiredWidth > contactLabel.Width - 30)
					{
						contactLabel.Width = contactLabel.Width - 30;
						advisoryLabel.Width = 27;
					}
					else
					{
						advisoryLabel.Width = (contactLabel.Width - desiredWidth) - 3;
						contactLabel.Width = desiredWidth;
					}

					advisoryLabel.Visible = true;
					advisoryLabel.Left = contactLabel.Left + contactLabel.Width + 3;
				}
				else
				{
					advisoryLabel.Visible = false;
				}
			}
		}

		#endregion

		#region Knowledge Management

		/// <summary>
		/// The feature test must come first, because knowledgeManagementIconBox exists only when
		/// the feature is enabled. The icon is shown when the row data's own Data property holds a
		/// ParticipantRowData with a Contact.
		/// </summary>
		private void UpdateKnowledgeManagement()
		{
			if(!App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
			{
				return;
			}

			ParticipantRowData prd = null;
			if(data != null)
				prd = data.Data as ParticipantRowData;

			if(prd != null && prd.Contact != null)
			{
				knowledgeManagementIconBox.Image = SyriFen.Library.Images.getImage(GetType().Assembly, "SyriFen.YA3.Resources.km_icon.ico");
				ToolTips.SetToolTip(knowledgeManagementIconBox, SyriFen.Library.LocalizationHelper.LoadString("knowledgemanagement",ResourceHelper.GetResourceManager()));
			}
			else
			{
				knowledgeManagementIconBox.Image = null;
				ToolTips.SetToolTip(knowledgeManagementIconBox, string.Empty);
			}

			expandablePanelOfIcons1.Reposition();
			expandablePanelOfIcons1.Invalidate();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Label widths depend on Width, so they are recomputed on every resize, not only in
		/// Update.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			AdjustLabels();

			base.OnResize (e);
		}

		/// <summary>
		/// Holds the row's lock while testing disposed and starting the chat action with the
		/// matched MSN contact.
		/// </summary>
		private void msnIconBox_DoubleClick(object sender, EventArgs e)
		{
			lock(this)
			{
				if(disposed)
				{
					return;
				}

				if(data.MsnMessengerContact != null)
				{
					ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					als.ExecuteAction("ChatMessengerContact", this, new object[] {data.MsnMessengerContact});
				}
			}
		}

		private void lcsIconBox_DoubleClick(object sender, EventArgs e)
		{
			lock(this)
			{
				if(disposed)
				{
					return;
				}

				if(data.LcsMessengerContact != null)
				{
					ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					als.ExecuteAction("ChatMessengerContact", this, new object[] { data.LcsMessengerContact});
				}
			}
		}

		/// <summary>
		/// Reacts only to a left-button release whose point lies inside ClientRectangle. It opens
		/// the contact editor for the row's contact.
		/// </summary>
		private void contactLabel_MouseUp(object sender, MouseEventArgs e)
		{
			if(disposed)
				return;
			if(data == null)
				return;
			if(e.Button != MouseButtons.Left || !ClientRectangle.Contains(e.X, e.Y))
				return ;



			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

			if(data.Contact != null)
			{
				als.ExecuteAction("EditContact", this, new object[] { data.Contact });
			}

		}

		/// <summary>
		/// It does not dial while offline, without an offline service, or when the contact or its
		/// default phone is missing. If PrepareToDial returns true, the number is shown for editing
		/// before the call. Dial runs with the handler in both cases.
		/// </summary>
		private void telephonyPresenceIconBox_DoubleClick(object sender, EventArgs e)
		{
			if(disposed)
				return;

			if(data == null)
				return;

			if(this.offlineServ == null || this.offlineServ.GetOffline())
			{
				return; // don't call
			}

			IContact contact = data.Contact;
			if (contact == null)
				return;

			if(contact.DefaultPhone == null)
			{
				return;
			}
			
			DialService dialService = (DialService) App.ServiceRegistry.Lookup(typeof(DialService).FullName);
			IDialHandler handler;
			if (dialService.PrepareToDial(contact, out handler))
			{
				handler.EditedNumber = dialService.ShowEditPhoneDialog(handler.EditedNumber);
			}
			dialService.Dial(handler);
		}

		private void knowledgeManagementIconBox_DoubleClick(object sender, System.EventArgs e)
		{
			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			als.ExecuteAction("ShowKMWindow", this, new object[] { data.Contact });
		}

		/// <summary>
		/// When the row is not inside a ChatWindow, it returns before clearing, so earlier items
		/// stay. Otherwise it clears first, so items never pile up, and leaves the menu empty while
		/// the window has a modal dialog open.
		/// </summary>
		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			ChatWindow chatWindow = FindForm() as ChatWindow;
			if (chatWindow == null)
				return;

			this.ContextMenu.MenuItems.Clear();

			if(chatWindow.HasModalDialog)
				return;

			if(data != null)
				ParticipantContextMenu.PopulateContextMenu(chatWindow, ContextMenu, data);
		}
		#endregion

		#region Public Interface

		/// <summary>
		/// Handlers must be detached before data is replaced, because the choice of what to detach
		/// depends on the old data's contacts. Replacing data first would leave the old
		/// subscriptions live, and a later attach would add duplicates.
		/// </summary>
		public override void Update(IRowData row)
		{
			if(disposed)
			{
				return;
			}

			//If we have a contact already, then get rid of the current presence events
			if (data != null)
			{
				if (data.WiredRedContact != null)
				{
					MyPresenceService.ContactStatusChanged -= new StatusChangeHandler(MyPresenceService_ContactStatusChanged);
					MyPresenceService.MyStatusChanged -= new StatusChangeHandler(MyPresenceService_ContactStatusChanged);
				}
				if ((data.MsnMessengerContact != null || data.LcsMessengerContact != null) && MsnMessengerService != null)
				{
					MsnMessengerService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(OnMessengerContactStatusChanged);
				}
			}

			SuspendLayout();


			//Assign the new data
			data = row as ParticipantRowData;
			// Presence handlers are added only while the local status is neither offline nor
			// nostatus. In those two states the row keeps the status it last drew and gets no
			// further presence pushes.
			if(MyWiredRedService.LocalStatus != PresenceStatus.offline &&
				MyWiredRedService.LocalStatus != PresenceStatus.nostatus)
			{
				//If this contact is a registered presence contact, 
				//Subscribe to ContactStatusChanged events so that you only process 
				//presence changes for those contacts.

				if (data != null)
				{
					if (data.WiredRedContact != null)
					{
						MyPresenceService.ContactStatusChanged += new StatusChangeHandler(MyPresenceService_ContactStatusChanged);
						MyPresenceService.MyStatusChanged += new StatusChangeHandler(MyPresenceService_ContactStatusChanged);
					}
				}
			}

			//Update the messenger contacts here. Has to be in SuspendLayout/ResumeLayout
			//because the size of the button can change in here and force a layout.
			GetMessengerContacts();
			// The order matters: GetWiredRedStatus sets the advisory text that SetToolTip and
			// AdjustLabels read.
			GetWiredRedStatus();
			SetLabel();

			UpdateKnowledgeManagement();
			RefreshSelectedColors();
			
			SetToolTip();

			//If the row items has data, then show the ui, and adjust it
			//Otherwise, hide the ui elements...
			if (data != null)
			{
				advisoryLabel.Visible = true;
				contactLabel.Visible = true;
				expandablePanelOfIcons1.Visible = true;

				AdjustLabels();
			}
			else
			{
				advisoryLabel.Visible = false;
				contactLabel.Visible = false;
				expandablePanelOfIcons1.Visible = false;
			}
			
			// The true argument applies the layout postponed by SuspendLayout now that the labels
			// and icons have changed.
			ResumeLayout(true);

			Invalidate();
		}

		/// <summary>
		/// Runs when the stock paint objects change, so the selection colours and the repaint
		/// follow the new scheme.
		/// </summary>
		protected override void OnStockPaintObjectsChanged()
		{
			RefreshSelectedColors();
			Invalidate();
		}

		#endregion

		#region Messenger Presence Event Handlers

		/// <summary>
		/// The messenger service raises this for its contacts, so the handler keeps only events
		/// whose provider and login name match this row's stored contact. It then stores the
		/// event's contact object in place of the old one before redrawing that one icon.
		/// </summary>
		private void OnMessengerContactStatusChanged(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if(disposed)
			{
				return;
			}

			if (args.contact == null)
			{
				return;
			}

			if(data == null)
			{
				return;
			}

			if (args.contact.PresenceProvider == PresenceProvider.MSN)
			{
				if (data.MsnMessengerContact == null)
				{
					return;
				}

				if (data.MsnMessengerContact.LoginName == args.contact.LoginName)
				{
					data.MsnMessengerContact = args.contact;
					UpdateMsnMessengerImage();
				}
			}
			else if (args.contact.PresenceProvider == PresenceProvider.LCS)
			{
				if (data.LcsMessengerContact == null)
				{
					return;
				}

				if (data.LcsMessengerContact.LoginName == args.contact.LoginName)
				{
					data.LcsMessengerContact = args.contact;
					UpdateLcsMessengerImage();
				}
			}
		}
		#endregion

		#region WiredRedPresence & Status Events Handlers

		/// <summary>
		/// Subscribed to both ContactStatusChanged and MyStatusChanged. Only WiredRedContact
		/// instances whose login name matches this row's contact are handled. The closing Update
		/// call redraws the whole row and runs the LocalStatus check again, so the handlers stay
		/// detached if the local status is now offline or nostatus.
		/// </summary>
		private void MyPresenceService_ContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if(disposed)
			{
				return;
			}

			if (args.contact == null)
			{
				return;
			}

			if(data == null)
			{
				return;
			}

			//match up roster ID in WR service to item in list
			SyriFen.Presence.WiredRedService.WiredRedContact wiredRedContact = args.contact as SyriFen.Presence.WiredRedService.WiredRedContact;

			if (wiredRedContact == null)
			{
				return;
			}

			IWiredRedContact wrc = data.WiredRedContact;

			if (wrc == null)
				return;

			if (wiredRedContact.LoginName == wrc.LoginName)
			{
				UpdateAdvisoryMessageOnGui(wiredRedContact);
				UpdateTelephonyPresenceIcon(wiredRedContact);
				UpdateComputerPresenceIcon(wiredRedContact);

				expandablePanelOfIcons1.Reposition();
                if (data!=null)
                   Update(data);
			}
		}


		/// <summary>
		/// Null when the row has no data or no WiredRed contact.
		/// </summary>
		public string PresenceContactLoginName
		{
			get
			{
				if (data != null && data.WiredRedContact != null)
				{
					return data.WiredRedContact.LoginName;
				}

				return null;
			}
		}
		#endregion

		#region Misc Event Handlers

		/// <summary>
		/// Any added contact, related to this row or not, triggers a full re-match. A null data is
		/// handled inside GetMessengerContacts, which then just clears the icons.
		/// </summary>
		private void MsnMessengerService_ContactAdded(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if(disposed)
			{
				return;
			}

			if (args.contact == null)
			{
				return;
			}
			
			GetMessengerContacts();
		}

		/// <summary>
		/// On a matching removal it re-matches rather than clearing, so another contact can take
		/// the removed one's place. The status handler is dropped only if a match was removed and
		/// neither provider now matches. Example: MSN is removed, nothing re-matches and LCS is
		/// already null, so it unsubscribes.
		/// </summary>
		private void MsnMessengerService_ContactRemoved(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if(disposed)
			{
				return;
			}

			if (args.contact == null)
			{
				return;
			}

			if(data == null)
			{
				return;
			}

			bool matched = false;

			switch (args.contact.PresenceProvider)
			{
				case PresenceProvider.MSN:
					if (data.MsnMessengerContact == null)
					{
						return;
					}

					if (data.MsnMessengerContact.LoginName == args.contact.LoginName)
					{
						data.MsnMessengerContact = MsnMessengerService.MatchMessengerContact(data.Contact, PresenceProvider.MSN);

						matched = true;

						UpdateMsnMessengerImage();
					}
					break;

				case PresenceProvider.LCS:
				{
					if (data.LcsMessengerContact == null)
					{
						return;
					}
					
					if (data.LcsMessengerContact.LoginName == args.contact.LoginName)
					{
						data.LcsMessengerContact = MsnMessengerService.MatchMessengerContact(data.Contact, PresenceProvider.LCS);

						matched = true;

						UpdateLcsMessengerImage();
					}
				}
					break;
			}
			
			if (matched	&& data.MsnMessengerContact == null && data.LcsMessengerContact == null)
			{
				MsnMessengerService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(OnMessengerContactStatusChanged);
			}

		}
 
		#endregion

	}
}
