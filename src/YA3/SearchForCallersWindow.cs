/*
 * Runs a modal contact search and returns the chosen caller entries, each a display name, phone
 * label and phone number. The typed text goes through ConstructFilters, which builds a set of
 * contact filters whose matches are combined. DoSearch runs each filter through the contacts
 * service and turns every matching phone into one row. It removes duplicates, sorts the rows by
 * label and hands them to the list controller. OK copies the selected rows into Callers and closes
 * with DialogResult.OK. The last filters and the cached name format are kept so that a change to
 * the default name format in the app settings reruns the search with the new display names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls.ListViewControl;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.YA3.Services;
using NameDisplayFormat = SyriFen.Search.NameDisplayFormat;

namespace SyriFen.YA3
{
	public class SearchForCallersWindow : System.Windows.Forms.Form
	{
		#region Design Code

		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ControlOutline controlOutline1;
		private SyriFen.Controls.ButtonControl okButton;
		private SyriFen.Controls.ButtonControl cancelButton;
		private SyriFen.Controls.ListViewControl.ListViewContainer searchResultsListViewContainer;
		private SyriFen.Controls.ButtonControl clearButton;
		private SyriFen.Controls.ButtonControl searchButton;
		private SyriFen.Controls.TextBoxControl searchTextBox;
		private SyriFen.Controls.FlatLabel label1;
		private SyriFen.Controls.FlatLabel label2;
		// Required designer variable.
		private readonly System.ComponentModel.Container components = null;

		#endregion

		private readonly ContactsService contactsService;
		private ArrayListViewController searchResultsController;
		/// <summary>
		/// Filled only by OnOkButtonClick and read through Callers once the dialog has closed.
		/// </summary>
		private readonly CallerList callers;
		readonly ContactDisplaySettingsService contactDisplaySettingsService;
		readonly AppSettingsService appSettingService;
        /// <summary>
        /// Cached copy of the settings' default format; OnAppSettingServiceChanged compares against
        /// it so the search reruns only on a real change.
        /// </summary>
        private NameDisplayFormat nameDisplayFormat;
		#region Construction
		public SearchForCallersWindow()
		{
			// Required designer code
			InitializeComponent();

			// Stays disabled until a search leaves rows or text to clear.
			clearButton.Enabled = false;
			Icon = App.AppIcon;
			contactsService = App.ServiceRegistry.Lookup(typeof(ContactsService).FullName) as ContactsService;
			appSettingService = App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName) as AppSettingsService;
		    nameDisplayFormat = appSettingService.DefaultNameFormat;
            // Dispose detaches this handler; otherwise the settings service would keep calling
            // into a disposed form.
            appSettingService.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingServiceChanged);
			contactDisplaySettingsService = App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName) as ContactDisplaySettingsService;
			callers = new CallerList();
			// Must follow InitializeComponent, which creates the list container this wires up.
			InitializeSearchResultsList();

			searchTextBox.Focus();
		}


		void InitializeSearchResultsList()
		{
			searchResultsListViewContainer.RowType = typeof(CallerRowItem);
			searchResultsListViewContainer.ListEmpty+=new EventHandler(OnListViewListEmpty);
			searchResultsController = new ArrayListViewController();
			// Configuration is bracketed by DisableViewUpdates/EnableViewUpdates and finished with
			// a single UpdateView.
			searchResultsController.DisableViewUpdates();
			searchResultsController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection;
			searchResultsController.TopRow = 0;
			searchResultsController.AddView(searchResultsListViewContainer);
			ArrayList searchResultsData = new ArrayList();
			// Starts empty; DoSearch and OnClearButtonClick replace this list wholesale.
			searchResultsController.RowData = searchResultsData;
			searchResultsController.EnableViewUpdates();
			searchResultsController.UpdateView();
		}

		public CallerList Callers
		{
			get { return callers; }
		}

		#endregion

		#region Clean up
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();    
				}
				// A freshly created delegate removes the earlier one because delegates compare
				// equal by target and method.
				appSettingService.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingServiceChanged);
				if (searchResultsController != null)
				{
					searchResultsController.Dispose();
					searchResultsController = null;
				}
				if (searchResultsListViewContainer != null)
				{
					searchResultsListViewContainer.Dispose();
					searchResultsListViewContainer = null;
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Base class overrides
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
			if (actionListService != null)
			{
				actionListService.ExecuteAction("ShowHelp", this, "callersearch.html");
			}
			base.OnHelpRequested (hevent);
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchForCallersWindow));
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.controlOutline1 = new SyriFen.Controls.ControlOutline();
			this.searchResultsListViewContainer = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.clearButton = new SyriFen.Controls.ButtonControl();
			this.searchButton = new SyriFen.Controls.ButtonControl();
			this.searchTextBox = new SyriFen.Controls.TextBoxControl();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.controlOutline1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
			this.sideBarControl1.BackColor = System.Drawing.Color.White;
			this.sideBarControl1.CloseButton_ToolTip = "";
			this.sideBarControl1.CollapseButton_ToolTip = "";
			this.sideBarControl1.Collapsed = false;
			this.sideBarControl1.Dimmed = false;
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			this.sideBarControl1.ExpandButton_ToolTip = "";
			this.sideBarControl1.HasCloseButton = true;
			this.sideBarControl1.HasCollapseExpandButton = false;
			this.sideBarControl1.HasMinimizeButton = false;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = true;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			this.gradientPanel1.Controls.Add(this.titlebarControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = true;
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Image = null;
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Image = null;
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.label1);
			this.dialogBackgroundControl1.Controls.Add(this.label2);
			this.dialogBackgroundControl1.Controls.Add(this.controlOutline1);
			this.dialogBackgroundControl1.Controls.Add(this.clearButton);
			this.dialogBackgroundControl1.Controls.Add(this.searchButton);
			this.dialogBackgroundControl1.Controls.Add(this.searchTextBox);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.WordWrap = true;
			// 
			// controlOutline1
			// 
			resources.ApplyResources(this.controlOutline1, "controlOutline1");
			this.controlOutline1.BackColor = System.Drawing.Color.Transparent;
			this.controlOutline1.Controls.Add(this.searchResultsListViewContainer);
			this.controlOutline1.Name = "controlOutline1";
			// 
			// searchResultsListViewContainer
			// 
			this.searchResultsListViewContainer.AllowDrop = true;
			this.searchResultsListViewContainer.AllowMultiItemDragDrop = false;
			this.searchResultsListViewContainer.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.searchResultsListViewContainer.Controller = null;
			this.searchResultsListViewContainer.DefaultColorScheme = true;
			this.searchResultsListViewContainer.DisableScrolling = false;
			resources.ApplyResources(this.searchResultsListViewContainer, "searchResultsListViewContainer");
			this.searchResultsListViewContainer.EverAllowTabStop = true;
			this.searchResultsListViewContainer.GridLineColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
			this.searchResultsListViewContainer.GridLines = true;
			this.searchResultsListViewContainer.IsDragSource = false;
			this.searchResultsListViewContainer.Name = "searchResultsListViewContainer";
			this.searchResultsListViewContainer.RowColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.searchResultsListViewContainer.RowCount = 0;
			this.searchResultsListViewContainer.RowHeight = 19;
			this.searchResultsListViewContainer.RowType = null;
			this.searchResultsListViewContainer.ScrollingEnabled = true;
			this.searchResultsListViewContainer.TopIndex = 0;
			// 
			// clearButton
			// 
			this.clearButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
			this.clearButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.clearButton.Image = null;
			resources.ApplyResources(this.clearButton, "clearButton");
			this.clearButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.clearButton.Name = "clearButton";
			this.clearButton.Click += new System.EventHandler(this.OnClearButtonClick);
			// 
			// searchButton
			// 
			this.searchButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
			this.searchButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.searchButton.Image = null;
			resources.ApplyResources(this.searchButton, "searchButton");
			this.searchButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.searchButton.Name = "searchButton";
			this.searchButton.Click += new System.EventHandler(this.OnSearchButtonClick);
			// 
			// searchTextBox
			// 
			resources.ApplyResources(this.searchTextBox, "searchTextBox");
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.searchTextBox_KeyDown);
			this.searchTextBox.TextChanged += new System.EventHandler(this.OnSearchTextBoxTextChanged);
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SearchForCallersWindow";
			this.gradientPanel1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.controlOutline1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The search button is enabled only when the trimmed text differs from the last search; a
		/// null PreviousSearch (before any search or after Clear) always enables it. Example: after
		/// searching "smith", typing "smith " trims to the same text and disables it.
		/// </summary>
		private void OnSearchTextBoxTextChanged(object sender, EventArgs e)
		{
			if(PreviousSearch != null)
			{
				searchButton.Enabled = !PreviousSearch.Equals(searchTextBox.Text.Trim());
			}
			//if intial state
			else
			{
				searchButton.Enabled = true;
			}
		}
		/// <summary>
		/// Holds the trimmed text as typed, before the square brackets are stripped.
		/// </summary>
		string PreviousSearch;
		private void OnSearchButtonClick(object sender, EventArgs e)
		{
			string search = PreviousSearch = this.searchTextBox.Text.Trim();
			// Brackets are removed from the query but not from PreviousSearch. Input "[]" becomes
			// empty, which clears the box and runs the wildcard search.
			search = search.Replace("[","");
			search = search.Replace("]","");
			if(search.Length == 0)
			{
				searchTextBox.Text = "";
			}
			searchResultsController.ClearSelected();
			DoSearch(
				ConstructFilters(
				search));

			// The first row is focused only when the list already holds the focus, so focus is not
			// taken from the text box.
			if( searchResultsController.RowCount > 0
				&& searchResultsListViewContainer.ContainsFocus)
			{
				searchResultsController.FocusMostAppropriateRow(0);
				searchResultsController.UpdateView();
			}
			// Set last because clearing the box above fires TextChanged, which would otherwise
			// re-enable the button.
			searchButton.Enabled = false;
		}
		IContactFilter[] lastSearchFilter;
		void DoSearch(IContactFilter[] searchFilters)
		{
			// Kept so OnAppSettingServiceChanged can rerun exactly this search.
			lastSearchFilter = searchFilters;
			// Keyed by last, first and middle name plus phone label and number, so a contact
			// matched by several filters still gives one row per phone.
			SortedList resultList = new SortedList();
			foreach(IContactFilter filter in searchFilters)
			{
				filter.Ascending = true;
				// A filter carrying a phone only keeps phones whose number equals it exactly. Name
				// filters keep every phone of each matching contact. Example: for "5551234" the
				// phone filter lists only that number, while the name filters list all phones of
				// contacts whose name starts with "5551234".
				bool backTrackPhones = (filter.Contact.Phones.Length > 0);
				string backtrackedPhone = backTrackPhones?filter.Contact.Phones[0].Number:string.Empty;
				IContact[] results = contactsService.GetContacts(filter);
				foreach(IContact contact in results)
				{
					foreach(IPhone phone in contact.Phones)
					{
						string name = contact.LastName + contact.FirstName + contact.MiddleName + phone.Label + phone.Number;
						// && binds tighter than ||, so this reads (backTrackPhones && equal) ||
						// !backTrackPhones.
						if(backTrackPhones && backtrackedPhone == phone.Number  || !backTrackPhones)
						{
							if(!resultList.Contains(name))
							{
								Caller c = new Caller();
								c.CallerName = contactDisplaySettingsService.DisplayName(contact);
								c.PhoneLabel = phone.Label;
								c.PhoneNumber = phone.Number;
								resultList.Add(name, new CallerListData(c));
							}
						}
					}
				}
			}

			// The SortedList orders rows by key, but they are re-sorted here by Label, so the
			// final order follows the label.
			Array array = Array.CreateInstance(typeof(CallerListData), resultList.Count);
			resultList.GetValueList().CopyTo(array,0);
			Array.Sort(array, ResultComparer.Instance);
			// ArrayList.Adapter wraps the sorted array rather than copying it.
			searchResultsController.RowData = ArrayList.Adapter((IList)array);
			searchResultsController.UpdateView();
			// Clear stays available when there are rows or there is text to clear.
			clearButton.Enabled = (array.Length> 0 || searchTextBox.Text.Trim().Length > 0);
		}

		/// <summary>
		/// Returns filters whose matches DoSearch combines. Each filter sets the name fields it
		/// ignores to "" and gives each search term a trailing "*" unless the term already ends
		/// with one.
		/// </summary>
		static IContactFilter[] ConstructFilters(string filterString)
		{
			ArrayList filters = new ArrayList();
			if(filterString.Length > 0)
			{	//if all numbers search by phone and by each name part
				// If extracting the number gives back the whole string, the input is treated as a
				// phone number. Example: "555" gives one phone filter for "555" and last, middle
				// and first name filters for "555*".
				if(StringTools.ExtractNumber(filterString) == filterString)
				{
					IContactFilter filter = new ContactFilter();
					filter.Contact.FirstName = "";
					filter.Contact.LastName = "";
					IPhone p = new Phone("",filterString);
					filter.Contact.Phones = new IPhone[]{p};
					filters.Add(filter);

					//search by last name
					filter = new ContactFilter();
					filter.Contact.FirstName = "";
					filter.Contact.MiddleName = "";
					filter.Contact.LastName = filterString.EndsWith("*")?filterString:filterString+"*";
					filters.Add(filter);

					//search by midle name
					filter = new ContactFilter();
					filter.Contact.FirstName = "";
					filter.Contact.LastName = "";
					filter.Contact.MiddleName = filterString.EndsWith("*")?filterString:filterString+"*";
					filters.Add(filter);

					//search by first name
					filter = new ContactFilter();
					filter.Contact.LastName = "";
					filter.Contact.MiddleName = "";
					filter.Contact.FirstName = filterString.EndsWith("*")?filterString:filterString+"*";
					filters.Add(filter);
				}
				//otherwise parse name
				else
				{
					// Splits on whitespace into at most three parts, and the third part keeps the
					// rest of the text. Example: "Anne  Smith" gives "Anne", "" and "Smith", so an
					// empty middle part is possible.
					string[] parts = filterString.Split(null,3);

					//trim the parts
					for(int i = 0; i < parts.Length;i++)
					{
						// Needed for the third part, which can start with spaces when words are
						// separated by more than one space.
						parts[i] = parts[i].Trim();
					}


					//3 items
					if(parts.Length > 2)
					{	//assume 1<=3, 2<=2,3<=1 use wildcards
						IContactFilter filter = new ContactFilter();
						filter.Contact.FirstName = parts[2].EndsWith("*")?parts[2]:parts[2]+"*";
						filter.Contact.MiddleName = parts[1] == string.Empty||parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.LastName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);

						//flip order
						filter = new ContactFilter();
						filter.Contact.LastName = parts[2].EndsWith("*")?parts[2]:parts[2]+"*";
						filter.Contact.MiddleName = parts[1] == string.Empty||parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.FirstName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);
					}
					//2 items
					else if(parts.Length > 1)
					{	//try every pairing of first, middle and last name
						//trail with wild cards

						IContactFilter filter = new ContactFilter();
						filter.Contact.FirstName = "";
						filter.Contact.MiddleName = parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.LastName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);


						//flip order
						filter = new ContactFilter();
						filter.Contact.FirstName = "";
						filter.Contact.LastName = parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.MiddleName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);


						//other combos
						filter = new ContactFilter();
						filter.Contact.LastName = "";
						filter.Contact.FirstName = parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.MiddleName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);

						//flip order
						filter = new ContactFilter();
						filter.Contact.LastName = "";
						filter.Contact.MiddleName = parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.FirstName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);

						//other combos
						filter = new ContactFilter();
						filter.Contact.MiddleName = "";
						filter.Contact.FirstName = parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.LastName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);

						//flip order
						filter = new ContactFilter();
						filter.Contact.MiddleName = "";
						filter.Contact.LastName = parts[1].EndsWith("*")?parts[1]:parts[1]+"*";
						filter.Contact.FirstName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);
					}
					//1 item
					else
					{	//assume 1 = last name OR first name OR middle name
						//trail with wild card

						//last name
						IContactFilter filter = new ContactFilter();
						filter.Contact.FirstName = "";
						filter.Contact.MiddleName = "";
						filter.Contact.LastName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filters.Add(filter);

						//middle name
						filter = new ContactFilter();
						filter.Contact.FirstName = "";
						filter.Contact.MiddleName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filter.Contact.LastName = "";
						filters.Add(filter);

						//first name
						filter = new ContactFilter();
						filter.Contact.FirstName = parts[0].EndsWith("*")?parts[0]:parts[0]+"*";
						filter.Contact.MiddleName = "";
						filter.Contact.LastName = "";
						filters.Add(filter);
					}
				}
			}
			//return a wild card
			else
			{
				IContactFilter filter = new ContactFilter();			
				filter.Contact.FirstName = "*";
				filter.Contact.MiddleName = "";
				filter.Contact.LastName = "";
				filters.Add(filter);
				filter = new ContactFilter();			
				filter.Contact.FirstName = "";
				filter.Contact.MiddleName = "";
				filter.Contact.LastName = "*";
				filters.Add(filter);
			}
			return (IContactFilter[])filters.ToArray(typeof(IContactFilter));
		}
		#region Comparer
		/// <summary>
		/// Orders CallerListData rows by Label using string.CompareTo. It throws
		/// ApplicationException for other types or a null Label, and Array.Sort wraps that in
		/// InvalidOperationException.
		/// </summary>
		class ResultComparer : IComparer
		{
			#region Singleton
			static ResultComparer instance;
			internal static ResultComparer Instance
			{
				get
				{
					// Lazily creates the shared instance under a lock on the type, so concurrent
					// first calls get a single instance.
					lock(typeof(ResultComparer))
					{
						if (instance == null)
						{	
							instance = new ResultComparer();
						}
					}
					return instance;
				}
			}
			#endregion

			public int Compare(object a, object b)
			{
				CallerListData at = a as CallerListData;
				if(at == null)
				{
					throw new ApplicationException("can not cast "+a+" to CallerListData");
				}
				CallerListData bt = b as CallerListData;
				if(bt == null)
				{
					throw new ApplicationException("can not cast "+b+" to CallerListData");
				}

				if(at.Label == null)
				{
					throw new ApplicationException(at+" label is null");
				}
				if(bt.Label == null)
				{
					throw new ApplicationException(bt+" label is null");
				}

				return at.Label.CompareTo(bt.Label);
			}
		}
		#endregion

		/// <summary>
		/// Appends each selected CallerListData's Caller to callers and skips rows of other types;
		/// the list is not cleared first.
		/// </summary>
		private void OnOkButtonClick(object sender, EventArgs e)
		{
			//save callers and close
			IList rows = searchResultsController.GetSelectedRows();
			foreach(IRowData row in rows) 
			{
				CallerListData rowData = row as CallerListData;
				if (rowData != null)
				{
					callers.Add(rowData.Caller);
				}
			}
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Closing from the side bar counts as a cancel.
		/// </summary>
		private void OnCloseButtonClick()
		{
			this.OnCancelButtonClick(this, EventArgs.Empty);
		}

		private void OnClearButtonClick(object sender, EventArgs e)
		{
			// Fires TextChanged with the old PreviousSearch; the explicit settings below decide
			// the final button states.
			searchTextBox.Text = "";
			searchResultsController.RowData = new ArrayList();
			searchResultsController.ClearSelected();
			searchResultsController.UpdateView();
			clearButton.Enabled = false;
			searchButton.Enabled = true;
			// Reset last so that the next TextChanged always enables the search button.
			PreviousSearch = null;
		}

		/// <summary>
		/// When the results list is empty, focus moves to the OK button.
		/// </summary>
		private void OnListViewListEmpty(object sender, EventArgs e)
		{
			okButton.Focus();
		}

		/// <summary>
		/// Enter searches only when the button is enabled, so pressing Enter again on an unchanged
		/// query does nothing.
		/// </summary>
		private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter && searchButton.Enabled)
			{
				OnSearchButtonClick(sender, e);
			}
		}

		private void OnAppSettingServiceChanged(object sender, AppSettingsChangedEventArgs args)
		{
			AppSettingsService appSettings = sender as AppSettingsService;
			// Repeat the last search when the name display format has changed
			if (appSettings != null)
			{
                // Reruns only after a search has run (lastSearchFilter set) and the format has
                // really changed. DoSearch rebuilds the display names and replaces the rows, so
                // the selection is lost.
                if (nameDisplayFormat != appSettings.DefaultNameFormat && lastSearchFilter != null)
				{
                    nameDisplayFormat = appSettings.DefaultNameFormat;
				    DoSearch(lastSearchFilter);
				}
			}
		}
		#endregion

	}
}
