/*
 * Draws one participant of the communication window as a list row: a bold label, then a strip of
 * icons for call status, computer presence, LCS and MSN messenger presence and, when that feature
 * is enabled, knowledge management. Update takes an IRowData whose Data is a CommRowData and fills
 * in the label and the status image. It then matches the resolved contact again against the
 * messenger and presence services and refreshes each icon, and every refresh ends in Reposition,
 * which resizes the label. Event subscriptions follow the matched contacts and are removed in
 * Dispose. Double-clicks, file drops and CopyOrAddToGroup pass their work to the action list or
 * the contact service.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.MSN;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Services;
using ActionListService = SyriFen.Framework.ActionListService;
using SyriFen.YA3;
using App = SyriFen.Framework.App;

namespace SyriFen.YA3.CommunicationWindow
{
	public class ParticipantRow : SyriFen.Controls.ListViewControl.RowControlBase
	{
		#region Fields

		/// <summary>
		/// Set first thing in Dispose; after that the public properties throw
		/// ObjectDisposedException and the service event handlers return without touching the
		/// controls.
		/// </summary>
		private		bool		disposed	= false;

		private		SyriFen.Controls.RichLabelControl		infoLabel;

		/// <summary>
		/// Raised with this row as sender when the mouse is released over the label;
		/// OnInfoLabelMouseUp forwards the label's own MouseUp to it.
		/// </summary>
		public		MouseEventHandler		LabelMouseUp;

		private		SyriFen.Controls.ExpandablePanelOfIcons expandablePanelOfIcons1;

		/// <summary>
		/// Works like LabelMouseUp, but for the status icon box.
		/// </summary>
		public		MouseEventHandler		StatusIconMouseUp;


		static			IMSNMessengerService		msnMessengerService;
		/// <summary>
		/// Looked up on first read and cached in a static field, so all rows share one lookup; a
		/// null result stays uncached and the next read tries the lookup again.
		/// </summary>
		internal static IMSNMessengerService		MsnMessengerService
												{
													get
													{
														if(null == msnMessengerService)
														{
															msnMessengerService = (IMSNMessengerService) App.ServiceRegistry.Lookup(typeof(MSNMessengerService).FullName);
														}
														return msnMessengerService;
													}
												}

		/// <summary>
		/// These are static, so one lookup serves every row; the constructor fills each one only
		/// while it is still null.
		/// </summary>
		static			WiredRedService			MyWiredRedService;
		static			PresenceService			MyPresenceService;
		static			ActionListService		MyActionListSvc;

		/// <summary>
		/// Set only while the presence service reports the selected contact as subscribed; while it
		/// is non-null the row listens to the presence service's ContactStatusChanged.
		/// </summary>
		IWiredRedContact			wiredRedContact;
		/// <summary>
		/// While msnContact or lcsContact is non-null, the row listens to the messenger service's
		/// ContactStatusChanged; UpdateMessengerInfo and the removal handler keep the two in step.
		/// </summary>
		IPresenceContact			msnContact;
		IPresenceContact			lcsContact;

		readonly	PictureBox					statusIconBox;
		readonly	PictureBox					msnPresenceIconBox;
		readonly	PictureBox					lcsPresenceIconBox;
		readonly	PictureBox					computerPresenceIconBox;

		private SyriFen.Controls.MirrorablePanel panel1;

		/// <summary>
		/// Created only when the KnowledgeManagement feature is enabled, and null otherwise;
		/// UpdateKnowledgeManagement returns early in that case, so it never touches the null box.
		/// </summary>
		readonly	PictureBox					knowledgeManagementIconBox;

		/// <summary>
		/// Unlike the static services, this is an instance field, so every row does its own
		/// registry lookup in the constructor.
		/// </summary>
		readonly	ContactsService				contactService;


		#endregion


		#region Constructor...

		/// <summary>
		/// Class constructor
		/// </summary>
		public ParticipantRow()
		{
			// constructs the visual control
			InitializeComponent();
			
			// set the proper fonts
			this.infoLabel.Font = AppFonts.BoldTextFont;
			this.Font			= AppFonts.TextFont;
			
			// Get the service we need to make a call up the service Registry
			if(null == contactService)
			{
				contactService = (ContactsService) App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
				if(null == contactService)
				{
					throw new ApplicationException("Lookup of ContactService service failed");
				}
			}


			// Get our MSN messenger service
			if(null == MsnMessengerService)
			{
				// Reading the property runs the lazy lookup, so this check both resolves and
				// validates the shared messenger service.
				throw new ApplicationException("Lookup of MSN Messenger service failed");
			}

			// Get our WiredRed service
			if(null == MyWiredRedService)
			{
				WiredRedClientService wiredRedService = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
				if(null == wiredRedService)
				{
					throw new ApplicationException("Lookup of presence service failed");
				}
				// Only the inner service is cached; the client wrapper returned by the registry is
				// not kept.
				MyWiredRedService = wiredRedService.WiredRedService;
			}


			// Get our Presence service
			if(null == MyPresenceService)
			{
				MyPresenceService = (PresenceService)App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);
			}


			// Get our ActionList service
			if(null == MyActionListSvc)
			{
				MyActionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				if(null == MyActionListSvc)
				{
					throw new ApplicationException("Lookup of Action List Service failed");
				}
			}

			// Hook up our event handlers
			if(null != MsnMessengerService)
			{
				// Added and removed events are subscribed for the row's whole life, whatever
				// contact it shows; Dispose removes them.
				MsnMessengerService.ContactAdded			+= new StatusChangeHandler(OnMsnMessengerServiceContactAdded);
				MsnMessengerService.ContactRemoved			+= new StatusChangeHandler(OnMsnMessengerServiceContactRemoved);
			}

			// create some status icons
			statusIconBox = expandablePanelOfIcons1.AddIcon();
			statusIconBox.MouseUp		+= new MouseEventHandler(OnStatusIconMouseUp);

			computerPresenceIconBox = expandablePanelOfIcons1.AddIcon();
			computerPresenceIconBox.DoubleClick += new EventHandler(OnComputerPresenceIconBoxDoubleClick);

			lcsPresenceIconBox = expandablePanelOfIcons1.AddIcon();
			lcsPresenceIconBox.DoubleClick		+= new EventHandler(OnLcsPresenceIconBoxDoubleClick);

			msnPresenceIconBox = expandablePanelOfIcons1.AddIcon();
			msnPresenceIconBox.DoubleClick		+= new EventHandler(OnMsnPresenceIconBoxDoubleClick);

			// The knowledge-management icon is added last, and only when the feature is enabled.
			if(App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
			{
				knowledgeManagementIconBox = expandablePanelOfIcons1.AddIcon();
				knowledgeManagementIconBox.DoubleClick	+= new EventHandler(OnKnowledgeManagementIconBoxDoubleClick);
			}

			// Calls the base class implementation directly, not this class's override.
			base.OnStockPaintObjectsChanged();
		}

		#endregion

		#region Methods...

		/// <summary>
		/// Gets/Sets the "status" bar icon.
		/// </summary>
		public Image StatusIcon
		{
			get 
			{ 
				if (disposed)
					throw new ObjectDisposedException(Name);

				return this.statusIconBox.Image; 
			}
			set
			{ 
				if (disposed)
					throw new ObjectDisposedException(Name);

				// The incoming image goes through the palette's ReplaceColor before it is shown,
				// so the getter returns that result, not the value that was set.
				this.statusIconBox.Image = AppColors.FlatControl.ReplaceColor(value);
				Invalidate();
			}
		}

		public string Label
		{
			get 
			{ 
				if (disposed)
					throw new ObjectDisposedException(Name);

				return infoLabel.Text; 
			}
			set
			{ 
				if (disposed)
					throw new ObjectDisposedException(Name);

				// Null becomes an empty string before it reaches the label.
				if (value == null)
					value = "";

				infoLabel.Text = value; 
			}
		}

		public Control LabelControl
		{
			get 
			{ 
				if (disposed)
					throw new ObjectDisposedException(Name);

				return infoLabel; 
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Marked before any cleanup, so service events that arrive during or after
				// disposal are ignored.
				disposed = true;
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
					
					if(null != MyPresenceService)
					{
						MyPresenceService.ContactStatusChanged -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
					}

					// The messenger status subscription exists only while a messenger contact is
					// matched, so it is removed under that same condition.
					if(null != this.msnContact || null != lcsContact)
					{ 
						MsnMessengerService.ContactStatusChanged -= new StatusChangeHandler(OnMsnMessengerServiceContactStatusChanged);
					}
					
					if(null != MsnMessengerService)
					{
						MsnMessengerService.ContactAdded		 -= new StatusChangeHandler(OnMsnMessengerServiceContactAdded);
						MsnMessengerService.ContactRemoved		 -= new StatusChangeHandler(OnMsnMessengerServiceContactRemoved);
					}

					if(null != this.statusIconBox)
					{
						this.statusIconBox.Image = null;
					}
					
					if(null != this.lcsPresenceIconBox)
					{
						this.lcsPresenceIconBox.Image = null;
					}

					if(null != this.msnPresenceIconBox)
					{
						this.msnPresenceIconBox.Image = null;
					}

					if(null != this.computerPresenceIconBox)
					{
						this.computerPresenceIconBox.Image = null;
					}

					if(null != this.knowledgeManagementIconBox)
					{
						this.knowledgeManagementIconBox.Image = null;
					}


				}
			}
			finally
			{
				// Placed in finally so the base disposal runs even if one of the unsubscriptions
				// throws.
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// Method called at construction to reset fonts
		/// </summary>
		private void InitializeComponent()
		{
			this.infoLabel = new SyriFen.Controls.RichLabelControl();
			this.expandablePanelOfIcons1 = new SyriFen.Controls.ExpandablePanelOfIcons();
			this.panel1 = new SyriFen.Controls.MirrorablePanel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// infoLabel
			// 
			this.infoLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.infoLabel.Location = new Point(0, 0);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new Size(232, 19);
			this.infoLabel.TabIndex = 1;
			this.infoLabel.MouseUp += new MouseEventHandler(this.OnInfoLabelMouseUp);
			// 
			// expandablePanelOfIcons1
			// 
			this.expandablePanelOfIcons1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.expandablePanelOfIcons1.Location = new Point(235, 1);
			this.expandablePanelOfIcons1.Name = "expandablePanelOfIcons1";
			this.expandablePanelOfIcons1.Size = new Size(16, 16);
			this.expandablePanelOfIcons1.TabIndex = 2;
			// 
			// panel1
			// 
			this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel1.Controls.Add(this.infoLabel);
			this.panel1.Controls.Add(this.expandablePanelOfIcons1);
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(252, 19);
			this.panel1.TabIndex = 3;
			// 
			// ParticipantRow
			// 
			this.AllowDrop = true;
			this.Controls.Add(this.panel1);
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ParticipantRow";
			this.Size = new Size(252, 19);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Accepts only file drops, shown as a copy, and only when the row has a WiredRed contact
		/// that is online and chat-enabled and the service's chat feature is on; every other case
		/// shows None.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			if(null != this.wiredRedContact && MyWiredRedService.ChatFeatureEnabled && this.wiredRedContact.IsOnline && this.wiredRedContact.ChatEnabled)
			{
				if(e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					e.Effect = DragDropEffects.Copy;
					// This return skips base.OnDragEnter, so the base method runs only when the
					// drop is refused.
					return;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}

			base.OnDragEnter (e);
		}
		
		protected override void OnDragDrop(DragEventArgs e)
		{
			// Checks the same conditions as OnDragEnter again, because the presence handler can
			// replace the contact between the enter and the drop.
			if(null != this.wiredRedContact && this.wiredRedContact.IsOnline && this.wiredRedContact.ChatEnabled && MyWiredRedService.ChatFeatureEnabled && e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);

				// The action receives three arguments: null, the single contact in an array, and
				// the dropped file paths.
				MyActionListSvc.ExecuteAction("DoFileTransfer", this, new object[]{	null,
																					new IWiredRedContact[]{this.wiredRedContact}, 
																					filenames});
			}

			base.OnDragDrop (e);
		}
		
		/// <summary>
		/// Fills the whole client area with the palette's base colour and does not call the base
		/// method.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Graphics g	= e.Graphics;
			g.FillRectangle( AppColors.FlatControl.Basis.SolidBrush, this.ClientRectangle);
		}
		
		
		[OneWay]
		protected override void OnStockPaintObjectsChanged()
		{
			// Reads the base colour again and also invalidates child controls, so the label and
			// the icons repaint with it.
			BackColor	= AppColors.FlatControl.Basis.Color;
			Invalidate(true);
		}

		private void OnInfoLabelMouseUp(object sender, MouseEventArgs e)
		{
			if(null != LabelMouseUp)
			{
				LabelMouseUp(this, e);
			}
		}

		private void OnStatusIconMouseUp(object sender, MouseEventArgs e)
		{
			if(null != StatusIconMouseUp)
			{
				StatusIconMouseUp(this, e);
			}
		}

		/// <summary>
		/// Updates the row with data from the provided object.
		/// </summary>
		/// <param name="row">
		/// Source data for the row's display.
		/// </param>
		public override void Update(IRowData row)
		{
			// Stored before the branches because each Update helper reads this.rowData instead of
			// taking a parameter.
			this.rowData = row;
			// With no row data, the label and status icon are cleared, and each helper, finding
			// null, drops its contact, its subscription and its icon.
			if(null == this.rowData)
			{
				Label		= "";
				StatusIcon	= null;

				UpdateMessengerInfo();
				UpdateWiredRedInfo();
				UpdateKnowledgeManagement();

				Invalidate();
				return;
			}

			// row.Data is cast without a check, so it must be a non-null CommRowData.
			Label		= ((CommRowData)row.Data).Label;
			StatusIcon	= ((CommRowData)row.Data).StatusIcon;

			UpdateMessengerInfo();
			UpdateWiredRedInfo();
			UpdateKnowledgeManagement();

			// The label does not repaint when its text changes, and it sits in panel1, which Mono's
			// Invalidate(true) does not reach (it repaints only the direct children; Windows all of them).
			infoLabel.Invalidate();
			Invalidate(true);
		}

		
		
		/// <summary>
		/// Rebuilds the messenger state from scratch. It unsubscribes, forgets both contacts,
		/// matches the selected contact again for each provider, writes the matches into the
		/// Result, and subscribes again only if at least one matched, so the handler is never
		/// attached twice.
		/// </summary>
		private void UpdateMessengerInfo()
		{
			// Unintialize the info we have now
			if(null != this.msnContact || null != this.lcsContact)
			{
				MsnMessengerService.ContactStatusChanged -= new StatusChangeHandler(OnMsnMessengerServiceContactStatusChanged);
			}
			
			msnContact		= null;
			lcsContact		= null;

			if(null != this.rowData)
			{
				CommRowData rowData = (CommRowData)this.rowData.Data;
				if(rowData != null && (rowData.ResolvedContact != null && rowData.ResolvedContact.SelectedContact != null))
				{
					msnContact	= MsnMessengerService.MatchMessengerContact(rowData.ResolvedContact.SelectedContact, PresenceProvider.MSN);
					lcsContact	= MsnMessengerService.MatchMessengerContact(rowData.ResolvedContact.SelectedContact, PresenceProvider.LCS);

					// Writes both match results back into the resolution Result, passing null for
					// any provider that did not match.
					rowData.ResolvedContact.SetMessengerContacts(msnContact, lcsContact);
				}
			}

			if(null != msnContact || null != lcsContact)
			{
				MsnMessengerService.ContactStatusChanged += new StatusChangeHandler(OnMsnMessengerServiceContactStatusChanged);
			}

			UpdateMsnMessengerIcon();
			UpdateLcsMessengerIcon();
		}
		
		/// <summary>
		/// Drops any previous contact and subscription. It then tracks the Result's WiredRed
		/// contact only if the presence service reports the selected contact as subscribed, and it
		/// refreshes the computer icon either way.
		/// </summary>
		private void UpdateWiredRedInfo()
		{
			if(null != this.wiredRedContact)
			{
				MyPresenceService.ContactStatusChanged -= new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				this.wiredRedContact = null;
			}

			if(null != this.rowData)
			{
				CommRowData rowData		= (CommRowData)this.rowData.Data;
				bool subscribed			= (rowData.ResolvedContact != null && rowData.ResolvedContact.SelectedContact != null) && MyPresenceService.AreSubscribed(new IContact[]{rowData.ResolvedContact.SelectedContact});
				
				if(subscribed && null == this.wiredRedContact && null != rowData.ResolvedContact.WiredRedContact)
				{
					wiredRedContact = rowData.ResolvedContact.WiredRedContact;
					MyPresenceService.ContactStatusChanged += new StatusChangeHandler(OnMyPresenceServiceContactStatusChanged);
				}
			}

			UpdateComputerPresenceIcon();
		}

		/// <summary>
		/// Shows the status image and tooltip that the messenger service gives for the LCS contact,
		/// or clears both; Reposition then fits the label to the icon strip.
		/// </summary>
		private void UpdateLcsMessengerIcon()
		{
			if(null != this.lcsContact)
			{
				lcsPresenceIconBox.Image = MsnMessengerService.GetStatusImage(lcsContact);
				ToolTips.SetToolTip(lcsPresenceIconBox, MsnMessengerService.GetStatusString(this.lcsContact));
			}
			else
			{
				lcsPresenceIconBox.Image = null;
				ToolTips.ClearToolTip(lcsPresenceIconBox);
			}
			Reposition();
		}
		
		/// <summary>
		/// Works like the LCS icon update, but for the MSN contact, and it also logs the status
		/// being drawn.
		/// </summary>
		private void UpdateMsnMessengerIcon()
		{
			if(null != this.msnContact)
			{
				Log.LogInfo("Commwindow Row", "Getting MSN status image " + this.msnContact.PresenceStatus);
				msnPresenceIconBox.Image = MsnMessengerService.GetStatusImage(this.msnContact);
				ToolTips.SetToolTip(msnPresenceIconBox, MsnMessengerService.GetStatusString(this.msnContact));
			}
			else
			{
				msnPresenceIconBox.Image = null;
				ToolTips.SetToolTip(msnPresenceIconBox, string.Empty);
			}
			Reposition();
		}
		
		/// <summary>
		/// The computer icon is shown only while the WiredRed contact is online; an offline or
		/// absent contact clears it.
		/// </summary>
		private void UpdateComputerPresenceIcon()
		{
			if(null != this.wiredRedContact && this.wiredRedContact.IsOnline)
			{
				computerPresenceIconBox.Image = MyWiredRedService.GetStatusImageOverlay(this.wiredRedContact);
				ToolTips.SetToolTip(computerPresenceIconBox, MyWiredRedService.GetStatusString(this.wiredRedContact));
			}
			else
			{
				computerPresenceIconBox.Image = null;
				ToolTips.SetToolTip(computerPresenceIconBox, string.Empty);
			}
			Reposition();
		}

		/// <summary>
		/// The icon is shown only when resolution picked a single contact; a Result with multiple
		/// matches or with no selected contact clears it.
		/// </summary>
		private void UpdateKnowledgeManagement()
		{
			if(!App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
			{
				return;
			}				
			
			// contact was resolved in the past
			CommRowData rowData = null;
			if(null != this.rowData)
			{
				rowData	= this.rowData.Data as CommRowData;
			}

			if(null != rowData && null != rowData.ResolvedContact && !rowData.ResolvedContact.MultipleMatches && null != rowData.ResolvedContact.SelectedContact)
			{
				// The icon is loaded from an embedded resource on every call and recoloured
				// through the same ReplaceColor as the status icon.
				knowledgeManagementIconBox.Image = AppColors.FlatControl.ReplaceColor(Images.getImage(this.GetType().Assembly, "SyriFen.YA3.Resources.km_icon.ico"));
				ToolTips.SetToolTip(knowledgeManagementIconBox, LocalizationHelper.LoadString("knowledgemanagement", ResourceHelper.GetResourceManager()));
			}
			else
			{
				knowledgeManagementIconBox.Image = null;
				ToolTips.SetToolTip(knowledgeManagementIconBox, string.Empty);
			}
			Reposition();
		}

		/// <summary>
		/// The label gets the row width minus the icon strip and a 4-pixel gap. With the designer's
		/// 252-pixel row and 16-pixel strip this gives 232, the label's designed width. It is
		/// called after every icon change so the label follows the strip's new width.
		/// </summary>
		private void Reposition()
		{
			this.expandablePanelOfIcons1.Reposition();
			this.expandablePanelOfIcons1.Invalidate();

			infoLabel.Width = Width - this.expandablePanelOfIcons1.Width - 4;
		}

		/// <summary>
		/// Ignores events that arrive after disposal, events without a contact, events while no
		/// WiredRed contact is tracked, and events whose contact is not a WiredRedContact instance.
		/// </summary>
		private void OnMyPresenceServiceContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if(this.disposed)
			{
				return;
			}

			if(null == args.contact)
			{
				return;
			}
			
			if(null == this.wiredRedContact)
			{
				return;
			}

			IWiredRedContact	wiredRedStatusChangedContact	= args.contact as WiredRedContact;

			if(wiredRedStatusChangedContact == null)
			{
				return;
			}
				
			// Contacts are matched by login name, and the event's instance replaces the stored
			// one, so later online and chat checks read its state.
			if(wiredRedStatusChangedContact.LoginName == this.wiredRedContact.LoginName)
			{
				this.wiredRedContact	= wiredRedStatusChangedContact;
				UpdateComputerPresenceIcon();
			}
		}

		/// <summary>
		/// Routes by provider: an event updates msnContact or lcsContact only when the login names
		/// match, then redraws that one icon; events from other providers are ignored.
		/// </summary>
		private void OnMsnMessengerServiceContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if(this.disposed)
			{
				return;
			}

			if(null == args.contact)
			{
				return;
			}

			if(args.contact.PresenceProvider == PresenceProvider.MSN)
			{
				if(null == this.msnContact)
				{
					return;
				}
				if(msnContact.LoginName == args.contact.LoginName)
				{
					msnContact	= args.contact;
					UpdateMsnMessengerIcon();
				}
			}
			else if(args.contact.PresenceProvider == PresenceProvider.LCS)
			{
				if(null == lcsContact)
				{
					return;
				}

				if(lcsContact.LoginName == args.contact.LoginName)
				{
					lcsContact	= args.contact;
					UpdateLcsMessengerIcon();
				}
			}
		}

		private void OnMsnPresenceIconBoxDoubleClick(object sender, EventArgs e)
		{
			// Checks the provider again before asking the action list to open a chat with that
			// contact.
			if(this.msnContact != null && this.msnContact.PresenceProvider == PresenceProvider.MSN)
			{
				MyActionListSvc.ExecuteAction("ChatMessengerContact", this, new object[]{this.msnContact});
			}
		}

		private void OnLcsPresenceIconBoxDoubleClick(object sender, EventArgs e)
		{
			if(this.lcsContact != null && this.lcsContact.PresenceProvider == PresenceProvider.LCS)
			{
				MyActionListSvc.ExecuteAction("ChatMessengerContact", this, new object[]{this.lcsContact});
			}
		}

		private void OnComputerPresenceIconBoxDoubleClick(object sender, EventArgs e)
		{
			// Opens the chat session through the WiredRed service directly, not through the action
			// list, and only for an online, chat-enabled contact.
			if(this.wiredRedContact != null && this.wiredRedContact.ChatEnabled && this.wiredRedContact.IsOnline)
			{
				MyWiredRedService.CreateChatSession(new IWiredRedContact[]{this.wiredRedContact});
			}
		}

		private void OnKnowledgeManagementIconBoxDoubleClick(object sender, EventArgs e)
		{
			// Sends the Result's selected contact to the ShowKMWindow action;
			// UpdateKnowledgeManagement gives the icon an image only while such a contact exists.
			CommRowData rowData = this.rowData.Data as CommRowData;
			if(null != rowData)
			{
				MyActionListSvc.ExecuteAction("ShowKMWindow", this, new object[]{rowData.ResolvedContact.SelectedContact});
			}			
		}

		/// <summary>
		/// Puts this row's contact into group. A contact not yet stored is built or reused, made
		/// the Result's only selected contact, and sent with the group to the CreateContact action;
		/// a stored contact is added directly unless the group already holds it.
		/// </summary>
		public void CopyOrAddToGroup(IGroup group)
		{
			if(null == Data)
			{
				return;
			}

			if(null == contactService)
			{
				return;
			}
			
			// obtain the suppressed contact from the contact Manager
			CommRowData rdata	= Data.Data as CommRowData;
			if(null == rdata)
			{
				return;
			}

			IContact contact	= rdata.ResolvedContact.SelectedContact;
			// The new-contact path runs when there is no selected contact, or when its ID is -1
			// and the contact service does not report that ID as existing; every other contact is
			// treated as already stored.
			if(null == contact || (-1 == contact.ID && !contactService.ContactExists(contact.ID)))
			{				
				// comwindow client contacts are suppressed/matched at history call. their
				// resolution result could be null if they are not suppressed

				// comwindow host contacts are not suppressed / not matched at commwindow, but
				// superclient could turn on suppression - preferred by superclient - to 
				// upgrade the processing speed

				if(null == contact)
				{
					// not suppressed, therefore used the data in the row to create a contact,
					contact				= new Contact();
					// A contact built here gets one phone, labelled with the localized phone
					// string and the Result's number.
					contact.Phones		= new Phone[]{new Phone(LocalizationHelper.LoadString("phone", ResourceHelper.GetResourceManager()), rdata.ResolvedContact.Number)};
					
					// The parsed list is read by position: 0 is the first name, 1 the middle name,
					// 2 the last name; an entry that is not a string becomes null.
					ArrayList name		= SyriFen.Text.StringTools.ParseNameToFirstMiddleLast(rdata.ResolvedContact.DisplayName);
					contact.FirstName	= name[0] as string;
					contact.MiddleName	= name[1] as string;
					contact.LastName	= name[2] as string;
					contact.ContactType	= ContactType.Personal;
					contact.Phones[0].ContactType	= ContactType.Personal;
					contact.PIMType		= PIMType.Outlook;
				}

				// to be saved to the contact manger as a new contact
				contact.ID	= -1;

				// reset the type so that the contactcard based contact will be subsequently
				// resolved into suppressed contact
				rdata.ResolvedContact.SetContactType(contact.ContactType);
				// After these calls the Result holds only this contact, and it is selected, so the
				// row's helpers match against it on the next refresh.
				rdata.ResolvedContact.SetContacts(new IContact[]{contact});
				rdata.ResolvedContact.SetSelectedContact(contact);
				
				
				// to create the contact
				MyActionListSvc.ExecuteAction("CreateContact", this, new object[]{contact, group});
			}
			else
			{
				// the contact has existed in the contact manager
				if(ContactType.PIM == contact.ContactType)
				{
					// For a PIM contact, the store is queried by PIM type and foreign key; exactly
					// one hit replaces the contact, while zero or several hits keep the original.
					IContactFilter			filter;
					IContact[]				subContacts;

					filter					= new ContactFilter();
					filter.Contact.ContactType	= ContactType.PIM;
					filter.Contact.PIMType		= contact.PIMType;
					filter.Contact.ForeignKey	= contact.ForeignKey;
					subContacts					= contactService.GetContacts(filter);
					
					// the contactcard based contact could be suppressed by the contact manager when it is saved to the contact manager
					// in such situation, the suppressed contact will be used
					if(subContacts.Length == 1)
					{
						contact					= subContacts[0];
					}
				}
				
				// to verify whether the contact is in the group, to avoid calling AddContactToGroup which is
				// considered very expensive
				bool	exist		= false;
				// Membership is tested with Equals against each contact in the group; a match
				// skips AddContactToGroup.
				foreach(IContact c in contactService.GetContactsInGroup(group))
				{
					if(c.Equals(contact))
					{
						exist		= true;
						break;
					}
				}
				
				if(!exist)
				{
					contactService.AddContactToGroup(contact, group, OperationContext.DontCare);
				}
			}			
		}

		/// <summary>
		/// Any added contact causes a full match again, not only one whose login matches this row,
		/// because the addition may create a match that did not exist before.
		/// </summary>
		private void OnMsnMessengerServiceContactAdded(object sender, StatusChangeEventArgs args)
		{
			if(this.disposed)
			{
				return;
			}

			if(null == args.contact)
			{
				return;
			}

			UpdateMessengerInfo();
		}

		/// <summary>
		/// Acts only on a removal whose login matches the tracked contact of the same provider.
		/// That provider is matched again, the Result is updated and its icon redrawn, while the
		/// other provider's contact is kept.
		/// </summary>
		private void OnMsnMessengerServiceContactRemoved(object sender, StatusChangeEventArgs args)
		{
			if(this.disposed)
			{
				return;
			}

			if(null == args.contact)
			{
				return;
			}

			bool removedText	= false;

			switch(args.contact.PresenceProvider)
			{
				case PresenceProvider.MSN:

					if(null == this.msnContact)
					{
						return;
					}
					if(msnContact.LoginName == args.contact.LoginName)
					{
						CommRowData msnRowData = (CommRowData)this.rowData.Data;
						if(msnRowData != null && (msnRowData.ResolvedContact != null && msnRowData.ResolvedContact.SelectedContact != null))
						{
							msnContact	= MsnMessengerService.MatchMessengerContact(msnRowData.ResolvedContact.SelectedContact, PresenceProvider.MSN);

							msnRowData.ResolvedContact.SetMessengerContacts(msnContact, lcsContact);
						}
						else
						{
							// With no selected contact left to match, the tracked contact is
							// simply cleared.
							msnContact = null;
						}

						removedText	= true;

						UpdateMsnMessengerIcon();
					}

					break;

				case PresenceProvider.LCS:
					
					if(null == lcsContact)
					{
						return;
					}
					
					if(lcsContact.LoginName == args.contact.LoginName)
					{
						CommRowData lcsRowData = (CommRowData)this.rowData.Data;
						if(lcsRowData != null && (lcsRowData.ResolvedContact != null && lcsRowData.ResolvedContact.SelectedContact != null))
						{
							lcsContact	= MsnMessengerService.MatchMessengerContact(lcsRowData.ResolvedContact.SelectedContact, PresenceProvider.LCS);

							lcsRowData.ResolvedContact.SetMessengerContacts(msnContact, lcsContact);
						}
						else
						{
							lcsContact = null;
						}

						removedText	= true;

						UpdateLcsMessengerIcon();
					}

					break;

				default:
					break;
			}

			// removedText records that a tracked contact was handled. For example, an MSN removal
			// with no LCS contact and no new MSN match leaves both contacts null, so the status
			// subscription is dropped, keeping the rule UpdateMessengerInfo follows.
			if(removedText && null == msnContact && null == lcsContact)
			{ 
				MsnMessengerService.ContactStatusChanged -= new StatusChangeHandler(OnMsnMessengerServiceContactStatusChanged);
			}
		}

		#endregion
	}
}
