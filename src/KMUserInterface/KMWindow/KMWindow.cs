/*
 * Shows, for one contact, a window listing the documents associated with that contact. It merges
 * the results of a knowledge search with stored associations, and lets the user filter by document
 * type, sort by column, and open, add or delete associations. On Load it starts both lookups; each
 * callback sets its own done flag, and OnResults fills the list only once both flags are set. The
 * full set lives in associationList, and a filtered, sorted copy in listRowsDataToDisplay feeds
 * the list controller. Additions and deletions are only recorded until OK sends them to the
 * association manager; Cancel and the close button discard them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Security;
using System.Runtime.Remoting.Messaging;

using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;
using SyriFen.Database;
using SyriFen.Framework;
using SyriFen.Audio;
using App = SyriFen.Framework.App;
using SyriFen.Library.Advisory;
using SyriFen.KMCore;

using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Search.Engine;
using SyriFen.Search.KMSearch;
using SyriFen.YA3;

namespace SyriFen.KMUserInterface.KMWindow
{
	[SoundAttribute]
	public class KMWindow : MenuForm, ISoundScheme
	{
		#region Component Designer generated code
		private readonly System.ComponentModel.Container components;

		private GradientPanel       gradientPanel1;
		private DialogBackgroundControl dialogBackgroundControl1;
		private ControlBackground       controlBackground1;
		private DialogInnerPanel        dialogInnerPanel1;
		private SideBarControl          sideBar;
		private TitlebarControl         titleBar;
		private SyriFen.Controls.ButtonControl      cancelButton;
		private SyriFen.Controls.ButtonControl      okButton;
		private ControlOutline          controlOutline1;
		private FlatLabel               labelType;
		private SyriFen.Controls.ListViewControl.ListViewContainer     listView;
		private FlatLabel               labelName;
		private FlatLabel               labelScore;
		private FlatLabel               labelForcedAssociation;
		private System.Windows.Forms.PictureBox         pictureBoxStar;
		private FlatLabel               labelDate;
		private System.Windows.Forms.OpenFileDialog     openFileDialog1;
		private EllipsisLabel       labelContactName;
		private ControlOutline          controlOutline3;
		private System.Windows.Forms.ContextMenu        contextMenu1;
		private MenuFormMenuItem        email_menuItem;
		private MenuFormMenuItem        contacts_menuItem;
		private MenuFormMenuItem        menuItem3;
		private MenuFormMenuItem        menuItem4;
		private MenuFormMenuItem        msword_menuItem;
		private MenuFormMenuItem        msexcel_menuItem;
		private MenuFormMenuItem        pdf_menuItem;
		private MenuFormMenuItem        html_menuItem;
		private MenuFormMenuItem        xml_menuItem;
		private MenuFormMenuItem        text_menuItem;
		private MenuFormMenuItem        menuItem11;
		private MenuFormMenuItem        other_menuItem;
		private MenuFormMenuItem        menuItem13;
		private MenuFormMenuItem        nofiltering_menuItem;
		private FlatLabel               labelFilter;
		private SyriFen.Controls.ButtonControl buttonDelete;
		private SyriFen.Controls.ButtonControl buttonOpen;
		private SyriFen.Controls.ButtonControl buttonNewFile;
		private FlatLabel               labelLocation;
		private FlatLabel               labelFile;
		private FlatLabel               labelLocationDesc;
		private FlatLabel               labelFileDesc;
		private DialogInnerPanel        dialogInnerPanel2;
		private FlatLabel               label2;
		private FlatLabel               label4;
		private ArrayListViewController listController;
		/// <summary>
		/// Rows currently shown: the associations from associationList whose document type passes
		/// doc_filter, sorted by comparison_method. This is the list handed to the controller as
		/// RowData.
		/// </summary>
		private readonly ArrayList      listRowsDataToDisplay = new ArrayList();
		/// <summary>
		/// Every association known for the contact, from the search, the stored lookup and the
		/// user's own additions, before any type filtering.
		/// </summary>
		private readonly ArrayList      associationList = new ArrayList();
		/// <summary>
		/// Pending removals of previously saved associations. They are sent to the association
		/// manager only when OK is clicked.
		/// </summary>
		private readonly ArrayList      deletedAssociations = new ArrayList();
		/// <summary>
		/// Pending user-added associations, sent on OK. Deleting one of these before OK just drops
		/// it from here instead of queuing a removal.
		/// </summary>
		private readonly ArrayList      createdAssociations = new ArrayList();
		private readonly IContact       contact;
		private bool                    disposed = false;
		/// <summary>
		/// The single message form currently open, or null. While it is set, ShowMessageBox reuses
		/// it and OnActivated forwards activation to it.
		/// </summary>
		private Form                    modalMessageForm = null;
		/// <summary>
		/// Maps a filter menu item's displayed text to the ascending list of document type codes it
		/// admits.
		/// </summary>
		private Hashtable               menuItemToFilter = null;
		/// <summary>
		/// Type codes admitted by the current filter. It must stay sorted ascending because
		/// LoadAssociations tests membership with BinarySearch.
		/// </summary>
		private uint[]                  doc_filter = null;
		private readonly int            m_id;
		/// <summary>
		/// Set by OnMenuItemClicked while the filter menu is open, so OnFilterDropDown can tell a
		/// selection from a dismissal.
		/// </summary>
		private bool                    menuitem_selected = false;
		/// <summary>
		/// When true, the next OnFilterDropDown call is swallowed once and the flag is reset.
		/// </summary>
		private bool                    ignore_OnFilterDropDown = false;
		private readonly StoreService   storeService;
		private KMIndex                 kmService;
		private ContactsService         contactsService;
		private AssociationManager      assocService = null;
		/// <summary>
		/// Together with assocget_done, this gates OnResults: the list is filled only after both
		/// the search and the stored-association lookup have finished or failed.
		/// </summary>
		private bool                    kmsearch_done = false;
		private bool                    assocget_done = false;
		/// <summary>
		/// Set on OK, just before the pending changes are sent, so the manager's add/delete events
		/// for those changes do not alter the lists again.
		/// </summary>
		private bool                    saving_changes = false;
		/// <summary>
		/// Header label currently marked as the sort column. switchfont moves its font to the newly
		/// chosen header.
		/// </summary>
		private Label                   sortedColumn;
		private EllipsisLabel       labelSearchCriteria;
		private readonly KMInformationListData.ComparisonMethod comparison_method;
		private EllipsisLabel ellipsisLabel1;
		private readonly System.Globalization.CultureInfo OSCI;
		private KMWindowSettings settings;
		/// <summary>
		/// Job ID of the running contact search. OnSearchComplete clears it, and OnClosing cancels
		/// the search only while it is still non-empty.
		/// </summary>
		private string                  searchId = string.Empty;
		#endregion

		#region Public properties
		public IContact Contact
		{
			get
			{
				return this.contact;
			}
		}
		
		public int ID
		{
			get
			{
				return this.m_id;
			}
		}
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="c">Contact to display association for.</param>
		/// <param name="id">ID is an integer unique among all desplayed KMWindows at any given time.</param>
		public KMWindow(IContact c, int id)
		{
			// The ID is part of the settings key used in LoadSettings and OnClosing, so it must be
			// set before LoadSettings runs.
			this.m_id = id;

			//
			// Required for Windows Form Designer support
			//

						
			InitializeComponent();
			// ellipsisLabel1 stays visible as a loading marker until OnResults hides it.
			this.ellipsisLabel1.Visible = true;
			this.ellipsisLabel1.Update();

			contextMenu1.RightToLeft = this.RightToLeft;
			this.Icon = App.AppIcon;

			InitializeMenu(this.contextMenu1);
			// Swaps the first menu item's measure handler for OnMenuItemForceSize, which still
			// runs the standard measurement and then overrides the width.
			this.email_menuItem.MeasureItem -= new MeasureItemEventHandler(this.OnMenuItemMeasureItem);
			this.email_menuItem.MeasureItem += new MeasureItemEventHandler(this.OnMenuItemForceSize);
			// Needs the menu item texts applied by InitializeComponent, because those texts are
			// the keys of the filter table.
			Init_menuItemToFilter();

			this.contact = c;
			MaximumSize = new System.Drawing.Size(800,500);

			this.OnStockPaintObjectsChanged();
			// Subscribed here and removed in Dispose. The handler also checks disposed in case it
			// fires during teardown.
			AppColors.Changed += new MethodInvoker(this.OnStockPaintObjectsChanged);

			// kmService must be looked up before Set_ContactFullName and Set_SearchCriteria, which
			// both call it.
			kmService = ((KMService)App.ServiceRegistry.Lookup(typeof(KMService).FullName)).KMIndex;
			// Hook onto the "name display format" changed event.
			kmService.KMNameDisplayFormatChanged += new EventHandler(kmService_KMNameDisplayFormatChanged);

			this.contactsService = ((ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName));
			if (this.contactsService != null)
			{
				this.contactsService.PIMChanged += new PIMChangedEventHandler(contactsService_PIMChanged);
			}

			LanguageService languageService = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
			OSCI = languageService.GetOSMatchingCultureInfo();

			// Get the settings for the database.
			DatabaseStoreService databaseStoreService = (DatabaseStoreService) App.ServiceRegistry.Lookup(typeof(DatabaseStoreService).FullName);
			DbSettings dbSettings = databaseStoreService.GetSettings();
			// Get an association manager to use throughout this object's existence.
			this.assocService = new SyriFen.Search.KMSearch.AssociationManager(dbSettings);

			// Attach to add/delete association events.
			this.assocService.AssociationAdded += new AssociationEventHandler(OnAssociationAdded);
			this.assocService.AssociationDeleted += new AssociationEventHandler(OnAssociationDeleted);

			this.storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);

			this.comparison_method = new KMInformationListData.ComparisonMethod();
			this.sortedColumn = this.labelScore;

			// LoadSettings either restores the stored bounds for this ID or builds defaults that
			// cascade from the last window; the next lines apply them, and ForceLocationOnScreen
			// then adjusts the window using its current width and height.
			this.LoadSettings();
			this.Location = settings.location;
			this.Size = settings.size;

			Gfx.ForceLocationOnScreen(this, this.Width, this.Height);

			// The name label must hold the display name before Fit_ContactNameLabel measures it,
			// so these three calls keep this order.
			this.Set_ContactFullName();
			this.Set_SearchCriteria();
			this.Fit_ContactNameLabel();
			this.InitializeInfoList();
			AudibleAlerts.Monitor(this);
		} // KMWindow::KMWindow

		/// <summary>
		/// Runs the normal measurement first, then forces the width to the filter outline's width
		/// less 22 pixels.
		/// </summary>
		private void OnMenuItemForceSize(object sender, MeasureItemEventArgs e)
		{	// FORCE our own size
			this.OnMenuItemMeasureItem(sender, e);
			e.ItemWidth = this.controlOutline3.Width - 22;
		} // KMWindow::OnMenuItemForceSize

		/// <summary>
		/// Splits the header row between the contact name and the search criteria. The name gets
		/// its measured width, capped so the criteria keep at least 116 pixels including spacing.
		/// Example at form width 488: a name measuring 150.4 gets 151, and the criteria get
		/// 488-66-3-151-3 = 265. A name measuring 400 is capped at 488-66-3-116 = 303, leaving the
		/// criteria 113.
		/// </summary>
		private void Fit_ContactNameLabel()
		{
			System.Drawing.SizeF sf;
			using (Graphics gr = this.CreateGraphics())
			{
				sf = gr.MeasureString(this.labelContactName.Text, this.labelContactName.Font);
			}

			int min_width = 116;
			const int spacing = 3;
			
			int width = (int)Math.Min(Math.Ceiling(sf.Width), this.Width - 66 - spacing - min_width);
			this.labelContactName.Width = width;
			this.labelSearchCriteria.Width = this.Width - 66 - spacing - this.labelContactName.Width - spacing;

			// In right-to-left layout the criteria are pinned at x=16 and the name is placed after
			// them. Otherwise the criteria follow the name's right edge.
			if (this.RightToLeft == RightToLeft.Yes)
			{
				this.labelSearchCriteria.Location = new Point(16, 8);
				this.labelContactName.Location = new Point( this.labelSearchCriteria.Right + spacing,
		                                                    this.labelSearchCriteria.Location.Y);
			}
			else
			{
				this.labelSearchCriteria.Location = new Point( this.labelContactName.Right + spacing,
		                                                  this.labelSearchCriteria.Location.Y);
			}
		} // KMWindow::Fit_ContactNameLabel

		/// <summary>
		/// Builds the text " ( search string )" from the contact's search filter. If
		/// GetSearchFilter or any later step throws, the text shows the localized "nofilter" string
		/// instead.
		/// </summary>
		private void Set_SearchCriteria()
		{
			StringBuilder criteria = new StringBuilder();

			try
			{
				SearchFilter sf = this.kmService.GetSearchFilter(this.contact);
				string search_string = sf.SearchString;
				// This is a space hack for phone numbers.
				// GetSearchFilter does not provide an option, like with email addresses,
				//  to turn off number searching.
				// Therefore, I need to go through the phone numbers we're looking for
				// and remove the escape chars for some of them.
				foreach (IPhone number in this.contact.Phones)
				{
					// Only numbers beginning with + or - are unescaped. For example, a search
					// string containing \+123 becomes +123 when the contact has the phone number
					// +123.
					if (number.Number.StartsWith("+") || number.Number.StartsWith("-"))
					{
						search_string = search_string.Replace(@"\"+number.Number, number.Number);
					}
				}

				criteria.Append(" ( ").Append(search_string).Append(" )");
			}
			catch (Exception)
			{
				criteria.Append(" ( " + LocalizationHelper.LoadString("nofilter", YA3.ResourceHelper.GetResourceManager()) + " )");
			}

			labelSearchCriteria.Text = criteria.ToString();
			ToolTips.SetToolTip(labelSearchCriteria, this.labelSearchCriteria.Text);
		} // KMWindow::Set_SearchCriteria

		/// <summary>
		/// Sets the name label and builds the title "name - suffix". If that is too wide for the
		/// title bar less 16 pixels, characters are cut from the end of the name until name plus
		/// "..." plus suffix fits. Example: available 300, suffix 80, ellipsis 12 means the name is
		/// cut to fit in 208 pixels. The loop stops at an empty name.
		/// </summary>
		private void Set_ContactFullName()
		{
			using (System.Drawing.Graphics g = this.CreateGraphics())
			{
				string suffix = " - " +  LocalizationHelper.LoadString("knowledgemanagement", YA3.ResourceHelper.GetResourceManager());
				string name = this.kmService.KMToDisplayName(contact);
			
				// Save the contact's full name for use elsewhere
				this.labelContactName.Tag = this.labelContactName.Text;
				this.labelContactName.Text = name;

				int a_title_width = this.titleBar.AvailableTextWidth-16;
				int suffix_width = StringTools.MeasureAccurateStringWidth(g, suffix, titleBar.Font);
				if ( StringTools.MeasureAccurateStringWidth(g, name, titleBar.Font) > a_title_width - suffix_width )
				{
					int ellipsis_width = StringTools.MeasureAccurateStringWidth(g, "...", titleBar.Font);
					while ( name.Length > 0 && StringTools.MeasureAccurateStringWidth(g, name, titleBar.Font) > a_title_width - (suffix_width + ellipsis_width) )
					{
						name = name.Substring(0, name.Length-1);
					}
					titleBar.Text = name + "..." + suffix;
				}
				else
				{
					this.titleBar.Text = name+suffix;
				}

				// The form's own Text is kept equal to the custom title bar text.
				this.Text = this.titleBar.Text;
			}
		} // KMWindow::Set_ContactFullName

		/// <summary>
		/// Builds the menu-text-to-type-codes table only once. Each array is written in ascending
		/// order, which LoadAssociations depends on. Two menu items with identical localized text
		/// would make Hashtable.Add throw.
		/// </summary>
		private void Init_menuItemToFilter()
		{
			if ( this.menuItemToFilter != null )
				return;

			this.menuItemToFilter = new Hashtable();
			this.menuItemToFilter.Add( this.email_menuItem.Text, new uint[] { 100 } );
			this.menuItemToFilter.Add( this.contacts_menuItem.Text, new uint[] { 101 } );
			this.menuItemToFilter.Add( this.msword_menuItem.Text, new uint[] { 200, 201 } );
			this.menuItemToFilter.Add( this.msexcel_menuItem.Text, new uint[] { 202, 203 } );
			this.menuItemToFilter.Add( this.pdf_menuItem.Text, new uint[] { 204 } );
			this.menuItemToFilter.Add( this.html_menuItem.Text, new uint[] { 205, 206 } );
			this.menuItemToFilter.Add( this.xml_menuItem.Text, new uint[] { 207 } );
			this.menuItemToFilter.Add( this.text_menuItem.Text, new uint[] { 208 } );
			this.menuItemToFilter.Add( this.other_menuItem.Text, new uint[] { 209, 210, 211, 212, 213, 214, 215, 216, 217, 218,
																			  219, 220, 221, 222, 223, 224, 225, 226, 227, 999} );
			this.menuItemToFilter.Add( this.nofiltering_menuItem.Text, new uint[] { 100, 101, 102, 103, 104, 105, 199, 200, 201, 202, 
																					203, 204, 205, 206, 207, 208, 209, 210, 211, 212,
																					213, 214, 215, 216, 217, 218, 219, 220, 221, 222,
																					223, 224, 225, 226, 227, 999} );
			// Every new window starts on the no-filtering entry, so all listed type codes are
			// shown.
			SetDefaultFilter();
		} // KMWindow::Init_menuItemToFilter

		private void SetDefaultFilter()
		{	// 'No filtering'
			doc_filter = this.menuItemToFilter[nofiltering_menuItem.Text] as uint[];
			labelFilter.Text = nofiltering_menuItem.Text;
		} // KMWindow::SetDefaultFilter


		/// <summary>
		/// Hooks row add/remove handlers before RowType is set and rows are created, so each row
		/// control gets its double-click handler. View updates stay disabled until
		/// LoadAssociationsIntoList enables them once results arrive.
		/// </summary>
		private void InitializeInfoList()
		{
			this.AttachToInfoList();
			this.listView.RowType = typeof(KMInformationListItem);

			this.listController = new ArrayListViewController();
			this.listController.SelectedRowsChanged += new EventHandler(this.OnInfoListItemSelected);
			
			this.listController.DisableViewUpdates();
			this.listController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;
			this.listController.TopRow = 0;
			this.listController.AddView(this.listView);
		} // KMWindow::InitializeInfoList

		/// <summary>
		/// Re-assign the controller's row data and update the view.
		/// </summary>
		private void LoadAssociationsIntoList()
		{
			// Updates are suspended while the rows are rebuilt, so the view never draws a
			// half-filled list. The detail pane is refreshed afterwards from whatever is selected,
			// and cleared if nothing is.
			this.listController.DisableViewUpdates();

			LoadAssociations();
			this.listController.RowData = this.listRowsDataToDisplay;

			this.listController.EnableViewUpdates();
			this.listController.UpdateView();

			UpdateAssociationView( GetSelectedRowData() );
		} // KMWindow::LoadAssociationsIntoList

		/// <summary>
		/// Re-sort the list.  Let grid don't sort itself.
		/// </summary>
		private void ResortList()
		{
			this.listController.DisableViewUpdates();
			KMInformationListData previously_selected = GetSelectedRowData();

			this.listRowsDataToDisplay.Sort();
			if (previously_selected != null)
			{
				// IndexOf is 0-based, so idx is the 1-based position; a row not found gives 0.
				int idx = this.listRowsDataToDisplay.IndexOf(previously_selected) + 1;
				if (idx >= this.listController.TopRow + this.listView.RowsVisible)
				{
					this.listController.TopRow = idx - this.listView.RowsVisible + 1;
				}
				else if (idx <= this.listController.TopRow)
				{
					this.listController.TopRow = idx-1;
				}
			}

			this.listController.EnableViewUpdates();
			this.listController.UpdateView();
		} // KMWindow::ResortList

		private void AttachToInfoList()
		{
			this.listView.RowAdded += new ListViewRowEventHandler(this.InfoListRowAddedHandler);
			this.listView.RowRemoved += new ListViewRowEventHandler(this.InfoListRowRemovedHandler);


		} // KMWindow::AttachToInfoList

		/// <summary>
		/// Called from Dispose to undo AttachToInfoList before the list view is disposed.
		/// </summary>
		private void DetachFromInfoList()
		{
			this.listView.RowAdded -= new ListViewRowEventHandler(this.InfoListRowAddedHandler);
			this.listView.RowRemoved -= new ListViewRowEventHandler(this.InfoListRowRemovedHandler);

		} // KMWindow::DetachFromInfoList

		/// <summary>
		/// Helper to get the currently selected row in the list.
		/// </summary>
		/// <returns>Can return null.</returns>
		private KMInformationListData GetSelectedRowData()
		{	// Get the selected row
			// The controller is in single-selection mode, so at most the first entry matters. A
			// row that is not KMInformationListData also yields null.
			System.Collections.Generic.List<IRowData> selected = this.listController.GetSelectedRows();
			if (selected.Count <= 0)
				return null;
			
			return selected[0] as KMInformationListData;
		} // KMWindow::GetSelectedRowData

		/// <summary>
		/// Helper to update the information about an association when it is selected.
		/// </summary>
		/// <param name="data">The information about the selected association.  Can be null.</param>
		private void UpdateAssociationView(KMInformationListData data)
		{
			if (data == null)
			{	// Clear the fields before returning
				this.labelFile.Text = "";
				this.labelLocation.Text = "";
				ToolTips.SetToolTip(this.labelFile, null);
				ToolTips.SetToolTip(this.labelLocation, null);
				this.buttonOpen.Enabled = false;
				this.buttonDelete.Enabled = false;
				return;
			}

			Association assoc = data.Association;
			this.labelFile.Text = assoc.Document.Name;
			this.labelLocation.Text = assoc.Document.Location;
			ToolTips.SetToolTip(this.labelFile, this.labelFile.Text);
			ToolTips.SetToolTip(this.labelLocation, this.labelLocation.Text);

			this.buttonOpen.Enabled = assoc.Document.CanDisplay;
			this.buttonDelete.Enabled = data.IsForcedAssociation;
		} // KMWindow::UpdateAssociationView

		/// <summary>
		/// Helper method that creates and displays an error window.
		/// </summary>
		/// <param name="errorResource">Resource Key, to look up LocalizationHelper.LoadString name.</param>
		/// <param name="details">Included error details.</param>
		private void ShowMessageBox(string errorResource, string details)
		{
			if ( this.modalMessageForm == null )
			{
				this.modalMessageForm = MessageHelper.ShowMessage(
					"kmwindow","kmwindow",
					errorResource, details,
					YA3.ResourceHelper.GetResourceManager());

				this.modalMessageForm.Closed += new System.EventHandler(this.messageBox_Closed);
			}
			this.modalMessageForm.BringToFront();
		} // KMWindow::ShowMessageBox

		/// <summary>
		/// Rebuilds the displayed rows from associationList, keeping an association only if its
		/// document type code is in doc_filter. Example: with filter {200, 201}, a type of 201 is
		/// found at index 1 and kept, while 204 gives a negative result and is skipped. The result
		/// is then sorted with the current comparison.
		/// </summary>
		private void LoadAssociations()
		{
			listRowsDataToDisplay.Clear();

			ArrayList doc_filter_list = new ArrayList(
				(ICollection)this.doc_filter);
			foreach( Association assoc in associationList )
			{
				if ( doc_filter_list.BinarySearch((uint)assoc.Document.DocumentType) >= 0 )
				{
					KMInformationListData row_data = new KMInformationListData(assoc, this.comparison_method);
					listRowsDataToDisplay.Add(row_data);
				}
			}
			listRowsDataToDisplay.Sort();
		} // KMWindow::LoadAssociations

		/// <summary>
		/// Looks up stored bounds under the type's full name, with the ID appended when it is
		/// positive (for ID 3, the name followed by 3). Without stored settings, the window is
		/// centred if no other window exists, or otherwise placed 25 pixels right of and below the
		/// last one, at a default size of 488 by 352.
		/// </summary>
		private void LoadSettings()
		{
			if ( this.storeService != null )
			{
				this.settings = this.storeService[(this.ID > 0 ? this.GetType().FullName+this.ID : this.GetType().FullName)] as KMWindowSettings;
			}

			if ( this.settings == null )
			{
				this.settings = new KMWindowSettings();

				KMWindow last_window = KMWindowController.Instance.GetLastKMWindow();
				if ( last_window == null )
				{
					this.StartPosition = FormStartPosition.CenterScreen;
				}
				else
				{
					this.StartPosition = FormStartPosition.Manual;
					Point cascade_pos = last_window.Location;
					cascade_pos.X+=25;
					cascade_pos.Y+=25;
					this.Location = cascade_pos;
				}

				this.settings.location = this.Location;
				this.settings.size = new System.Drawing.Size(488, 352);
			}
		} // KMWindow::LoadSettings

		
		/// <summary>
		/// Duplicates are detected with ArrayList.Contains, so this relies on Association equality.
		/// A duplicate shows a message and changes nothing.
		/// </summary>
		private void AddAssociation(Association association)
		{
			// Redundancy check.
			if ( !this.associationList.Contains(association) )
			{
				this.createdAssociations.Add(association);
				this.associationList.Add(association);
			}
			else
			{
				this.ShowMessageBox("associationalreadyexists", "");
				return; // no change
			}

			// Add to list
			KMInformationListData data = new KMInformationListData(association, this.comparison_method);
			// The new row is appended at the end rather than sorted in. The next line scrolls it
			// into view: with TopRow 0 and 8 visible rows, a 13th row gives idx 13 and TopRow
			// 13-8+1 = 6.
			this.listRowsDataToDisplay.Add(data);
			
			int idx = this.listRowsDataToDisplay.IndexOf(data) + 1;
			if (idx >= this.listController.TopRow + this.listView.RowsVisible)
			{
				this.listController.TopRow = idx - this.listView.RowsVisible + 1;
			}

			// Select the new item
			this.listController.Select(data);

			this.listView.UpdateView();
			this.listView.Refresh();
			UpdateAssociationView(data);
		} // KMWindow::AddAssociation

		/// <summary>
		/// Common code for adding an association to a file item.
		/// </summary>
		/// <param name="filename">The file to associate with the contact.</param>
		private void AddFileAssociation(string filename)
		{
			// Files whose type the file system source cannot classify are rejected with a message
			// before any association is built.
			if (FileSystemDataSource.GetDocumentType(filename) == DocumentType.Unknown)
			{
				ShowMessageBox("fileitemunknown", "");
				return;
			}

			Document document = new Document(filename, "", FileSystemDataSource.GetDocumentType(filename));

			AddAssociationHelper(document);
		} // KMWindow::AddfileAssociation

		/// <summary>
		/// Common code for adding an association to an Outlook item.
		/// </summary>
		/// <param name="item">The Outlook item to associate with the contact.</param>
		private void AddOutlookAssociation(string item)
		{
			// Same check as for files, but using the Outlook source; the document is then fetched
			// by its item ID.
			if (OutlookDataSource.GetDocumentType(item) == DocumentType.Unknown)
			{
				ShowMessageBox("outlookitemunknown", "");
				return;
			}

			OutlookDataSource outlookDataSource = new OutlookDataSource();
			Object document = outlookDataSource.GetDocumentFromID(item);
			AddAssociationHelper(document);
		} // KMWindow::AddOutlookAssociation

		/// <summary>
		/// Common code for creating an association and adding it to the collection & list.
		/// </summary>
		/// <param name="document"></param>
		private void AddAssociationHelper(Object document)
		{
			Association association = new SyriFen.Search.KMSearch.Association();
			association.AssociationType = AssociationType.Forced;
			association.Document = document as Document;
			association.Contact = this.contact;

			AddAssociation(association);
		} // KMWindow::AddAssociationHelper

		/// <summary>
		/// Runs on a thread-pool thread so opening a document does not block the window. Anything
		/// that is not a Document is ignored.
		/// </summary>
		private static void DisplayItemThread(Object ostate)
		{
			Document document = ostate as SyriFen.Search.KMSearch.Document;
			if (document != null)
			{
				document.Display();
			}
		} // DisplayItemThread

		/// <summary>
		/// Swaps fonts between the old and new sort headers, so the new header takes the marked
		/// font. When the label is already the sorted column, the swap leaves both unchanged.
		/// </summary>
		private void switchfont(Label label)
		{
			Font store = this.sortedColumn.Font;
			this.sortedColumn.Font = label.Font;
			this.sortedColumn = label;
			this.sortedColumn.Font = store;
		} // KMWindow::switchfont

		/// <summary>
		/// Called by each loader when it finishes and by OnLoad; it does nothing until both done
		/// flags are set. HaveKnowledge is raised only when at least one association was found, and
		/// adding new files is enabled only now.
		/// </summary>
		private void OnResults()
		{
			if ( this.kmsearch_done && this.assocget_done )
			{
				this.ellipsisLabel1.Visible = false;
				this.ellipsisLabel1.Update();

				if ( this.associationList.Count > 0 )
				{
					if (this.HaveKnowledge != null)
					{
						this.HaveKnowledge(this, EventArgs.Empty);
					}
				}

				LoadAssociationsIntoList();
				this.buttonNewFile.Enabled = true;
			}
		} // KMWindow::OnResults


		#region Event handlers
		[OneWay]
		private void OnStockPaintObjectsChanged()
		{
			if (disposed)
			{
				return;
			}

			// Re-applies the themed text colour to the headers and detail labels, recolours the
			// star image and repaints everything.
			this.labelType.ForeColor = AppColors.FlatControl.Text.Color;
			this.labelName.ForeColor = AppColors.FlatControl.Text.Color;
			this.labelScore.ForeColor = AppColors.FlatControl.Text.Color;
			this.labelDate.ForeColor = AppColors.FlatControl.Text.Color;

			this.labelFile.ForeColor = AppColors.FlatControl.Text.Color;
			this.labelFileDesc.ForeColor = AppColors.FlatControl.Text.Color;
			this.labelLocation.ForeColor = AppColors.FlatControl.Text.Color;
			this.labelLocationDesc.ForeColor = AppColors.FlatControl.Text.Color;

			this.pictureBoxStar.Image = AppColors.FlatControl.ReplaceColor(this.pictureBoxStar.Image, AppColors.FlatControl.Text.Color);

			this.Invalidate(true);
		} // KMWindow::OnStockPaintObjectsChanged

		private void InfoListRowAddedHandler(object sender, ListViewRowEventArgs e)
		{
			// Add each row's double click event to a helper method
			e.RowControl.Control.DoubleClick += new EventHandler(OnInfoListItemDoubleClick);
		} // KMWindow::InfoListRowAddedHandler

		private void InfoListRowRemovedHandler(object sender, ListViewRowEventArgs e)
		{
			// Remove each row's double click event.. but do you really have to?  since its being removed?
			e.RowControl.Control.DoubleClick -= new EventHandler(OnInfoListItemDoubleClick);
		} // KMWindow::InfoListRowRemovedHandler

		/// <summary>
		/// Event handler when one of the message boxes created by this code is closed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void messageBox_Closed(object sender, System.EventArgs e)
		{	// Remove event handler and set to null
			if (modalMessageForm != null)
			{
				modalMessageForm.Closed -= new System.EventHandler(this.messageBox_Closed);
			}
			modalMessageForm = null;
		} // KMWindow::messageBox_Closed

		/// <summary>
		/// Pending removals are sent before additions, each through the manager's async calls, and
		/// the window closes without waiting for them to finish.
		/// </summary>
		private void OKButtonClickHandler(object sender, System.EventArgs e)
		{
			this.saving_changes = true;
			// Remove Items from deleted-associations list and delete them
			foreach (Association assoc in deletedAssociations)
			{
				this.assocService.AsyncDeleteAssociation(assoc);
			}

			// Add al created-associations list and add them
			foreach (Association assoc in createdAssociations)
			{
				this.assocService.AsyncAddAssociation(assoc);
			}
			
			Close();
		} // KMWindow::OKButtonClickHandler

		private void CancelButtonClickHandler(object sender, System.EventArgs e)
		{
			Close();
		} // KMWindow::CancelButtonClickHandler

		private void CloseButtonClickHandler()
		{
			Close();
		} // KMWindow::CloseButtonClickHandler

		private void MinimizeButtonClickHandler()
		{
			if (disposed)
			{
				return;
			}

			// Focus is moved to the list first so the minimize button does not keep it.
			this.listView.Focus();	// move focus off the minimized button
			this.WindowState = FormWindowState.Minimized;
		} // KMWindow::MinimizeButtonClickHandler

		private void OnInfoListItemSelected(object sender, EventArgs e)
		{	// Update the info by the selected item
			KMInformationListData data = GetSelectedRowData();

			if (data == null)
			{
				UpdateAssociationView(null);
				return;
			}

			// Repaints the list for the new selection before the detail pane is refreshed.
			this.listView.Refresh();
			UpdateAssociationView(data);
		} // KMWindow::OnInfoListItemSelected

		private void OnInfoListItemDoubleClick(object sender, EventArgs e)
		{	// Same as opening..
			OnOpen(sender, e);
		} // KMWindow::OnInfoListItemDoubleClick

		private void OnOpen(object sender, EventArgs e)
		{	
			KMInformationListData data = GetSelectedRowData();
			if (data != null)
			{
				// The document is passed as the work item's state, so the background thread
				// touches no form members.
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(KMWindow.DisplayItemThread), data.Association.Document);
			}
		} // KMWindow::OnOpen

		/// <summary>
		/// Deletes the selected item.
		/// </summary>
		private void OnDelete(object sender, System.EventArgs e)
		{	// cannot delete placeholder associations
			// Only Forced associations can be removed. Placeholder rows from the search stay, even
			// if the button is somehow clicked.
			KMInformationListData data = GetSelectedRowData();
			if (data != null && data.Association.AssociationType == AssociationType.Forced)
			{
				// Remove the item from the association list
				this.associationList.Remove(data.Association);

				if ( this.createdAssociations.Contains(data.Association) )
				{	// do not bother adding it to the deletion list
					this.createdAssociations.Remove(data.Association);
				}
				else
				{	// Add to deleted-association list
					this.deletedAssociations.Add(data.Association);
				}
				
				// Select appropriate next element
				int idx = this.listController.IndexOf(data);
				IRowData next_row_data = null;

				if (idx > 0 && idx == this.listController.RowCount - 1)
				{	// We're removing the last row, so select the previous one in the list
					this.listController.GetRowAt(idx - 1, ref next_row_data);
				}
				else if (this.listController.RowCount > 1)
				{	// Select the next item in the list
					this.listController.GetRowAt(idx + 1, ref next_row_data);
				}

				// Remove the item from the row data collection
				this.listRowsDataToDisplay.Remove(data);
				this.listView.UpdateView();
				this.listView.Refresh();

				if (next_row_data != null)
				{
					this.listController.Select(next_row_data);
				}

				// Update the information to fit the next selected row
				UpdateAssociationView(GetSelectedRowData());
			}
		} // KMWindow::OnDelete

		/// <summary>
		/// Offers a single-file picker starting in the personal folder, with one "all files" filter
		/// whose label comes from resources in the OS-matching culture. A cancelled or failed
		/// dialog adds nothing.
		/// </summary>
		private void OnNewAssociation(object sender, System.EventArgs e)
		{
			this.openFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            this.openFileDialog1.Multiselect = false;
			StringBuilder sb = new StringBuilder();
			ResourceManager rm = YA3.ResourceHelper.GetResourceManager();

			sb.Append(rm.GetString("rs_document_files", OSCI) + " (");
			sb.Append("*.*)|*.*");
			this.openFileDialog1.Filter = sb.ToString();
			this.openFileDialog1.FilterIndex =1 ;
			this.openFileDialog1.RestoreDirectory = true ;
			
			try
			{
				if (this.openFileDialog1.ShowDialog()!= DialogResult.OK)
				{
					this.listView.Focus();	// remove focus from the minimized button
					return;
				}
			}
			catch (Exception ex)
			{
				Log.LogError("KMWindow", "Unexpected error", ex);
				return;
			}

			this.listView.Focus();	// remove focus from the minimized button
			AddFileAssociation(this.openFileDialog1.FileName);
		} // KMWindow::OnNewAssociation

		private void kmService_KMNameDisplayFormatChanged(object sender, System.EventArgs e)
		{
			this.Set_ContactFullName();
		} // KMWindow::kmService_NameDisplayFormatChanged

		/// <summary>
		/// Shows the filter menu under the filter box, or under its right edge in right-to-left
		/// layout. label4 is shifted by one pixel while the menu is open to look pressed, then
		/// shifted back.
		/// </summary>
		private void OnFilterDropDown(object sender, System.EventArgs e)
		{

			if (ignore_OnFilterDropDown)
			{	// Don't drop down, this is a double-click, single-click will be allowed
				// to open it up on return.
				ignore_OnFilterDropDown = false;
				return;
			}
			Point menu_show_at;
			if (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
			{	// I could not figure out how to get the menu to drop down from the right using
				// a standard context menu.
				menu_show_at = this.controlOutline3.PointToScreen(
					new Point(this.controlOutline3.Width - 2, this.controlOutline3.Height - 2));
			}
			else
			{
				menu_show_at = this.controlOutline3.PointToScreen(
					new Point(2, this.controlOutline3.Size.Height - 2));
			}

			this.menuitem_selected = false;
			
			// 'push in' button picture
			Point offset = this.label4.Location;
			if (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
			{
				offset.Offset(-1, 1);
			}
			else
			{
				offset.Offset(1, 1);
			}
			this.label4.Location = offset;
			
			this.controlOutline3.Refresh();
			
			// ContextMenu.Show returns only after the menu closes, so menuitem_selected tells
			// whether an item was chosen during it.
			contextMenu1.Show(this, PointToClient(menu_show_at));
			
			// 'pop out' button picture
			if (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
			{
				offset.Offset(1, -1);
			}
			else
			{
				offset.Offset(-1, -1);
			}
			this.label4.Location = offset;
			this.controlOutline3.Refresh();

			// If the menu was closed by a click event
			//  on the two lableFilter, its' event is already
			//  firing, they will try to open the menu again
			//  causing a hang.. so we have to ignore their events
			if (!this.menuitem_selected)
			{
				System.Windows.Forms.Control[] ctrls = {
														   this.labelFilter, this.label4
													   };

				foreach (System.Windows.Forms.Control c in ctrls)
				{
					Point p = c.PointToClient(System.Windows.Forms.Cursor.Position);
					Rectangle r = new Rectangle(new Point(0,0), c.Size);
					if (r.Contains(p))
					{
						this.ignore_OnFilterDropDown = true;
						return;
					}
				}
			}
		} // KMWindow::OnFilterDropDown

		/// <summary>
		/// Separator and submenu-only items have no Click handler, so every sender here is a menu
		/// item whose text is a key in menuItemToFilter. The list is rebuilt with the new filter.
		/// </summary>
		private void OnMenuItemClicked(object sender, System.EventArgs e)
		{	// Only applicable if user chooses an item from the list
			if (!(sender is MenuFormMenuItem))
				return;

			this.menuitem_selected = true;

			MenuFormMenuItem item = sender as MenuFormMenuItem;

			doc_filter = menuItemToFilter[item.Text] as uint[];
			this.labelFilter.Text = item.Text;
			this.LoadAssociationsIntoList();
		} // KMWindow::OnMenuItemClicked

		/// <summary>
		/// Raised from OnResults once both lookups are done and at least one association exists.
		/// </summary>
		[SyriFen.Library.Advisory.SoundAttribute("YA_KMPopup", "KnowledgeAvailableSoundLabel")]
		public event EventHandler HaveKnowledge;

		/// <summary>
		/// Aborted searches and results for any other job ID are ignored. Once the job matches,
		/// searchId is cleared so OnClosing no longer cancels it. Items from a successful search
		/// are appended to associationList, an error shows a message, and in both cases the search
		/// is marked done.
		/// </summary>
		private void OnSearchComplete(ISearchResults results)
		{
			if ( this.disposed ) return;

			if ( results.CompletionCode == SearchCompletionCode.Abort ) return;
			if ( results.SearchJobID != this.searchId ) return;
			if ( results.SearchJobID == this.searchId ) this.searchId = null;

			if (results.CompletionCode == SearchCompletionCode.OK)
			{	// Update search results with asscoiations to display?
				foreach(object item in results.Items)
				{
					this.associationList.Add(item as Association);
				}
			}
			else if (results.CompletionCode == SearchCompletionCode.Error)
			{	// Something went wrong, log will show details.
				
				this.ShowMessageBox("errorretrievingsearchresults", results.Exception.Message);
			}

			this.kmsearch_done = true;
			this.OnResults();
		} // KMWindow::OnSearchComplete

		/// <summary>
		/// A null result array means the lookup failed. The lookup is marked done either way, so
		/// OnResults can still fill the list.
		/// </summary>
		private void OnGetAssociations(Association[] results)
		{
			if ( this.disposed ) return;

			if (results != null)
			{	// Update search results with asscoiations to display?
				foreach(Association assoc in results)
				{
					this.associationList.Add(assoc);
				}
			}
			else
			{	// Something went wrong, log will show details.
				ShowMessageBox("errorretrievingassociations", "");
			}

			this.assocget_done = true;
			this.OnResults();
		} // KMWindow::OnGetAssociations

		/// <summary>
		/// Reacts to associations added outside this window's own commit, but only for this contact
		/// and only when the add succeeded, then rebuilds the list.
		/// </summary>
		private void OnAssociationAdded(Object sender, AssociationEventArgs args)
		{
			if ( this.disposed ) return;

			if ( this.saving_changes ) return; // already updated the data structs

			if (args.Exception == null && this.contact.Equals(args.Association.Contact))
			{	// add new associations to the association list and reload
				associationList.Add(args.Association);
				LoadAssociationsIntoList();
			}
		} // KMWindow::OnAssociationAdded

		private void OnAssociationDeleted(Object sender, AssociationEventArgs args)
		{
			if ( this.disposed ) return;

			if ( this.saving_changes ) return; // already updated the data structs

			if (args.Exception == null && this.contact.Equals(args.Association.Contact))
			{	// Remove associations from the association list and reload
				associationList.Remove(args.Association);
				LoadAssociationsIntoList();
			}
		} // KMWindow::OnAssociationDeleted

		/// <summary>
		/// The first click on a new column sorts it ascending and marks its header; a click while
		/// the column is sorted ascending flips it to descending. Score and date behave the same
		/// way but start descending.
		/// </summary>
		private void OnSortType(object sender, System.EventArgs e)
		{	// set sort property to SortType by date..
			if (this.comparison_method.setting == AssociationComparisonType.ByTypeAsc)
			{
				this.comparison_method.setting = AssociationComparisonType.ByTypeDesc;
			}
			else
			{
				this.comparison_method.setting = AssociationComparisonType.ByTypeAsc;
				this.switchfont(this.labelType);
			}

			ResortList();
		} // KMWindow::OnSortType

		private void OnSortName(object sender, System.EventArgs e)
		{	// Set sort property to name..
			if (this.comparison_method.setting == AssociationComparisonType.ByNameAsc)
			{
				this.comparison_method.setting = AssociationComparisonType.ByNameDesc;
			}
			else
			{
				this.comparison_method.setting = AssociationComparisonType.ByNameAsc;
				this.switchfont(this.labelName);
			}

			ResortList();
		} // KMWindow::OnSortName
		
		private void OnSortScore(object sender, System.EventArgs e)
		{	// Set sort property to score..
			if (this.comparison_method.setting == AssociationComparisonType.ByScoreDesc)
			{
				this.comparison_method.setting = AssociationComparisonType.ByScoreAsc;
			}
			else
			{
				this.comparison_method.setting = AssociationComparisonType.ByScoreDesc;
				this.switchfont(this.labelScore);
			}
			ResortList();
		} // KMWindow::OnSortScore

		private void OnSortDate(object sender, System.EventArgs e)
		{	// Set sort property to date..
			if (this.comparison_method.setting == AssociationComparisonType.ByDateDesc)
			{
				this.comparison_method.setting = AssociationComparisonType.ByDateAsc;
			}
			else
			{
				this.comparison_method.setting = AssociationComparisonType.ByDateDesc;
				this.switchfont(this.labelDate);
			}
			ResortList();
		} // KMWindow::OnSortDate

		/// <summary>
		/// Adding files stays disabled until both lookups finish. If starting either lookup throws,
		/// its flag is set here so OnResults is not blocked. When both end up done at once,
		/// OnResults is called directly.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			this.buttonNewFile.Enabled = false;

			try
			{
				this.searchId = kmService.SearchContact(this.contact, new SyriFen.Search.Engine.SearchCompleteHandler(this.OnSearchComplete) );
			}
			catch (Exception ex)
			{
				// A missing search field is an acceptable condition for searching;
				// don't bother the user with it.
				if (!(ex is NoSearchFieldException))
				{
					ShowMessageBox("failtoinitiatesearch", ex.Message);
				}
				searchId = null;
				this.kmsearch_done = true;
			}

			try
			{
				this.assocService.AsyncGetAssociationsForContact(this.contact, new GetAssociationsHandler(this.OnGetAssociations));
			}
			catch (Exception exception)
			{
			    ShowMessageBox(LocalizationHelper.LoadString("rs_failtoretrieveassociations", YA3.ResourceHelper.GetResourceManager()), exception.Message);
				this.assocget_done = true;
			}

			if (this.kmsearch_done && this.assocget_done)
			{
				this.OnResults();
			}
		} // KMWindow.OnLoad
		
		/// <summary>
		/// Only UpdateContact operations whose ID list includes this contact refresh the name,
		/// search criteria and header layout.
		/// </summary>
		private void contactsService_PIMChanged(object sender, PIMChangedEventArgs args)
		{
			// Only updates to this window's own contact refresh the name and search
			// criteria.
			if ( args.Operation == SyriFen.Contacts.Operation.UpdateContact && this.contact != null )
			{
				foreach ( int cid in args.IDs )
				{				
					if ( this.contact.ID == cid )
					{
						this.Set_ContactFullName();
						this.Set_SearchCriteria();
						this.Fit_ContactNameLabel();
						break;
					}
				}
			}
		} // KMWindow::contactsService_PIMChanged

		/// <summary>
		/// Layout is redone on every non-minimized resize. The title is rebuilt only while the
		/// window is visible.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if ( this.WindowState != FormWindowState.Minimized )
			{
				if ( this.Visible )
				{
					this.Set_ContactFullName();
				}
				this.Fit_ContactNameLabel();
			}
		} // KMWindow::OnResize

		/// <summary>
		/// While a message form is open, activation is handed to it. Otherwise the side bar is
		/// shown undimmed.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			if ( this.modalMessageForm != null )
			{
				this.modalMessageForm.Activate();
			}
			else
			{
				this.sideBar.Dimmed = false;
			}
		} // KMWindow::OnActivated

		protected override void OnDeactivate(EventArgs e)
		{
			if ( !this.disposed )
			{
				this.sideBar.Dimmed = true;
			}
			base.OnDeactivate (e);
		} // KMWindow::OnDeactivate

		/// <summary>
		/// Bounds are saved under the same key LoadSettings reads, and only when the window is not
		/// minimized, so a minimized position is never stored. A search still running is cancelled.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if ( this.WindowState != FormWindowState.Minimized )
			{
				KMWindowSettings settings = new KMWindowSettings();
				settings.location = this.Location;
				settings.size = this.Size;
				this.storeService[(this.ID > 0 ? this.GetType().FullName+this.ID : this.GetType().FullName)] = settings;
			}

			if ( this.kmService != null && this.searchId != null && this.searchId.Length > 0 )
			{
				this.kmService.CancelSearching(this.searchId);
			}
			base.OnClosing (e);
		} // KMWindow::OnClosing

		/// <summary>
		/// disposed is set first, so event handlers that still fire during or after teardown return
		/// early. Each service subscription made in the constructor is removed, and the list
		/// controller and list view are detached and disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Notify events that we are already disposed
			this.disposed = true;

			if( disposing )
			{
				if (this.contactsService != null)
				{
					this.contactsService.PIMChanged -= new PIMChangedEventHandler(contactsService_PIMChanged);
					this.contactsService = null;
				}

				if (assocService != null)
				{
					this.assocService.AssociationAdded -= new AssociationEventHandler(OnAssociationAdded);
					this.assocService.AssociationDeleted -= new AssociationEventHandler(OnAssociationDeleted);
					this.assocService = null;
				}

				if ( this.kmService != null )
				{
					// event removal is overkill -- hopefull KMService was disposed already4
					kmService.KMNameDisplayFormatChanged -= new EventHandler(kmService_KMNameDisplayFormatChanged);
					kmService = null;
				}

				if (this.listController != null)
				{
					this.listController.SelectedRowsChanged -= new EventHandler(this.OnInfoListItemSelected);
					this.listController.Dispose();
					this.listController = null;
				}

				if ( this.pictureBoxStar != null )
				{
					this.pictureBoxStar.Image = null;
					this.pictureBoxStar = null;
				}

				if (components != null)
				{
					components.Dispose();
				}
				AppColors.Changed -= new MethodInvoker(this.OnStockPaintObjectsChanged);

				if (this.listView != null)
				{
					this.DetachFromInfoList();
					this.listView.Dispose();
				}
				this.listView = null;
			}

			base.Dispose( disposing );
		} // KMWindow::Dispose

		

		/// <summary>
		/// Adds the minimize box and system menu styles and removes the maximize box. MaximumSize
		/// is also capped at 800 by 500 in the constructor.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style |= ((0x00020000) | (0x00080000) /* WS_MINIMIZEBOX | WS_SYSMENU */);
				cp.Style &= ~((0x00010000) /* WS_MAXIMIZEBOX */);
				return cp;
			}
		} // KMWindow::CreateParams

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (this.disposed)
			{
				return;
			}

			ActionListService actionListService = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionListService != null)
			{
				// Asks the action list service to run its "ShowHelp" action with this window and
				// the page name KM.html. Nothing is asked when the service is not registered.
				actionListService.ExecuteAction("ShowHelp", this, new object[] {"KM.html"});
			}
			base.OnHelpRequested (hevent);
		} // KMWindow::OnHelpRequested

		#endregion
		#region Windows form designer KMWindow
		/// <summary>
		/// Designer layout: the filter menu has six top-level entries, and menuItem4 holds a
		/// submenu of eight. The entries with no Click handler (menuItem3, menuItem4, menuItem11,
		/// menuItem13) are not keys in menuItemToFilter. The list view's drag events and the form's
		/// Load event are hooked here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KMWindow));
			this.sideBar = new SyriFen.Controls.SideBarControl();
			this.titleBar = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.labelSearchCriteria = new SyriFen.Controls.EllipsisLabel();
			this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
			this.controlOutline3 = new SyriFen.Controls.ControlOutline();
			this.label4 = new SyriFen.Controls.FlatLabel();
			this.labelFilter = new SyriFen.Controls.FlatLabel();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.labelContactName = new SyriFen.Controls.EllipsisLabel();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.labelLocation = new SyriFen.Controls.FlatLabel();
			this.labelFile = new SyriFen.Controls.FlatLabel();
			this.labelLocationDesc = new SyriFen.Controls.FlatLabel();
			this.labelFileDesc = new SyriFen.Controls.FlatLabel();
			this.buttonNewFile = new SyriFen.Controls.ButtonControl();
			this.buttonDelete = new SyriFen.Controls.ButtonControl();
			this.buttonOpen = new SyriFen.Controls.ButtonControl();
			this.labelScore = new SyriFen.Controls.FlatLabel();
			this.labelForcedAssociation = new SyriFen.Controls.FlatLabel();
			this.pictureBoxStar = new System.Windows.Forms.PictureBox();
			this.labelDate = new SyriFen.Controls.FlatLabel();
			this.labelName = new SyriFen.Controls.FlatLabel();
			this.labelType = new SyriFen.Controls.FlatLabel();
			this.controlOutline1 = new SyriFen.Controls.ControlOutline();
			this.ellipsisLabel1 = new SyriFen.Controls.EllipsisLabel();
			this.listView = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.email_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.contacts_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.menuItem3 = new SyriFen.Controls.MenuFormMenuItem();
			this.menuItem4 = new SyriFen.Controls.MenuFormMenuItem();
			this.msword_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.msexcel_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.pdf_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.html_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.xml_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.text_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.menuItem11 = new SyriFen.Controls.MenuFormMenuItem();
			this.other_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.menuItem13 = new SyriFen.Controls.MenuFormMenuItem();
			this.nofiltering_menuItem = new SyriFen.Controls.MenuFormMenuItem();
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.dialogInnerPanel2.SuspendLayout();
			this.controlOutline3.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxStar)).BeginInit();
			this.controlOutline1.SuspendLayout();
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
			this.dialogBackgroundControl1.Controls.Add(this.labelSearchCriteria);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel2);
			this.dialogBackgroundControl1.Controls.Add(this.labelContactName);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// labelSearchCriteria
			// 
			resources.ApplyResources(this.labelSearchCriteria, "labelSearchCriteria");
			this.labelSearchCriteria.Name = "labelSearchCriteria";
			this.labelSearchCriteria.WordWrap = false;
			// 
			// dialogInnerPanel2
			// 
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Controls.Add(this.controlOutline3);
			this.dialogInnerPanel2.Controls.Add(this.label2);
			this.dialogInnerPanel2.CurveHeight = 5;
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// controlOutline3
			// 
			this.controlOutline3.Controls.Add(this.label4);
			this.controlOutline3.Controls.Add(this.labelFilter);
			resources.ApplyResources(this.controlOutline3, "controlOutline3");
			this.controlOutline3.Name = "controlOutline3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			this.label4.WordWrap = true;
			this.label4.Click += new System.EventHandler(this.OnFilterDropDown);
			// 
			// labelFilter
			// 
			resources.ApplyResources(this.labelFilter, "labelFilter");
			this.labelFilter.Name = "labelFilter";
			this.labelFilter.WordWrap = true;
			this.labelFilter.Click += new System.EventHandler(this.OnFilterDropDown);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.WordWrap = true;
			// 
			// labelContactName
			// 
			resources.ApplyResources(this.labelContactName, "labelContactName");
			this.labelContactName.Name = "labelContactName";
			this.labelContactName.WordWrap = false;
			// 
			// dialogInnerPanel1
			// 
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Controls.Add(this.labelLocation);
			this.dialogInnerPanel1.Controls.Add(this.labelFile);
			this.dialogInnerPanel1.Controls.Add(this.labelLocationDesc);
			this.dialogInnerPanel1.Controls.Add(this.labelFileDesc);
			this.dialogInnerPanel1.Controls.Add(this.buttonNewFile);
			this.dialogInnerPanel1.Controls.Add(this.buttonDelete);
			this.dialogInnerPanel1.Controls.Add(this.buttonOpen);
			this.dialogInnerPanel1.Controls.Add(this.labelScore);
			this.dialogInnerPanel1.Controls.Add(this.labelForcedAssociation);
			this.dialogInnerPanel1.Controls.Add(this.pictureBoxStar);
			this.dialogInnerPanel1.Controls.Add(this.labelDate);
			this.dialogInnerPanel1.Controls.Add(this.labelName);
			this.dialogInnerPanel1.Controls.Add(this.labelType);
			this.dialogInnerPanel1.Controls.Add(this.controlOutline1);
			this.dialogInnerPanel1.CurveHeight = 5;
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// labelLocation
			// 
			resources.ApplyResources(this.labelLocation, "labelLocation");
			this.labelLocation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.labelLocation.Name = "labelLocation";
			this.labelLocation.WordWrap = true;
			// 
			// labelFile
			// 
			resources.ApplyResources(this.labelFile, "labelFile");
			this.labelFile.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.labelFile.Name = "labelFile";
			this.labelFile.WordWrap = true;
			// 
			// labelLocationDesc
			// 
			resources.ApplyResources(this.labelLocationDesc, "labelLocationDesc");
			this.labelLocationDesc.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.labelLocationDesc.Name = "labelLocationDesc";
			this.labelLocationDesc.WordWrap = true;
			// 
			// labelFileDesc
			// 
			resources.ApplyResources(this.labelFileDesc, "labelFileDesc");
			this.labelFileDesc.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.labelFileDesc.Name = "labelFileDesc";
			this.labelFileDesc.WordWrap = true;
			// 
			// buttonNewFile
			// 
			resources.ApplyResources(this.buttonNewFile, "buttonNewFile");
			this.buttonNewFile.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.buttonNewFile.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonNewFile.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonNewFile.Image = null;
			this.buttonNewFile.Name = "buttonNewFile";
			this.buttonNewFile.Click += new System.EventHandler(this.OnNewAssociation);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonDelete.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonDelete.Image = null;
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Click += new System.EventHandler(this.OnDelete);
			// 
			// buttonOpen
			// 
			resources.ApplyResources(this.buttonOpen, "buttonOpen");
			this.buttonOpen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.buttonOpen.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonOpen.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonOpen.Image = null;
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Click += new System.EventHandler(this.OnOpen);
			// 
			// labelScore
			// 
			resources.ApplyResources(this.labelScore, "labelScore");
			this.labelScore.Name = "labelScore";
			this.labelScore.WordWrap = true;
			this.labelScore.Click += new System.EventHandler(this.OnSortScore);
			this.labelScore.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			// 
			// labelForcedAssociation
			// 
			resources.ApplyResources(this.labelForcedAssociation, "labelForcedAssociation");
			this.labelForcedAssociation.Name = "labelForcedAssociation";
			this.labelForcedAssociation.WordWrap = true;
			// 
			// pictureBoxStar
			// 
			resources.ApplyResources(this.pictureBoxStar, "pictureBoxStar");
			this.pictureBoxStar.Name = "pictureBoxStar";
			this.pictureBoxStar.TabStop = false;
			// 
			// labelDate
			// 
			resources.ApplyResources(this.labelDate, "labelDate");
			this.labelDate.Name = "labelDate";
			this.labelDate.WordWrap = true;
			this.labelDate.Click += new System.EventHandler(this.OnSortDate);
			this.labelDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			this.labelName.WordWrap = true;
			this.labelName.Click += new System.EventHandler(this.OnSortName);
			this.labelName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			// 
			// labelType
			// 
			resources.ApplyResources(this.labelType, "labelType");
			this.labelType.Name = "labelType";
			this.labelType.WordWrap = true;
			this.labelType.Click += new System.EventHandler(this.OnSortType);
			this.labelType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			// 
			// controlOutline1
			// 
			resources.ApplyResources(this.controlOutline1, "controlOutline1");
			this.controlOutline1.Controls.Add(this.ellipsisLabel1);
			this.controlOutline1.Controls.Add(this.listView);
			this.controlOutline1.Name = "controlOutline1";
			// 
			// ellipsisLabel1
			// 
			resources.ApplyResources(this.ellipsisLabel1, "ellipsisLabel1");
			this.ellipsisLabel1.Name = "ellipsisLabel1";
			this.ellipsisLabel1.WordWrap = true;
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.AllowDrop = true; // for drag-and-drop support
			this.listView.AllowMultiItemDragDrop = false;
			this.listView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(161)))), ((int)(((byte)(114)))));
			this.listView.Controller = null;
			this.listView.DefaultColorScheme = true;
			this.listView.DisableScrolling = false;
			this.listView.EverAllowTabStop = true;
			this.listView.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
			this.listView.GridLines = true;
			this.listView.IsDragSource = false;
			this.listView.Name = "listView";
			this.listView.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.listView.RowCount = 0;
			this.listView.RowHeight = 20;
			this.listView.RowType = null;
			this.listView.ScrollingEnabled = true;
			this.listView.TopIndex = 0;
			this.listView.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.listView.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.cancelButton.Image = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.CancelButtonClickHandler);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.SystemColors.Control;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.okButton.Image = null;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OKButtonClickHandler);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.email_menuItem,
																						 this.contacts_menuItem,
																						 this.menuItem3,
																						 this.menuItem4,
																						 this.menuItem13,
																						 this.nofiltering_menuItem});
			// 
			// email_menuItem
			// 
			this.email_menuItem.ContextMenu = null;
			this.email_menuItem.Index = 0;
			this.email_menuItem.MenuForm = null;
			resources.ApplyResources(this.email_menuItem, "email_menuItem");
			this.email_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// contacts_menuItem
			// 
			this.contacts_menuItem.ContextMenu = null;
			this.contacts_menuItem.Index = 1;
			this.contacts_menuItem.MenuForm = null;
			resources.ApplyResources(this.contacts_menuItem, "contacts_menuItem");
			this.contacts_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// menuItem3
			// 
			this.menuItem3.ContextMenu = null;
			this.menuItem3.Index = 2;
			this.menuItem3.MenuForm = null;
			resources.ApplyResources(this.menuItem3, "menuItem3");
			// 
			// menuItem4
			// 
			this.menuItem4.ContextMenu = null;
			this.menuItem4.Index = 3;
			this.menuItem4.MenuForm = null;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.msword_menuItem,
																					  this.msexcel_menuItem,
																					  this.pdf_menuItem,
																					  this.html_menuItem,
																					  this.xml_menuItem,
																					  this.text_menuItem,
																					  this.menuItem11,
																					  this.other_menuItem});
			resources.ApplyResources(this.menuItem4, "menuItem4");
			// 
			// msword_menuItem
			// 
			this.msword_menuItem.ContextMenu = null;
			this.msword_menuItem.Index = 0;
			this.msword_menuItem.MenuForm = null;
			resources.ApplyResources(this.msword_menuItem, "msword_menuItem");
			this.msword_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// msexcel_menuItem
			// 
			this.msexcel_menuItem.ContextMenu = null;
			this.msexcel_menuItem.Index = 1;
			this.msexcel_menuItem.MenuForm = null;
			resources.ApplyResources(this.msexcel_menuItem, "msexcel_menuItem");
			this.msexcel_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// pdf_menuItem
			// 
			this.pdf_menuItem.ContextMenu = null;
			this.pdf_menuItem.Index = 2;
			this.pdf_menuItem.MenuForm = null;
			resources.ApplyResources(this.pdf_menuItem, "pdf_menuItem");
			this.pdf_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// html_menuItem
			// 
			this.html_menuItem.ContextMenu = null;
			this.html_menuItem.Index = 3;
			this.html_menuItem.MenuForm = null;
			resources.ApplyResources(this.html_menuItem, "html_menuItem");
			this.html_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// xml_menuItem
			// 
			this.xml_menuItem.ContextMenu = null;
			this.xml_menuItem.Index = 4;
			this.xml_menuItem.MenuForm = null;
			resources.ApplyResources(this.xml_menuItem, "xml_menuItem");
			this.xml_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// text_menuItem
			// 
			this.text_menuItem.ContextMenu = null;
			this.text_menuItem.Index = 5;
			this.text_menuItem.MenuForm = null;
			resources.ApplyResources(this.text_menuItem, "text_menuItem");
			this.text_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// menuItem11
			// 
			this.menuItem11.ContextMenu = null;
			this.menuItem11.Index = 6;
			this.menuItem11.MenuForm = null;
			resources.ApplyResources(this.menuItem11, "menuItem11");
			// 
			// other_menuItem
			// 
			this.other_menuItem.ContextMenu = null;
			this.other_menuItem.Index = 7;
			this.other_menuItem.MenuForm = null;
			resources.ApplyResources(this.other_menuItem, "other_menuItem");
			this.other_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// menuItem13
			// 
			this.menuItem13.ContextMenu = null;
			this.menuItem13.Index = 4;
			this.menuItem13.MenuForm = null;
			resources.ApplyResources(this.menuItem13, "menuItem13");
			// 
			// nofiltering_menuItem
			// 
			this.nofiltering_menuItem.ContextMenu = null;
			this.nofiltering_menuItem.Index = 5;
			this.nofiltering_menuItem.MenuForm = null;
			resources.ApplyResources(this.nofiltering_menuItem, "nofiltering_menuItem");
			this.nofiltering_menuItem.Click += new System.EventHandler(this.OnMenuItemClicked);
			// 
			// KMWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "KMWindow";
			this.Load += new System.EventHandler(OnLoad);
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel2.ResumeLayout(false);
			this.controlOutline3.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.dialogInnerPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxStar)).EndInit();
			this.controlOutline1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);

		} // KMWindow::InitializeComponent
		#endregion
		#region Drag-and-drop
		/// <summary>
		/// Drops are accepted only after loading has finished, which is when buttonNewFile is
		/// enabled, and only for file system or Outlook data. Other data leaves the effect
		/// unchanged.
		/// </summary>
		private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (this.buttonNewFile.Enabled)
			{
				if (FileSystemDataSource.IsDropTarget(e.Data))
				{
					e.Effect = DragDropEffects.Copy;
				}
				else if (OutlookDataSource.IsDropTarget(e.Data))
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}


		} // KMWindow::OnDragEnter

		/// <summary>
		/// File data is checked before Outlook data. Each dropped item goes through the same path
		/// as a picked file, so unknown types and duplicates each show their own message.
		/// </summary>
		private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (FileSystemDataSource.IsDropTarget(e.Data))
			{
				string [] filenames = FileSystemDataSource.GetDropTargets(e.Data);
				foreach (string s in filenames)
				{
					this.AddFileAssociation(s);
				}
			}
			else if (OutlookDataSource.IsDropTarget(e.Data))
			{
				string [] items = OutlookDataSource.GetDropTargets(e.Data);
				foreach (string s in items)
				{
					this.AddOutlookAssociation(s);
				}
			}
		} // KMWindow::OnDragDrop

		#endregion

		#region ISoundScheme Members

		/// <summary>
		/// Returns true for every key and file, without playing anything itself.
		/// </summary>
		public bool HandlePlaySound(string appkey, string sndkey, string wavfile)
		{
			return true;
		}

		#endregion
	}
}
