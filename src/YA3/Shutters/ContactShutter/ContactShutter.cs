using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Framework;
using SyriFen.Library;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Docked panel listing the user's contacts. Two buttons switch between the personal contact
	/// list and the corporate directory; text typed into the search box shows the matching
	/// contacts of both, and clearing it returns to the list shown before. Each list has its own
	/// controller and list view; only the active list view is visible.
	/// </summary>
	public class ContactShutter : ShutterWindow
	{
		#region Constants
		private const string ActiveViewKey = "ContactShutterSettings:ActiveView";
		private const string PersonalCollapsedKey = "ContactShutterSettings:PersonalCollapsedGroups";
		private const string CorporateCollapsedKey = "ContactShutterSettings:CorporateCollapsedGroups";
		#endregion

		#region Controls
		private System.Windows.Forms.Panel panel1;
		private SyriFen.Controls.ButtonControl personalButton;
		private SyriFen.Controls.ButtonControl corporateButton;
		private System.Windows.Forms.TextBox searchTextBox;
		private ListViewContainer personalListView;
		private ListViewContainer corporateListView;
		private ListViewContainer searchListView;
		private System.Windows.Forms.ToolTip toolTip;
		#endregion

		#region Members
		private PCLViewController personalController;
		private CorporateListViewController corporateController;
		private SearchResultsViewController searchController;

		/// <summary>
		/// The list shown: Personal, Corporate or Search.
		/// </summary>
		private ViewType activeView = ViewType.Personal;

		/// <summary>
		/// The list returned to when the search box is cleared.
		/// </summary>
		private ViewType listView = ViewType.Personal;

		private ArrayList personalCollapsedGroups;
		private ArrayList corporateCollapsedGroups;
		private bool modalDialogShowing;
		private bool disposed;
		private readonly ResourceManager resourceManager;
		#endregion

		#region Constructor
		public ContactShutter()
		{
			InitializeComponent();

			this.resourceManager = ResourceHelper.GetResourceManager();

			this.yaGrabPanel1.DisplayName = LocalizationHelper.LoadString("contacts", resourceManager);
			this.Text = this.yaGrabPanel1.DisplayName + " - " + LocalizationHelper.LoadString("productname", resourceManager).Trim();
			this.MenuName = this.yaGrabPanel1.DisplayName;
			this.personalButton.Text = LocalizationHelper.LoadString("personalcontacts", resourceManager);
			this.corporateButton.Text = LocalizationHelper.LoadString("corporatecontacts", resourceManager);
			this.toolTip.SetToolTip(this.personalButton, LocalizationHelper.LoadString("openpersonalcontacts", resourceManager));
			this.toolTip.SetToolTip(this.corporateButton, LocalizationHelper.LoadString("opencorporatecontacts", resourceManager));
			this.toolTip.SetToolTip(this.searchTextBox, LocalizationHelper.LoadString("searchallcontacts", resourceManager));

			// The controllers look up the contacts services in their constructors, so the
			// shutter can only be built once those have started. The search controller comes
			// first: it builds no tree, and its constructor finds the shared personal and corporate
			// root groups that the other two build their trees from before their own bodies run.
			searchController = new SearchResultsViewController();
			personalController = new PCLViewController();
			corporateController = new CorporateListViewController();

			personalController.ContactShutter = this;
			corporateController.ContactShutter = this;
			searchController.ContactShutter = this;
			corporateController.SetPersonalListController(personalController);

			// The menus are initialised on this form, so it owns their drawing.
			PCLContextMenus.SetParentShutter(this);
			// A click on the personal list outside its rows (all of it while the list is empty)
			// offers a new contact or group.
			personalListView.ContextMenu = PCLContextMenus.GetPCLPanelContextMenu();

			AttachView(personalController, personalListView, SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection);
			AttachView(corporateController, corporateListView, SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection);
			AttachView(searchController, searchListView, SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection);

			// Other windows open a contact, and search for a number, through the action list.
			ActionListService.Instance.RegisterAction("EditContact", EditContactHandler);
			ActionListService.Instance.RegisterAction("SearchContactsByPhoneNumber", SearchContactsByPhoneNumberHandler);

			this.LoadState();
		}

		/// <summary>
		/// The list builds its rows from the row type, so it is set before the view is added.
		/// </summary>
		private static void AttachView(ContactListViewController controller, ListViewContainer view, SyriFen.Controls.ListViewControl.SelectionMode mode)
		{
			view.RowType = typeof(PCLRowItem);
			controller.DisableViewUpdates();
			controller.SelectionMode = mode;
			controller.TopRow = 0;
			controller.AddView(view);
			controller.EnableViewUpdates();
		}
		#endregion

		#region Settings
		/// <summary>
		/// Reads the list last shown and the collapsed groups of both lists from the store; they
		/// are applied by Init.
		/// </summary>
		public void LoadSettings()
		{
			StoreService store = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
			if (store == null)
				return;

			object value = store[ActiveViewKey];
			if (value is ViewType && (ViewType)value != ViewType.Search)
			{
				listView = (ViewType)value;
			}

			personalCollapsedGroups = store[PersonalCollapsedKey] as ArrayList;
			corporateCollapsedGroups = store[CorporateCollapsedKey] as ArrayList;
		}

		/// <summary>
		/// Stores the list shown (the one under a search, while searching) and the collapsed
		/// groups of both lists.
		/// </summary>
		public void SaveSettings()
		{
			StoreService store = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
			if (store == null)
				return;

			store[ActiveViewKey] = listView;
			store[PersonalCollapsedKey] = personalController.CollapsedGroupIds;
			store[CorporateCollapsedKey] = corporateController.CollapsedGroupIds;
		}

		/// <summary>
		/// Builds both contact lists, restoring their collapsed groups, and shows the list last
		/// shown.
		/// </summary>
		public void Init()
		{
			if (personalCollapsedGroups != null)
				personalController.CollapsedGroupIds = personalCollapsedGroups;
			if (corporateCollapsedGroups != null)
				corporateController.CollapsedGroupIds = corporateCollapsedGroups;

			personalController.InitializeView();
			personalController.UpdateView();
			corporateController.InitializeView();
			corporateController.UpdateView();
			searchController.InitializeView();

			ShowView(listView);
		}
		#endregion

		#region Views
		private ContactListViewController ActiveController
		{
			get
			{
				switch (activeView)
				{
					case ViewType.Corporate:
						return corporateController;
					case ViewType.Search:
						return searchController;
					default:
						return personalController;
				}
			}
		}

		private void ShowView(ViewType view)
		{
			activeView = view;
			if (view != ViewType.Search)
				listView = view;

			personalListView.Visible = (view == ViewType.Personal);
			corporateListView.Visible = (view == ViewType.Corporate);
			searchListView.Visible = (view == ViewType.Search);

			personalButton.Enabled = (view != ViewType.Personal);
			corporateButton.Enabled = (view != ViewType.Corporate);
		}

		private void OnPersonalButtonClick(object sender, EventArgs e)
		{
			ClearSearchBox();
			ShowView(ViewType.Personal);
		}

		private void OnCorporateButtonClick(object sender, EventArgs e)
		{
			ClearSearchBox();
			ShowView(ViewType.Corporate);
		}

		private void ClearSearchBox()
		{
			if (searchTextBox.Text.Length > 0)
			{
				// Clearing the text raises TextChanged, which ends the search.
				searchTextBox.Text = string.Empty;
			}
		}

		/// <summary>
		/// Each change of the search text searches again by the words typed; an empty box ends
		/// the search and shows the list shown before.
		/// </summary>
		private void OnSearchTextChanged(object sender, EventArgs e)
		{
			string text = searchTextBox.Text.Trim();
			if (text.Length == 0)
			{
				searchController.ClearSearch();
				ShowView(listView);
				return;
			}

			string[] nameTokens = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			searchController.DoSearch(nameTokens);
			ShowView(ViewType.Search);
		}

		/// <summary>
		/// Searches for the number as if it were typed into the search box.
		/// </summary>
		private void SearchContactsByPhoneNumberHandler(object initiator, params object[] args)
		{
			searchTextBox.Text = (string)args[0];
		}

		/// <summary>
		/// A corporate contact opens from the corporate list, any other from the personal list.
		/// </summary>
		private void EditContactHandler(object initiator, params object[] args)
		{
			IContact contact = (IContact)args[0];
			if (contact.ContactType == ContactType.Corporate)
				corporateController.EditContact(contact);
			else
				personalController.EditContact(contact);
		}

		private void OnSearchKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				ClearSearchBox();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Enter)
			{
				ActiveController.DialSelectedRow();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Shows the list the contact belongs to and selects its first row there, expanding the
		/// groups above it.
		/// </summary>
		public void GoToFirstInstance(IContact contact, ViewType view)
		{
			if (contact == null)
				return;

			ClearSearchBox();
			ShowView(view);

			ContactListViewController controller = ActiveController;
			controller.DisableViewUpdates();
			IRowData row = controller.ExpandToAndSelectLeaf(contact.ID);
			if (row != null)
			{
				controller.SetFocused(row);
				int index = controller.IndexOf(row);
				if (index >= 0)
					controller.TopRow = index;
			}
			controller.EnableViewUpdates();
			controller.UpdateView();
		}

		/// <summary>
		/// The selected rows of the list shown.
		/// </summary>
		public List<IRowData> GetSelectedRows()
		{
			return ActiveController.GetSelectedRows();
		}
		#endregion

		#region Adding and deleting
		/// <summary>
		/// True while a confirmation asked by this shutter is open; the context menus are not
		/// shown then.
		/// </summary>
		public bool HasModalDialogShowing
		{
			get { return modalDialogShowing; }
		}

		/// <summary>
		/// Opens a new contact window for the personal list, into the selected group if a group
		/// row is selected.
		/// </summary>
		public void AddContact()
		{
			personalController.AddContact(null, GetSelectedPersonalGroup());
		}

		/// <summary>
		/// Adds a new group to the personal list, under the selected group if a group row is
		/// selected.
		/// </summary>
		public void AddGroup()
		{
			personalController.AddGroup(GetSelectedPersonalGroup());
			personalController.Update();
		}

		private IGroup GetSelectedPersonalGroup()
		{
			if (activeView != ViewType.Personal)
				return null;

			List<IRowData> rows = personalController.GetSelectedRows();
			if (rows.Count == 1)
			{
				PCLRowData data = rows[0] as PCLRowData;
				if (data != null)
				{
					ContactTreeGroupItem groupItem = data.Data as ContactTreeGroupItem;
					if (groupItem != null)
						return groupItem.pimGroup;
				}
			}
			return null;
		}

		/// <summary>
		/// Asks the user to confirm, then deletes the group from the list shown.
		/// </summary>
		public void DisplayGroupDeleteConfirmation(IGroup group)
		{
			if (AskDeleteConfirmation("deleteconfirmationmessage"))
			{
				ActiveController.DeleteGroup(group);
			}
		}

		/// <summary>
		/// Asks the user to confirm, then removes the contacts from their groups in the list shown.
		/// </summary>
		public void DisplayContactsDeleteConfirmation(Hashtable groupsToContacts)
		{
			if (AskDeleteConfirmation("deletecontactsconfirmation"))
			{
				ActiveController.DeleteContacts(groupsToContacts);
			}
		}

		private bool AskDeleteConfirmation(string textKey)
		{
			modalDialogShowing = true;
			try
			{
				MessageBoxForm m = MessageHelper.AskUserModal("deleteconfirmation", (string)null, textKey, (string)null, null, resourceManager);
				return m.DialogResult == DialogResult.OK;
			}
			finally
			{
				modalDialogShowing = false;
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && !disposed)
			{
				disposed = true;

				PCLContextMenus.DisposeInstance();
				ActionListService.Instance.UnregisterAction("EditContact");
				ActionListService.Instance.UnregisterAction("SearchContactsByPhoneNumber");

				if (personalController != null)
				{
					personalController.Dispose();
					personalController = null;
				}
				if (corporateController != null)
				{
					corporateController.Dispose();
					corporateController = null;
				}
				if (searchController != null)
				{
					searchController.Dispose();
					searchController = null;
				}
				if (toolTip != null)
				{
					toolTip.Dispose();
					toolTip = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.personalButton = new SyriFen.Controls.ButtonControl();
			this.corporateButton = new SyriFen.Controls.ButtonControl();
			this.searchTextBox = new System.Windows.Forms.TextBox();
			this.personalListView = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.corporateListView = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.searchListView = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.toolTip = new System.Windows.Forms.ToolTip();
			this.yaGrabPanel1.SuspendLayout();
			this.dockablePanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// yaGrabPanel1
			// 
			this.yaGrabPanel1.Controls.Add(this.panel1);
			this.yaGrabPanel1.DisplayNameX = 29;
			this.yaGrabPanel1.HasGrabHandleOnLeftSide = true;
			this.yaGrabPanel1.Name = "yaGrabPanel1";
			this.yaGrabPanel1.Controls.SetChildIndex(this.panel1, 0);
			// 
			// personalButton
			// 
			this.personalButton.BackColor = System.Drawing.Color.Transparent;
			this.personalButton.Location = new System.Drawing.Point(0, 0);
			this.personalButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.personalButton.Name = "personalButton";
			this.personalButton.Size = new System.Drawing.Size(110, 20);
			this.personalButton.TabIndex = 0;
			this.personalButton.Click += new System.EventHandler(this.OnPersonalButtonClick);
			// 
			// corporateButton
			// 
			this.corporateButton.BackColor = System.Drawing.Color.Transparent;
			this.corporateButton.Location = new System.Drawing.Point(112, 0);
			this.corporateButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.corporateButton.Name = "corporateButton";
			this.corporateButton.Size = new System.Drawing.Size(110, 20);
			this.corporateButton.TabIndex = 1;
			this.corporateButton.Click += new System.EventHandler(this.OnCorporateButtonClick);
			// 
			// searchTextBox
			// 
			this.searchTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.searchTextBox.Location = new System.Drawing.Point(226, 0);
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.Size = new System.Drawing.Size(82, 20);
			this.searchTextBox.TabIndex = 2;
			this.searchTextBox.TextChanged += new System.EventHandler(this.OnSearchTextChanged);
			this.searchTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchKeyDown);
			// 
			// personalListView, corporateListView, searchListView
			// 
			foreach (ListViewContainer view in new ListViewContainer[] { this.personalListView, this.corporateListView, this.searchListView })
			{
				view.AllowDrop = true;
				view.AllowMultiItemDragDrop = true;
				view.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
				view.DefaultColorScheme = true;
				view.EverAllowTabStop = true;
				view.GridLines = true;
				view.IsDragSource = true;
				view.Location = new System.Drawing.Point(0, 24);
				view.RowHeight = 19;
				view.ScrollingEnabled = true;
				view.Size = new System.Drawing.Size(308, 59);
			}
			this.personalListView.Name = "personalListView";
			this.personalListView.TabIndex = 3;
			this.corporateListView.Name = "corporateListView";
			this.corporateListView.TabIndex = 4;
			this.corporateListView.Visible = false;
			this.searchListView.Name = "searchListView";
			this.searchListView.TabIndex = 5;
			this.searchListView.Visible = false;
			// 
			// panel1
			// 
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel1.Controls.Add(this.personalButton);
			this.panel1.Controls.Add(this.corporateButton);
			this.panel1.Controls.Add(this.searchTextBox);
			this.panel1.Controls.Add(this.personalListView);
			this.panel1.Controls.Add(this.corporateListView);
			this.panel1.Controls.Add(this.searchListView);
			this.panel1.Location = new System.Drawing.Point(14, 38);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(308, 83);
			// 
			// ContactShutter
			// 
			this.ClientSize = new System.Drawing.Size(360, 134);
			this.MinimumSize = new System.Drawing.Size(240, 120);
			this.Name = "ContactShutter";
			this.yaGrabPanel1.ResumeLayout(false);
			this.dockablePanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
