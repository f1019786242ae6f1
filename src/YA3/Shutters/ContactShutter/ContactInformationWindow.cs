/*
 * Shows and edits one contact's name, company and list of phones, emails and presence accounts in
 * a borderless dialog. SetContactAndViewType loads the contact, or a blank personal one when given
 * null, into two row lists. listRowsData holds every entry, while listRowsDataToDisplay leaves out
 * the accounts of two presence providers and is the list bound to the list controller. Row edits
 * and the Add, Delete and Default buttons keep a default row per info type and refresh the button
 * state. OK validates the rows, rebuilds a contact from them and, if anything changed, writes it
 * into the same contact object and raises ContactCreated. A static window list and a stack of
 * freed IDs give each open window its own store key for its saved location and size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;
using SyriFen.BootStrapper;
using SyriFen.Controls;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3.Services;
using SyriFen.Text;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	[Prerequisite("SyriFen.Framework.StoreService")]
	public class ContactInformationWindow : Form
	{
		/// <summary>
		/// Handed to each list row through SubscribeToMessengerWarning and bound to the
		/// three-argument ShowMessageBox, so rows can raise a message with their own title and
		/// header.
		/// </summary>
		public delegate void MessengerListItemWarning(String title, String header, String errorMessage);

		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private SyriFen.Controls.SideBarControl sideBar;
		private SyriFen.Controls.TitlebarControl titleBar;
		private SyriFen.Controls.ButtonControl cancelButton;
		private SyriFen.Controls.ButtonControl okButton;
		private SyriFen.Controls.TextBoxControl nameTextBox;
		private SyriFen.Controls.ButtonControl addButton;
		private SyriFen.Controls.ButtonControl deleteButton;
		private SyriFen.Controls.ButtonControl defaultButton;
		private System.Windows.Forms.Panel panel1;
		private Controls.ControlOutline controlOutline1;
		private readonly System.ComponentModel.Container components = null;
		private Controls.FlatLabel labelType;
		private Controls.FlatLabel labelDescription;
		private Controls.FlatLabel labelDefault;
		private Controls.FlatLabel labelValue;
		private Controls.ListViewControl.ListViewContainer listView;
		private IconControl pictureBox1;
		private IconControl pictureBox2;
		private Controls.FlatLabel favoriteSymbolLabel;
		private Controls.ListViewControl.ArrayListViewController listController;
		/// <summary>
		/// The contact being edited. It stays null until SetContactAndViewType runs, and
		/// PopulateContact writes accepted changes into this same instance instead of replacing it.
		/// </summary>
		private SyriFen.Contacts.IContact contact = null;
		private ContactSemantics semantics;
		private bool disposed = false;
		/// <summary>
		/// At most one message form is open at a time. While this is non-null, further messages
		/// only bring it to the front and OnActivated passes activation on to it. messageBox_Closed
		/// clears it.
		/// </summary>
		private System.Windows.Forms.Form modalMessageForm;
		private Controls.FlatLabel labelACode;
		/// <summary>
		/// Every row, including the accounts of the two providers that are never shown. Validation
		/// and PopulateContact read this list, so the hidden accounts are written back with the
		/// contact.
		/// </summary>
		private readonly ArrayList listRowsData = new ArrayList();
		/// <summary>
		/// The rows bound to the list controller. Add, Delete, Default and UpdateDefaults work on
		/// this list, so the hidden rows never take part in default selection.
		/// </summary>
		private readonly ArrayList listRowsDataToDisplay = new ArrayList();
		private ViewType sourceView;
		/// <summary>
		/// Set only when SetContactAndViewType receives null. The title then shows the "newcontact"
		/// text, and a settings change does not retitle the window.
		/// </summary>
		private bool newContact = false;
		private readonly StoreService storeService;
		/// <summary>
		/// Placement slot of this window. IDs 0 and 1 use the plain store key, and higher IDs
		/// append their number.
		/// </summary>
		private int window_ID = 0;
		/// <summary>
		/// Both collections are static, so they are shared by every open window of this type.
		/// </summary>
		private static Stack windowStack = new Stack();
		private static ArrayList windowList = new ArrayList();
		private string titleSuffix = string.Empty;

		private SyriFen.Controls.CheckBoxControl nameDisplayCheckBox;
		private ContactInfoWindowSettings settings;
		private readonly ContactDisplaySettingsService displayservice;
		private ContactDisplaySettingsService.ContactDisplaySettings displaysettings;
		private SyriFen.Controls.FlatLabel label2;
		private Controls.TextBoxControl textBoxCompany;
		private ButtonControl buttonEditPIM;
		private Controls.FlatLabel label1;
		private AppSettingsService appsettingsservice;

		public object UserData = null;
		public bool EditMode = false;

		#region Window Management

		/// <summary>
		/// Reuses the most recently freed ID if there is one, otherwise takes the list count after
		/// adding this window. Example: windows A, B and C get 1, 2 and 3; closing B pushes 2, so
		/// the next window opened gets 2 again.
		/// </summary>
		void RegisterWindowForPlacement()
		{
			windowList.Add(this);
			if (windowStack.Count == 0)
				this.window_ID = ContactInformationWindow.windowList.Count;
			else
				this.window_ID = (int)ContactInformationWindow.windowStack.Pop();
		}

		void DeregisterWindowForPlacement()
		{
			windowStack.Push(window_ID);
			windowList.Remove(this);
		}

		/// <summary>
		/// Example: window_ID 3 gives the full type name followed by "3", while ID 1 gives the bare
		/// type name. This matches the suffixed keys that ResetWindowPlacements removes.
		/// </summary>
		private string SettingsName
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder(typeof(ContactInformationWindow).FullName);
				if (window_ID > 1)
					sb.Append(window_ID.ToString());
				return sb.ToString();
			}
		}
		
		/// <summary>
		/// Removes the stored placements with suffix 2, 3 and so on, and stops at the first number
		/// that has no entry. The unsuffixed entry of the first window is kept.
		/// </summary>
		internal static void ResetWindowPlacements()
		{
			StoreService store = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
			int count = 2;
			for (string baseName = typeof(ContactInformationWindow).FullName; store[baseName + count] != null; count++)
				store.Remove(baseName + count);
		}
	

		/// <summary>
		/// The window opened just before this one. It is second from the end because the
		/// constructor registers this window before LoadSettings asks for it. Returns null when
		/// this is the only window.
		/// </summary>
		private static ContactInformationWindow LastWindow
		{
			get
			{
				if (windowList.Count <= 1)
					return null;
				return windowList[windowList.Count - 2] as ContactInformationWindow;
			}
		}

		#endregion

		public SyriFen.Contacts.IContact Contact
		{
			get { return this.contact; }
		}

		public ViewType SourceView
		{
			get { return this.sourceView; }
		}

		public ContactInformationWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must come before LoadSettings, since SettingsName and LastWindow depend on window_ID
			// and on this window being in the list.
			RegisterWindowForPlacement();

			Icon = App.AppIcon;
			nameTextBox.MaxLength = 127;
			textBoxCompany.MaxLength = 255;
			this.MaximumSize = new Size(800, 500);
		
			// Applies the current colors once, then follows later color changes through the
			// subscription.
			OnStockPaintObjectsChanged();
			//subscribe to color changes
			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			this.appsettingsservice = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			this.appsettingsservice.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);

			

			InitializeInfoList();
			// storeService has to be assigned before LoadSettings, which reads stored placement
			// through it.
			storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
			this.displayservice = (ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
			// LoadSettings may itself set Location to cascade the window. The next two lines then
			// apply either the stored values or the new defaults.
			LoadSettings();
			Location = settings.location;
			Size = settings.size;
			Gfx.ForceLocationOnScreen(this, 20);

			//set specific boxes to the desired dimensions based on the space left by the labels.
			int maxLabelWidth = Math.Max(this.label1.PreferredWidth, this.label2.PreferredWidth);
			// Example: label widths 40 and 55 with label1.Left at 10 place both text boxes at 10 +
			// 55 + 8 = 73.
			this.nameTextBox.Left = this.label1.Left + maxLabelWidth + 8;

			this.textBoxCompany.Left = this.nameTextBox.Left;
			
			//we want the nameTextBox and the textBoxCompany to be the same width.
			int w = this.nameDisplayCheckBox.Left - this.nameTextBox.Left - 15;
			
			// Example: with the checkbox at Left 400 and the text box at 73, both boxes become 400
			// - 73 - 15 = 312 pixels wide.
			this.nameTextBox.Size = new Size(w, this.nameTextBox.Height);
			this.textBoxCompany.Size = this.nameTextBox.Size;

			ResizeColumns();
		}

		/// <summary>
		/// Has to be called before the window is used, because contact and semantics stay null
		/// until then. A null argument creates a new Personal contact and marks the window as a new
		/// contact.
		/// </summary>
		public void SetContactAndViewType(IContact theContact, ViewType viewType)
		{

			if (theContact == null)
			{
				newContact = true;
				contact = new SyriFen.Contacts.Contact();
				contact.ContactType = ContactType.Personal;
				semantics = new ContactSemantics(contact);
			}
			else
			{
				contact = theContact;
				semantics = new ContactSemantics(theContact);
			}

			// The title suffix depends on the contact type. Corporate gets its own text, Personal
			// and PIM share one, and any other type gets a generic text.
			ResourceManager m = ResourceHelper.GetResourceManager();
			if (this.contact.ContactType == SyriFen.Contacts.ContactType.Corporate)
				this.titleSuffix = LocalizationHelper.LoadString("corporatecontactinformation", m);
			else if (this.contact.ContactType == SyriFen.Contacts.ContactType.Personal || this.contact.ContactType == SyriFen.Contacts.ContactType.PIM)
				this.titleSuffix = LocalizationHelper.LoadString("personalcontactinformation", m);
			else
				this.titleSuffix = LocalizationHelper.LoadString("contactinformation", m);

			SetTitle();


			// sourceView is set before LoadContactDataIntoList because each row built there copies
			// it.
			sourceView = viewType;


			LoadContactDataIntoList();
		}

		

		private void SetTitle()
		{
			string title;
			if (newContact)
				title = LocalizationHelper.LoadString("newcontact", ResourceHelper.GetResourceManager());
			else
				title = this.displayservice.DisplayName(this.contact);

			// The suffix is passed separately so that only the name part is shortened when the
			// title does not fit.
			title = this.GetDisplayableTitle(title, " - " + titleSuffix);

			this.titleBar.Text = title;
			this.Text = title;
		}

		/// <summary>
		/// Shortens contactName one character at a time until the name plus suffix, with room left
		/// for "...", fits in the title bar minus a 16-pixel margin. The suffix is never shortened.
		/// If the suffix alone is too wide, the name becomes empty.
		/// </summary>
		private string GetDisplayableTitle(string contactName, string suffix)
		{
			using (Graphics g = this.CreateGraphics())
			{
				string title = contactName + suffix;
				int availableWidth = this.titleBar.AvailableTextWidth - 16;
				// A title that already fits within availableWidth is returned unchanged, with no
				// "...".
				int width = StringTools.MeasureAccurateStringWidth(g, title, this.titleBar.Font);
				if (width > availableWidth)
				{
					int suffixLength = StringTools.MeasureAccurateStringWidth(g, "...", this.titleBar.Font);
					// Example: with 200 pixels available and "..." 12 wide, characters are cut
					// from the name until name plus suffix measures at most 188, and then "..." is
					// put between them.
					while (contactName.Length > 0 && StringTools.MeasureAccurateStringWidth(g, title, this.titleBar.Font) > availableWidth - suffixLength)
					{
						contactName = contactName.Substring(0, contactName.Length - 1);
						title = contactName + suffix;
					}

					title = contactName + "..." + suffix;
				}

				return title;
			}
		}

		public ContactDisplaySettingsService.ContactDisplaySettings ContactDisplaySettings
		{
			get { return this.displaysettings; }
		}
		

		
		/// <summary>
		/// Shows an empty corporate contact with only Cancel. OK is hidden and the button strip
		/// moves right by OK's width plus 2 so that Cancel stays where it was. The next load
		/// restores the layout in LoadContactDataIntoList.
		/// </summary>
		public void ClearContact()
		{
			IContact theContact = new Contact();
			theContact.ContactType = ContactType.Corporate;
			this.SetContactAndViewType(theContact, ViewType.Corporate);

			addButton.Enabled = false;
			defaultButton.Enabled = false;
			deleteButton.Enabled = false;

			okButton.Visible = false;
			okButton.Enabled = false;
			this.controlBackground1.Left += this.okButton.Width + 2;

			this.cancelButton.Left = 2;
			this.controlBackground1.Width = this.cancelButton.Width + 4;
			this.cancelButton.Visible = true;
			// Cleared after SetContactAndViewType has loaded settings for the blank contact.
			this.displaysettings = null;
			this.Refresh();
		}

		
		/// <summary>
		/// Hooks the row events before the view is attached. View updates stay disabled until
		/// LoadContactDataIntoList first binds data.
		/// </summary>
		private void InitializeInfoList()
		{
			AttachToInfoList();
			
			listView.RowType = typeof(ContactInformationListItem);

			listController = new Controls.ListViewControl.ArrayListViewController();

			listController.DisableViewUpdates();
			
			listController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;

			listController.TopRow = 0;

			listController.AddView(listView);

		  
		}

		/// <summary>
		/// Rebinds the display rows while view updates are suspended, then sets the editable state
		/// of the fields from the contact type.
		/// </summary>
		void LoadContactDataIntoList()
		{
			listController.DisableViewUpdates();
			LoadContactData();
			listController.RowData = listRowsDataToDisplay;

			listController.EnableViewUpdates();
			listController.UpdateView();


			// Undoes ClearContact's layout. The strip moves back left by OK's width plus 2 and
			// widens to hold both buttons with three 2-pixel gaps (the +6).
			if (okButton.Enabled == false)
			{
				this.controlBackground1.Left -= this.okButton.Width + 2;
				this.controlBackground1.Width = this.cancelButton.Width + this.okButton.Width + 6;

				this.okButton.Left = 2;
				this.cancelButton.Left = this.okButton.Right + 2;
				
				okButton.Visible = true;
				okButton.Enabled = true;
			}


			// Corporate contacts are read-only but keep a disabled checkbox visible. Synchronized
			// contacts hide the checkbox. Other contacts are editable, and the checkbox is checked
			// when the display settings hold a non-empty DisplayName.
			if (contact.ContactType == SyriFen.Contacts.ContactType.Corporate)
			{
				nameTextBox.Enabled = false;
				this.textBoxCompany.Enabled = false;
				this.nameDisplayCheckBox.Enabled = false;
				this.nameDisplayCheckBox.Visible = true;
			}
			else if (semantics.IsSynchronized)
			{
				nameTextBox.Enabled = false;
				this.textBoxCompany.Enabled = false;
				this.nameDisplayCheckBox.Enabled = false;
				this.nameDisplayCheckBox.Visible = false;
			}
			else
			{
				nameTextBox.Enabled = true;
				this.textBoxCompany.Enabled = true;
				this.nameDisplayCheckBox.Enabled = true;
				this.nameDisplayCheckBox.Checked = this.displaysettings.DisplayName != string.Empty;
				this.nameDisplayCheckBox.Visible = true;
			}

			UpdateButtonState();
		}

		void AttachToInfoList()
		{
			listView.RowAdded += new Controls.ListViewControl.ListViewRowEventHandler(InfoListRowAddedHandler);
			listView.RowRemoved += new Controls.ListViewControl.ListViewRowEventHandler(InfoListRowRemovedHandler);
		}

		void DetachFromInfoList()
		{
			listView.RowAdded -= new Controls.ListViewControl.ListViewRowEventHandler(InfoListRowAddedHandler);
			listView.RowRemoved -= new Controls.ListViewControl.ListViewRowEventHandler(InfoListRowRemovedHandler);
		}

		/// <summary>
		/// Runs for each row control the list creates. It wires click, message and data-change
		/// handling, so edits in a row flow back into UpdateDefaults and the button state.
		/// </summary>
		void InfoListRowAddedHandler(Object sender, SyriFen.Controls.ListViewControl.ListViewRowEventArgs e)
		{
			ContactInformationListItem listItem = e.RowControl.Control as ContactInformationListItem;
			if (listItem != null)
			{
				listItem.Click += new System.EventHandler(OnInfoListItemClick);
				listItem.SubscribeToMessengerWarning(new MessengerListItemWarning(ShowMessageBox));
				listItem.DataChanged += new System.EventHandler(this.ContactInformationWindow_DataChanged);
				listItem.TabStop = true;
			}
		}

		/// <summary>
		/// Unhooks the click and data-change handlers wired in InfoListRowAddedHandler.
		/// </summary>
		void InfoListRowRemovedHandler(Object sender, SyriFen.Controls.ListViewControl.ListViewRowEventArgs e)
		{
			e.RowControl.Control.Click -= new System.EventHandler(OnInfoListItemClick);
			ContactInformationListItem listItem = e.RowControl.Control as ContactInformationListItem;
			if (listItem != null)
			{
				listItem.DataChanged -= new System.EventHandler(this.ContactInformationWindow_DataChanged);
			}
		}


		/// <summary>
		/// Selection is single-select, so only the first selected row matters. Returns null when
		/// nothing is selected or the row is not a contact row.
		/// </summary>
		private ContactInformationListData GetSelectedRowData()
		{
			List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = listController.GetSelectedRows();
			if (selectedRows.Count <= 0)
				return null;

			return selectedRows[0] as ContactInformationListData;
		}

			
		/// <summary>
		/// False in the Corporate view, and also while any row has an empty label or value, so only
		/// one unfinished row can exist at a time.
		/// </summary>
		private bool EnableAddButton()
		{

			if (sourceView == ViewType.Corporate)
				return false;

			foreach (SyriFen.Controls.ListViewControl.IRowData row in listController.RowData)
			{
				ContactInformationListData data = row.Data as ContactInformationListData;
				if (data != null && (data.Label.Length == 0 || data.Value.Length == 0))
					return false;
			} 

			return true;
		}
		
		/// <summary>
		/// Rows whose semantics are static cannot be deleted.
		/// </summary>
		private bool EnableDeleteButton()
		{
			ContactInformationListData data = GetSelectedRowData();
			return data != null && !data.Semantics.IsStatic;
		}
			
		/// <summary>
		/// A selected row can be made default only if it has a label and is not already the
		/// default.
		/// </summary>
		private bool EnableDefaultButton()
		{
			ContactInformationListData data = GetSelectedRowData();
			if (data != null && !data.IsDefault && data.Label.Length != 0)
				return true;
			return false;
		}

		private bool EnableEditPIMButton()
		{
			return this.semantics.IsSynchronized;
		}

		/// <summary>
		/// The Edit PIM button is shown only when it is enabled, which happens only for
		/// synchronized contacts.
		/// </summary>
		private void UpdateButtonState()
		{
			deleteButton.Enabled = EnableDeleteButton();
			defaultButton.Enabled = EnableDefaultButton();
			addButton.Enabled = EnableAddButton();
			this.buttonEditPIM.Enabled = EnableEditPIMButton();
			this.buttonEditPIM.Visible = this.buttonEditPIM.Enabled;

			deleteButton.Invalidate();
			defaultButton.Invalidate();
			addButton.Invalidate();
			buttonEditPIM.Invalidate();
		}

		/// <summary>
		/// Uses the fixed "contactdetailserror" title and header. If a message form is already
		/// open, no second one is created and the existing form is brought to the front.
		/// </summary>
		private void ShowMessageBox(String errorResource)
		{
			if (modalMessageForm == null)
			{
				modalMessageForm = MessageHelper.ShowMessage("contactdetailserror", "contactdetailserror", errorResource, "", ResourceHelper.GetResourceManager());
				modalMessageForm.Closed += new System.EventHandler(messageBox_Closed);
			}

			modalMessageForm.BringToFront();
		}

		private void ShowMessageBox(String titleMessage, String headerMessage, String errorResource)
		{
			if (modalMessageForm == null)
			{
				modalMessageForm = MessageHelper.ShowMessage(titleMessage, headerMessage, errorResource, "", ResourceHelper.GetResourceManager());
				modalMessageForm.Closed += new System.EventHandler(messageBox_Closed);
			}

			modalMessageForm.BringToFront();
		}

		private void messageBox_Closed(Object sender, System.EventArgs e)
		{
			if (modalMessageForm != null)
			{
				modalMessageForm.Closed -= new System.EventHandler(messageBox_Closed);
			}
			modalMessageForm = null;
		}

		/// <summary>
		/// Splits the space between labelDescription.Left and labelACode.Left into two equal
		/// columns with 2-pixel gaps. Example: with Left values 10 and 312, the total is 300, each
		/// column is 149, and labelValue starts at 161.
		/// </summary>
		private void ResizeColumns()
		{
			int totalWidth = (labelACode.Left - labelDescription.Left) - 2;
			int newWidth = (totalWidth - 2) / 2;

			labelDescription.Width = newWidth;
			labelValue.Left = labelDescription.Right + 2;
			labelValue.Width = newWidth;
		}

		/// <summary>
		/// Rebuilds both row lists from the contact and refreshes the name, the company and the
		/// cached display settings. Phones, emails and presence accounts become typed rows, and
		/// both lists are sorted at the end.
		/// </summary>
		private void LoadContactData()
		{
			listRowsData.Clear();
			listRowsDataToDisplay.Clear();
			
			this.nameTextBox.Text = this.displayservice.DisplayName(this.contact);
			this.textBoxCompany.Text = this.contact.CompanyName;

			this.displaysettings = this.displayservice.GetSettings(this.contact);

		
			for (int i = 0; i < contact.Phones.Length; i ++)
			{
				String label = contact.Phones[i].Label;
				bool defaultItem = contact.DefaultPhone == contact.Phones[i];

				// When the contact stores no default phone, the first phone is shown as the
				// default. Emails follow the same rule below.
				if ((contact.DefaultPhone == null) && (i == 0))
				{
					defaultItem = true;
				}

				// write out the first account code
				String accountcode = "";
				// Only the first account code of a phone is shown in its row.
				if ((contact.Phones[i].AccountCodes != null) && (contact.Phones[i].AccountCodes.Length > 0))
					accountcode = contact.Phones[i].AccountCodes[0].Number;

				ContactInformationListData data = new ContactInformationListData(label.Trim(), contact.Phones[i].Number, defaultItem, ContactInfoType.Phone, contact.Phones[i].ContactType, contact.PIMType, contact.Phones[i].Favorite, accountcode, semantics);
				data.SourceView = this.sourceView;

				listRowsData.Add(data);
				listRowsDataToDisplay.Add(data);
			}

			for (int i = 0; i < contact.Emails.Length; i++)
			{
				String label = contact.Emails[i].Label;
				bool defaultItem = contact.DefaultEmail == contact.Emails[i];

				if ((contact.DefaultEmail == null) && (i == 0))
				{
					defaultItem = true;
				}

				ContactInformationListData data = new ContactInformationListData(label.Trim(), contact.Emails[i].Email, defaultItem, ContactInfoType.Email, contact.Emails[i].ContactType, contact.PIMType, contact.Emails[i].Favorite, this.semantics);
				data.SourceView = this.sourceView;

				listRowsData.Add(data);
				listRowsDataToDisplay.Add(data);
			}

			// Records the providers that have already received an implicit default. The first
			// account of each provider without a stored default becomes its default. Example: two
			// accounts of one provider, with none stored as default, leave only the first marked.
			ArrayList listitemswithdefault = new ArrayList(4);
			foreach (IPresenceContact pc in contact.Messengers)
			{
				string label = pc.Label;

				//default the label to be the service type if no label is given.
				if (label.Length < 1)
					label = pc.PresenceProvider.ToString();

				bool isDefaultPresenceContactForProvider = (contact.GetDefaultMessenger(pc.PresenceProvider) == pc);

				//if the user has not defaulted a contact in the list for a given provider, set the first contact as the default.
				if ((contact.GetDefaultMessenger(pc.PresenceProvider) == null) && (!listitemswithdefault.Contains(pc.PresenceProvider)))
				{
					isDefaultPresenceContactForProvider = true;
					listitemswithdefault.Add(pc.PresenceProvider);
				}

				ContactInformationListData data = new ContactInformationListData(label.Trim(), pc.LoginName, isDefaultPresenceContactForProvider, GetContactInfoType(pc.PresenceProvider), pc.ContactType, contact.PIMType, pc.Favorite, pc.PresenceProvider, semantics);
				data.SourceView = this.sourceView;

				// Keeps the original objects for these two providers so that PopulateContact can
				// write them back unchanged rather than rebuilding them.
				if (pc.PresenceProvider == SyriFen.Contacts.PresenceProvider.WiredRed)
					data.originalWRContact = pc;
				else if (pc.PresenceProvider == SyriFen.Contacts.PresenceProvider.Collaboration)
					data.originalCollabContact = pc;

				listRowsData.Add(data);

				//we don't want to show some providers like WR
				if ((pc.PresenceProvider != SyriFen.Contacts.PresenceProvider.WiredRed) && (pc.PresenceProvider != SyriFen.Contacts.PresenceProvider.Collaboration))
					listRowsDataToDisplay.Add(data);
			}

			listRowsData.Sort();
			listRowsDataToDisplay.Sort();
		}

		/// <summary>
		/// Calls Update(null) on every existing row control and clears the selection. Then it
		/// checks the rows in listRowsData, skipping the two hidden providers. The first failing
		/// row is selected, a message is shown and false is returned.
		/// </summary>
		bool ValidateContact()
		{
			ContactInformationListData data;

			for (int dataIndex = 0; dataIndex < listRowsData.Count; dataIndex++)
			{
				data = listRowsData[dataIndex] as ContactInformationListData;
				if (listView.GetRowControl(data) != null)
					listView.GetRowControl(data).Update(null);
			}
				
			listController.ClearSelected();

			for (int i = 0; i < listRowsData.Count; i ++)
			{
				data = listRowsData[i] as ContactInformationListData;
				if (data.PresenceProvider != PresenceProvider.Collaboration && data.PresenceProvider != PresenceProvider.WiredRed)
				{

					// Rows of any type fail when the label is empty but the value is not, or when
					// an account code is present and either the label or the value is empty.
					// Non-corporate rows also fail when a label has no value. Example: label
					// "Work" with an empty value shows "emptyvaluefordescription%%Work". A row
					// with everything empty passes, and PopulateContact drops it.
					if ((data.ContactType == ContactType.Corporate && (data.Label.Length == 0 && data.Value.Length > 0 || data.AccountCode.Length > 0 && (data.Label.Length == 0 || data.Value.Length == 0)))
						|| (data.ContactType != ContactType.Corporate && ((data.Label.Length == 0 && data.Value.Length > 0 || data.AccountCode.Length > 0 && (data.Label.Length == 0 || data.Value.Length == 0)) || data.Label.Length > 0 && data.Value.Length == 0)))
					{
						listController.Select(listRowsData[i] as SyriFen.Controls.ListViewControl.IRowData);
						if (data.Label.Length == 0)
						{
							if (data.Value.Length > 0)
								ShowMessageBox("emptydescriptionforvalue%%" + data.Value);
							else
								ShowMessageBox("emptydescription");
						}
						else if (data.Label.Length > 0)
						{
							ShowMessageBox("emptyvaluefordescription%%" + data.Label);
						}
						else
						{
							ShowMessageBox("emptyvalue");
						}
						listView.UpdateView();
						return false;
					}
				}

			}

			return true;
		}

		/// <summary>
		/// Uses stored placement for this window's key. Without one, the first window is centred,
		/// and any later window is placed 25 pixels right of and below the previous window, with a
		/// default size of 592 by 328.
		/// </summary>
		void LoadSettings()
		{
			if (storeService != null)
				settings = (ContactInfoWindowSettings)storeService[this.SettingsName];

			if (settings == null)
			{
				settings = new ContactInfoWindowSettings();

				if (LastWindow == null)
				{
					StartPosition = FormStartPosition.CenterScreen;
				}
				else
				{
					StartPosition = FormStartPosition.Manual;
					Point loc = LastWindow.Location;
					loc.X += 25;
					loc.Y += 25;
					Location = loc;
				}
				settings.location = Location;
				settings.size = new Size(592, 328);
			}
		}

		/// <summary>
		/// Only LCS maps to Communicator. Every other provider maps to Messenger.
		/// </summary>
		static ContactInfoType GetContactInfoType(SyriFen.Contacts.PresenceProvider presenceProvider)
		{

			switch (presenceProvider)
			{
				case PresenceProvider.LCS:
					return ContactInfoType.Communicator;
				default:
					return ContactInfoType.Messenger;
			}
		}

		/// <summary>
		/// Builds a fresh contact from listRowsData and compares it with the current one. When
		/// nothing differs, the contact already exists (ID not -1) and the display settings are
		/// unchanged, it returns without raising ContactCreated. Otherwise it copies names, company
		/// and the entry lists onto this.contact and raises the event.
		/// </summary>
		void PopulateContact()
		{

			ContactInformationListData data;

			IPhone defaultPhone = null;
			IEmail defaultEmail = null;
			Hashtable defaultPresenceContactList = new Hashtable();
			ArrayList phoneList = new ArrayList();
			ArrayList emailList = new ArrayList();
			ArrayList presenceContactList = new ArrayList();

			for (int i = 0; i < listRowsData.Count; i ++)
			{
				data = listRowsData[i] as ContactInformationListData;

				//when the contact is not a corporate contact, we only write out rows that have both a description and a value
				if (data.ContactType != SyriFen.Contacts.ContactType.Corporate)
				{
					if (data.Label.Trim().Length == 0 || data.Value.Trim().Length == 0)
						continue;
				}
				else
				{
					//corporate rows need a description, except for Collab rows
					if (data.PresenceProvider != PresenceProvider.Collaboration && data.Label.Trim().Length == 0)
						continue;
				}

						
				if (data.Type == ContactInfoType.Phone)
				{
					IPhone phone = new SyriFen.Contacts.Phone(data.Label.Trim(), data.Value.Trim());
					phone.ContactType = data.ContactType;

					if (data.AccountCode.Length > 0)
					{
						if (phone.AccountCodes == null || phone.AccountCodes.Length == 0)
						{
							// The account code stored in the row itself gets a leading '^' when it
							// lacks one, so "123" becomes "^123".
							if (data.AccountCode.IndexOf('^') != 0)
								data.AccountCode = '^' + data.AccountCode;  // add the required carrots

							IAccountCode acode = new SyriFen.Contacts.AccountCode(data.AccountCode);
							phone.AccountCodes = new SyriFen.Contacts.IAccountCode[] { acode };
						}
					}
					else
					{
						if (phone.AccountCodes == null)
						{
							phone.AccountCodes = new SyriFen.Contacts.IAccountCode[0];
						}
					}

					if (data.IsFavorite)
						phone.Favorite = true;
					phoneList.Add(phone);
					if (data.IsDefault)
						defaultPhone = phone;
					

				}

				if (data.Type == ContactInfoType.Email)
				{
					SyriFen.Contacts.IEmail email = new SyriFen.Contacts.Email(data.Label.Trim(), data.Value.Trim());
					email.ContactType = data.ContactType;
					
					if (data.IsFavorite)
						email.Favorite = true;
					emailList.Add(email);
					
					if (data.IsDefault)
						defaultEmail = email;
				}
						
				// Within the Messenger type, MSN rows are rebuilt from the row text, and the two
				// hidden providers reuse the objects saved in LoadContactData.
				if (data.Type == ContactInfoType.Messenger)
				{
					if (data.PresenceProvider == PresenceProvider.MSN)
					{
						IPresenceContact pc = new SyriFen.Contacts.PresenceContactBase(data.Label.Trim(), data.Value.Trim(), data.PresenceProvider);
						pc.ContactType = data.ContactType;
						if (data.IsFavorite)
							pc.Favorite = true;
						
						presenceContactList.Add(pc);

						if (data.IsDefault)
						{
							defaultPresenceContactList[pc.PresenceProvider] = pc;
						}
					}
					else if (data.PresenceProvider == PresenceProvider.WiredRed)
					{
						presenceContactList.Add(data.originalWRContact);

						if (data.IsDefault)
							defaultPresenceContactList[data.PresenceProvider] = data.originalWRContact;
					}
					else if (data.PresenceProvider == PresenceProvider.Collaboration)
					{
						presenceContactList.Add(data.originalCollabContact);

						if (data.IsDefault)
							defaultPresenceContactList[data.PresenceProvider] = data.originalCollabContact;
					}
				}

				if (data.Type == ContactInfoType.Communicator)
				{
					IPresenceContact pc = new SyriFen.Contacts.PresenceContactBase(data.Label.Trim(), data.Value.Trim(), data.PresenceProvider);
					pc.ContactType = data.ContactType;
					if (data.IsFavorite)
						pc.Favorite = true;
					presenceContactList.Add(pc);

					if (data.IsDefault)
						defaultPresenceContactList[pc.PresenceProvider] = pc;
				}

			}


			// theContact exists only for the equality check. The actual update is applied to
			// this.contact further down.
			SyriFen.Contacts.IContact theContact = new SyriFen.Contacts.Contact();

			//make sure contact ID is copied over.
			theContact.ID = contact.ID;

			//copy over the address collection, because we don't edit it in this dialog.
			theContact.Address = contact.Address;

			//copy over the contact type because we don't edit it
			theContact.ContactType = contact.ContactType;

			//copy over the PIM type because we don't edit it
			theContact.PIMType = contact.PIMType;

			
			//company name
			if (this.textBoxCompany.Enabled)
				theContact.CompanyName = this.textBoxCompany.Text.Trim();
			else
				theContact.CompanyName = this.contact.CompanyName;


			//we need to check the value of the name box, parse the name into its parts, and save it to the contact.
			if (this.nameTextBox.Enabled)
			{
				ArrayList nameList = StringTools.ParseNameToFirstMiddleLast(this.nameTextBox.Text);
				theContact.FirstName = nameList[0] as string;
				theContact.MiddleName = nameList[1] as string;
				theContact.LastName = nameList[2] as string;
			}
			else
			{
				theContact.FirstName = contact.FirstName;
				theContact.MiddleName = contact.MiddleName;
				theContact.LastName = contact.LastName;
			}


			if (phoneList.Count > 0)
			{
				theContact.Phones = (SyriFen.Contacts.IPhone[])phoneList.ToArray(typeof(SyriFen.Contacts.IPhone));
				theContact.DefaultPhone = defaultPhone;
			}
			if (emailList.Count > 0)
			{
				theContact.Emails = (SyriFen.Contacts.IEmail[])emailList.ToArray(typeof(SyriFen.Contacts.IEmail));
				theContact.DefaultEmail = defaultEmail;
			}
			if (presenceContactList.Count > 0)
			{
				theContact.Messengers = (SyriFen.Contacts.IPresenceContact[])presenceContactList.ToArray(typeof(SyriFen.Contacts.IPresenceContact));
				foreach (SyriFen.Contacts.IPresenceContact pc in defaultPresenceContactList.Values)
					theContact.SetDefaultMessenger(pc);
			}

			//check for possible no-op
			if ((contact.ID != -1) && this.contact.Equals(theContact) && this.displaysettings == this.displayservice.GetSettings(this.contact))
				return;


			//if we got here, something needed to be changed so go ahead and re-set all the contact info
			this.contact.FirstName = theContact.FirstName;
			this.contact.MiddleName = theContact.MiddleName;
			this.contact.LastName = theContact.LastName;
			this.contact.CompanyName = theContact.CompanyName;


			//set phones
			this.contact.Phones = null;
			if (phoneList.Count > 0)
			{
				this.contact.Phones = (SyriFen.Contacts.IPhone[])phoneList.ToArray(typeof(SyriFen.Contacts.IPhone));

				// When no row was marked default, the first entry becomes the default.
				if (defaultPhone == null)
					defaultPhone = phoneList[0] as SyriFen.Contacts.IPhone;
				this.contact.DefaultPhone = defaultPhone;
			}


			//set emails
			this.contact.Emails = null;
			if (emailList.Count > 0)
			{
				this.contact.Emails = (SyriFen.Contacts.IEmail[])emailList.ToArray(typeof(SyriFen.Contacts.IEmail));

				if (defaultEmail == null)
					defaultEmail = emailList[0] as SyriFen.Contacts.IEmail;
				this.contact.DefaultEmail = defaultEmail;
			
			}

			//set presence contacts
			this.contact.Messengers = null;
			if (presenceContactList.Count > 0)
			{
				this.contact.Messengers = (SyriFen.Contacts.IPresenceContact[])presenceContactList.ToArray(typeof(SyriFen.Contacts.IPresenceContact));

				// When no presence account is marked default, the first account becomes the
				// default for its own provider only.
				if (defaultPresenceContactList.Count == 0)
				{
					SyriFen.Contacts.IPresenceContact pc = presenceContactList[0] as SyriFen.Contacts.IPresenceContact;
					defaultPresenceContactList.Add(pc.PresenceProvider, pc);
				}
				foreach (SyriFen.Contacts.IPresenceContact pc in defaultPresenceContactList.Values)
				{
					this.contact.SetDefaultMessenger(pc);
				}
			}

			// Raised only when this.contact was actually changed.
			if (ContactCreated != null)
				ContactCreated(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opens the "Details.html" help page through the action list service, if that service is
		/// registered.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (disposed)
				return;

			ActionListService actionSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionSvc != null)
				actionSvc.ExecuteAction("ShowHelp", this, new object[] { "Details.html" });

			base.OnHelpRequested(hevent);
	
		}

		#region Paint objects

		/// <summary>
		/// Recolors the list background, the column labels and the two icons from the current app
		/// colors. It returns early once Dispose has run.
		/// </summary>
		[System.Runtime.Remoting.Messaging.OneWay]
		private void OnStockPaintObjectsChanged()
		{
			if (disposed)
				return;

			//Background.
			this.panel1.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
	  

			//Text.
			labelType.ForeColor = SyriFen.Controls.Library.AppColors.FlatControl.Text.Color;
			labelValue.ForeColor = SyriFen.Controls.Library.AppColors.FlatControl.Text.Color;
			labelDescription.ForeColor = SyriFen.Controls.Library.AppColors.FlatControl.Text.Color;
			labelACode.ForeColor = SyriFen.Controls.Library.AppColors.FlatControl.Text.Color;
			labelDefault.ForeColor = SyriFen.Controls.Library.AppColors.FlatControl.Text.Color;

			pictureBox1.OnImage = SyriFen.Controls.Library.AppColors.FlatControl.ReplaceColor(pictureBox1.OnImage, SyriFen.Controls.Library.AppColors.FlatControl.Text.Color);
			pictureBox2.OnImage = SyriFen.Controls.Library.AppColors.FlatControl.ReplaceColor(pictureBox2.OnImage, SyriFen.Controls.Library.AppColors.FlatControl.Text.Color);
		
			Invalidate(true);


		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The steps run in order: validate the rows, require a non-empty name, record the
		/// display-name choice, detach the rows, then write the contact and close. PopulateContact
		/// reads listRowsData, a separate list, so clearing the controller's rows does not lose
		/// them.
		/// </summary>
		void OKButtonClickHandler(Object sender, System.EventArgs e)
		{
			if (ValidateContact())
			{
				string displayname = this.nameTextBox.Text.Trim();
				if (displayname.Length == 0)
				{
					ShowMessageBox("entervalidname");
					listView.UpdateView();
					return;
				}

				if (this.nameDisplayCheckBox.Enabled)
				{
					// A checked box stores the typed name as DisplayName, and an unchecked box
					// stores an empty string. PopulateContact's no-op check then picks up this
					// change.
					this.displaysettings.DisplayName = this.nameDisplayCheckBox.Checked ? displayname : string.Empty;
				}

				// this will cause the list items remove event to be fired and we don't care about this event
				// so clear this to speed things up
				listController.RowData.Clear();		

				listController.UpdateView();
				
				
				PopulateContact();
				this.Close();
			}
		}
			
		void CancelButtonClickHandler(Object sender, System.EventArgs e)
		{
			this.Close();
		}


		void CloseButtonClickHandler()
		{
			this.Close();
		}

		void MinimizeButtonClickHandler()
		{
			if (disposed)
				return;

			WindowState = FormWindowState.Minimized;
		}

		void OnInfoListItemClick(object sender, System.EventArgs e)
		{
			ContactInformationListItem item = sender as ContactInformationListItem;
			if(item != null && item.Data != null)	
			{
				listController.Select(item.Data);
				listView.Invalidate(true);
			}

			UpdateButtonState();
		}

		/// <summary>
		/// Appends a blank personal phone row to both lists, so adding is only enabled while no
		/// unfinished row exists. Example: if the new row is the sixth and five rows fit, TopRow
		/// becomes 6 - 5 + 1 = 2, which scrolls it into view.
		/// </summary>
		void AddClickHandler(object sender, System.EventArgs e)
		{
			ContactInformationListData data = new ContactInformationListData("", "", false, ContactInfoType.Phone, SyriFen.Contacts.ContactType.Personal, contact.PIMType, false, semantics);
			data.SourceView = this.sourceView;

			listRowsData.Add(data);
			listRowsDataToDisplay.Add(data);

			int index = listRowsDataToDisplay.IndexOf(data) + 1;
			if (index >= listController.TopRow + listView.RowsVisible)
				listController.TopRow = index - listView.RowsVisible + 1;

			listController.Select(data);
			listController.FocusMostAppropriateRow(Int32.MaxValue);

			SyriFen.Controls.ListViewControl.IRowControl rowControl = listView.GetRowControl(data);
			rowControl.Control.Focus();

			// If no displayed phone row is a default yet, UpdateDefaults makes the first phone row
			// the default.
			UpdateDefaults();
			listView.UpdateView();
			listView.Refresh();
			UpdateButtonState();
		}


		/// <summary>
		/// Removes the selected row from both lists. Its old index tells FocusMostAppropriateRow
		/// which neighbouring row to focus.
		/// </summary>
		void DeleteClickHandler(object sender, System.EventArgs e)
		{
			ContactInformationListData data = GetSelectedRowData();
			if (data != null)
			{
				if (listView.GetRowControl(data) != null)
					listView.GetRowControl(data).Update(data);
				int index = listController.IndexOf(data);
				listRowsDataToDisplay.Remove(data);
				listRowsData.Remove(data);

				UpdateDefaults();
				listController.FocusMostAppropriateRow(index);
				listView.UpdateView();
				listView.Refresh();
				UpdateButtonState();
			}
		}


		/// <summary>
		/// Runs two passes over every ContactInfoType except None. The first pass records which
		/// types already have a default among the displayed rows. The second marks the first
		/// displayed row of each remaining type as default. Example: deleting the default of three
		/// phones makes the first remaining phone the default.
		/// </summary>
		void UpdateDefaults()
		{
			Array typeEnums = Enum.GetValues(typeof(ContactInfoType));
			bool[] defaultFound = new bool[typeEnums.Length];

			int typeIndex = 0;

			foreach (ContactInfoType type in typeEnums)
			{
				if (type != ContactInfoType.None)
				{
					foreach (ContactInformationListData data in listRowsDataToDisplay)
					{
						if (data.Type == type && data.IsDefault)
						{
							defaultFound[typeIndex] = true;
							break;
						}
					}
				}

				typeIndex++;
			}

			typeIndex = 0;
			foreach (ContactInfoType type in typeEnums)
			{
				if (type != ContactInfoType.None && !defaultFound[typeIndex])
				{
					foreach (ContactInformationListData data in listRowsDataToDisplay)
					{
						if (data.Type == type)
						{
							data.IsDefault = true;
							SyriFen.Controls.ListViewControl.IRowControl rowControl = listView.GetRowControl(data);
							if (rowControl != null)
								rowControl.Update(data);
							break;
						}
					}
				}

				typeIndex++;
			}
		}

		/// <summary>
		/// FinishEditing is called first so that the label check sees the latest edit. Only the
		/// first other row of the same type that is marked default is cleared before the selected
		/// row becomes default.
		/// </summary>
		void DefaultClickHandler(object sender, System.EventArgs e)
		{
			ContactInformationListData data = GetSelectedRowData();


			bool canBeDefault = true;
			if (data != null)
			{
				SyriFen.Controls.ListViewControl.IRowControl rowControl = listView.GetRowControl(data);
				if (rowControl != null)
				{
					ContactInformationListItem item = rowControl as ContactInformationListItem;
					if (item != null)
						item.FinishEditing();

					if (data.Label.Length == 0)
						canBeDefault = false;
				}
			}

			if (canBeDefault && data != null && !data.IsDefault)
			{
				foreach (ContactInformationListData listItem in listRowsDataToDisplay)
				{
					if (listItem != data && listItem.Type == data.Type && listItem.IsDefault)
					{
						listItem.IsDefault = false;
						break;
					}
				}

				data.IsDefault = true;
				listView.UpdateView();
				listView.Refresh();
				UpdateButtonState();
			}

			UpdateButtonState();
		}

		public event EventHandler ContactCreated;

		/// <summary>
		/// Any edit inside a row can empty a label or value, so defaults and button states are
		/// recomputed.
		/// </summary>
		private void ContactInformationWindow_DataChanged(object sender, System.EventArgs e)
		{
			UpdateDefaults();
			UpdateButtonState();
		}

		/// <summary>
		/// Display-name formatting may have changed, so the name box is refreshed. New contacts
		/// keep their "newcontact" title.
		/// </summary>
		private void OnAppSettingsServiceChanged(Object sender, AppSettingsChangedEventArgs args)
		{
			if (this.contact == null)
				return;

			this.nameTextBox.Text = this.displayservice.DisplayName(this.contact);
			if (!this.newContact)
				this.SetTitle();
		}

		/// <summary>
		/// Opens the underlying PIM entry by ForeignKey. A false result or an unavailable source
		/// becomes a warning, with the contact's display name appended after "%%".
		/// </summary>
		private void OnButtonEditPIMClicked(object sender, EventArgs e)
		{
			string errorcode = string.Empty;
			try
			{
				//display the underlying PIM entry
				if (!DesktopAssistant.PIM.DisplayContactHelper.Display(contact.ForeignKey))
					errorcode = "contactdoesnotexist%%" + displayservice.DisplayName(this.contact);
			}
			catch (SyriFen.PIM.SourceNotAvailableException)
			{
				errorcode = "pimisourcenotavailable%%" + displayservice.DisplayName(this.contact);
			}

			if (errorcode != string.Empty)
			{
				ActionListService actionSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				if (actionSvc != null)
					actionSvc.ExecuteAction("ShowMessage", this, new object[] {"warninglowercase", "warninguppercase", errorcode});
			}

		}

		#endregion

		#region Windows override

		/// <summary>
		/// Column widths and the shortened title depend on the window width. Both are skipped while
		/// minimized, and the title is refit only when the window is visible.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);

			if (WindowState != FormWindowState.Minimized)
			{
				ResizeColumns();
				if (Visible)
					SetTitle();
			}
		}

		/// <summary>
		/// While a message form is open, activation is redirected to it. Otherwise the sidebar is
		/// undimmed and an empty name box takes focus.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			if (modalMessageForm != null)
			{
				modalMessageForm.Activate();
				return;
			}
			sideBar.Dimmed = false;
			if (nameTextBox.Text.Trim().Length == 0)
				nameTextBox.Focus();
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (!disposed)
				sideBar.Dimmed = true;
			base.OnDeactivate(e);
		}

		/// <summary>
		/// Saves location and size under this window's key unless the window is minimized. It then
		/// frees window_ID so the next window opened can reuse it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (WindowState != FormWindowState.Minimized)
			{
				ContactInfoWindowSettings savedSettings = new ContactInfoWindowSettings();
				savedSettings.location = Location;
				savedSettings.size = Size;
				storeService[this.SettingsName] = savedSettings;
			}
			DeregisterWindowForPlacement();
			base.OnClosing(e);
		}

		/// <summary>
		/// disposed is set first, so the paint, help, minimize and deactivate handlers do nothing
		/// after this point. The app-wide color and settings subscriptions are removed so those
		/// services no longer call into this window.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			disposed = true;

			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
				if(this.appsettingsservice != null)
				{
					appsettingsservice.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);
					appsettingsservice = null;
				}

				if (listController != null)
					listController.Dispose();
				listController = null;

				if (listView != null)
				{
					DetachFromInfoList();

					if (!listView.IsDisposed)
						listView.Dispose();

					listView = null;
				}

				if (pictureBox1 != null)
				{
					pictureBox1.OnImage = null;
				}
				if (pictureBox2 != null)
				{
					pictureBox2.OnImage = null;
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// This is just the standard set of trickery needed to get a window
		/// to show up in the task bar and move, etc. without a window frame:
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style |= 0x000A0000;
				cp.Style &= ~0x00010000;
				return cp;
			}
		}

		#endregion
		
		#region Component code

		/// <summary>
		/// Builds the control tree and applies layout and text from the form's resources. It also
		/// wires the button clicks and the sidebar's minimize and close buttons to the handlers
		/// above.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactInformationWindow));
			this.sideBar = new SyriFen.Controls.SideBarControl();
			this.titleBar = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.buttonEditPIM = new SyriFen.Controls.ButtonControl();
			this.textBoxCompany = new SyriFen.Controls.TextBoxControl();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.nameDisplayCheckBox = new SyriFen.Controls.CheckBoxControl();
			this.labelACode = new SyriFen.Controls.FlatLabel();
			this.favoriteSymbolLabel = new SyriFen.Controls.FlatLabel();
			this.pictureBox2 = new SyriFen.Controls.IconControl();
			this.pictureBox1 = new SyriFen.Controls.IconControl();
			this.labelValue = new SyriFen.Controls.FlatLabel();
			this.labelDefault = new SyriFen.Controls.FlatLabel();
			this.labelDescription = new SyriFen.Controls.FlatLabel();
			this.labelType = new SyriFen.Controls.FlatLabel();
			this.controlOutline1 = new SyriFen.Controls.ControlOutline();
			this.listView = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.addButton = new SyriFen.Controls.ButtonControl();
			this.deleteButton = new SyriFen.Controls.ButtonControl();
			this.defaultButton = new SyriFen.Controls.ButtonControl();
			this.nameTextBox = new SyriFen.Controls.TextBoxControl();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.controlOutline1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBar
			// 
			this.sideBar.BackColor = System.Drawing.Color.White;
			this.sideBar.CloseButton_ToolTip = "";
			this.sideBar.CollapseButton_ToolTip = "";
			this.sideBar.Collapsed = false;
			this.sideBar.Dimmed = false;
			resources.ApplyResources(this.sideBar, "sideBar");
			this.sideBar.ExpandButton_ToolTip = "";
			this.sideBar.HasCloseButton = true;
			this.sideBar.HasCollapseExpandButton = false;
			this.sideBar.HasMinimizeButton = true;
			this.sideBar.MinimizeButton_ToolTip = "";
			this.sideBar.Name = "sideBar";
			this.sideBar.Resizable = true;
			this.sideBar.TabStop = false;
			this.sideBar.UserMovable = true;
			this.sideBar.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.MinimizeButtonClickHandler);
			this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.CloseButtonClickHandler);
			// 
			// titleBar
			// 
			this.titleBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titleBar, "titleBar");
			this.titleBar.LogoImage = ((System.Drawing.Image)(resources.GetObject("titleBar.LogoImage")));
			this.titleBar.Name = "titleBar";
			this.titleBar.TabStop = false;
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Controls.Add(this.titleBar);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = false;
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// dialogInnerPanel1
			// 
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Controls.Add(this.label1);
			this.dialogInnerPanel1.Controls.Add(this.buttonEditPIM);
			this.dialogInnerPanel1.Controls.Add(this.textBoxCompany);
			this.dialogInnerPanel1.Controls.Add(this.label2);
			this.dialogInnerPanel1.Controls.Add(this.nameDisplayCheckBox);
			this.dialogInnerPanel1.Controls.Add(this.labelACode);
			this.dialogInnerPanel1.Controls.Add(this.favoriteSymbolLabel);
			this.dialogInnerPanel1.Controls.Add(this.pictureBox2);
			this.dialogInnerPanel1.Controls.Add(this.pictureBox1);
			this.dialogInnerPanel1.Controls.Add(this.labelValue);
			this.dialogInnerPanel1.Controls.Add(this.labelDefault);
			this.dialogInnerPanel1.Controls.Add(this.labelDescription);
			this.dialogInnerPanel1.Controls.Add(this.labelType);
			this.dialogInnerPanel1.Controls.Add(this.controlOutline1);
			this.dialogInnerPanel1.Controls.Add(this.panel1);
			this.dialogInnerPanel1.Controls.Add(this.nameTextBox);
			this.dialogInnerPanel1.CurveHeight = 5;
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			// 
			// buttonEditPIM
			// 
			resources.ApplyResources(this.buttonEditPIM, "buttonEditPIM");
			this.buttonEditPIM.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.buttonEditPIM.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonEditPIM.Image = null;
			this.buttonEditPIM.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonEditPIM.Name = "buttonEditPIM";
			this.buttonEditPIM.Click += new System.EventHandler(this.OnButtonEditPIMClicked);
			// 
			// textBoxCompany
			// 
			resources.ApplyResources(this.textBoxCompany, "textBoxCompany");
			this.textBoxCompany.Name = "textBoxCompany";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.WordWrap = true;
			// 
			// nameDisplayCheckBox
			// 
			resources.ApplyResources(this.nameDisplayCheckBox, "nameDisplayCheckBox");
			this.nameDisplayCheckBox.Color = null;
			this.nameDisplayCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.nameDisplayCheckBox.Name = "nameDisplayCheckBox";
			// 
			// labelACode
			// 
			resources.ApplyResources(this.labelACode, "labelACode");
			this.labelACode.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.labelACode.Name = "labelACode";
			this.labelACode.WordWrap = true;
			// 
			// favoriteSymbolLabel
			// 
			resources.ApplyResources(this.favoriteSymbolLabel, "favoriteSymbolLabel");
			this.favoriteSymbolLabel.Name = "favoriteSymbolLabel";
			this.favoriteSymbolLabel.WordWrap = true;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Color = null;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.OffImage = null;
			this.pictureBox2.On = true;
			this.pictureBox2.OnImage = ((System.Drawing.Image)(resources.GetObject("pictureBox2.OnImage")));
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Color = null;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.OffImage = null;
			this.pictureBox1.On = true;
			this.pictureBox1.OnImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.OnImage")));
			this.pictureBox1.TabStop = false;
			// 
			// labelValue
			// 
			resources.ApplyResources(this.labelValue, "labelValue");
			this.labelValue.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.labelValue.Name = "labelValue";
			this.labelValue.WordWrap = true;
			// 
			// labelDefault
			// 
			resources.ApplyResources(this.labelDefault, "labelDefault");
			this.labelDefault.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.labelDefault.Name = "labelDefault";
			this.labelDefault.WordWrap = true;
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.WordWrap = true;
			// 
			// labelType
			// 
			resources.ApplyResources(this.labelType, "labelType");
			this.labelType.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.labelType.Name = "labelType";
			this.labelType.WordWrap = true;
			// 
			// controlOutline1
			// 
			resources.ApplyResources(this.controlOutline1, "controlOutline1");
			this.controlOutline1.BackColor = System.Drawing.Color.Transparent;
			this.controlOutline1.Controls.Add(this.listView);
			this.controlOutline1.Name = "controlOutline1";
			// 
			// listView
			// 
			this.listView.AllowDrop = true;
			this.listView.AllowMultiItemDragDrop = false;
			resources.ApplyResources(this.listView, "listView");
			this.listView.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
			this.listView.Controller = null;
			this.listView.DefaultColorScheme = true;
			this.listView.DisableScrolling = false;
			this.listView.EverAllowTabStop = false;
			this.listView.GridLineColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
			this.listView.GridLines = true;
			this.listView.IsDragSource = false;
			this.listView.Name = "listView";
			this.listView.RowColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.listView.RowCount = 0;
			this.listView.RowHeight = 19;
			this.listView.RowType = null;
			this.listView.ScrollingEnabled = true;
			this.listView.TabStop = false;
			this.listView.TopIndex = 0;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.addButton);
			this.panel1.Controls.Add(this.deleteButton);
			this.panel1.Controls.Add(this.defaultButton);
			this.panel1.Name = "panel1";
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addButton.Image = null;
			this.addButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.addButton.Name = "addButton";
			this.addButton.Click += new System.EventHandler(this.AddClickHandler);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.deleteButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.deleteButton.Image = null;
			this.deleteButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Click += new System.EventHandler(this.DeleteClickHandler);
			// 
			// defaultButton
			// 
			resources.ApplyResources(this.defaultButton, "defaultButton");
			this.defaultButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.defaultButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.defaultButton.Image = null;
			this.defaultButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.defaultButton.Name = "defaultButton";
			this.defaultButton.Click += new System.EventHandler(this.DefaultClickHandler);
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Name = "controlBackground1";

			// 
			// cancelButton
			// 
			// 
			this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.cancelButton.Image = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.CancelButtonClickHandler);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.SystemColors.Control;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.okButton.Image = null;
			resources.ApplyResources(this.okButton, "okButton");

			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OKButtonClickHandler);
			// 
			// ContactInformationWindow
			// 
			resources.ApplyResources(this, "$this");

			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ContactInformationWindow";
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.dialogInnerPanel1.PerformLayout();
			this.controlOutline1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion


	}

}
