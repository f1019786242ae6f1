/*
 * Edits the contact-indexing schedule and the set of indexed locations, loading them from
 * PIMServices.ContactIndexing.Settings and writing them back through Save. The chosen folders are
 * held in treeInfo, which comes from the stored settings, the suggestion call or the folder
 * browser dialog, and the shown location list is always rebuilt from it. Each edit raises Changed,
 * and Dirty compares a freshly built settings object with the stored one. Initialize must run
 * before the sheet is used, because it builds the controls and looks up the manager that owns the
 * configuration window.
 */
namespace SyriFen.DesktopAssistant.PIM {
	using System;
	using System.Windows.Forms;
	using System.Resources;

	using SyriFen.Controls;
	using SyriFen.Controls.Library;
  using SyriFen.Library;
	using SyriFen.Framework;
  using SyriFen.PIM;

  public class ContactIndexingPropertySheet : ContactIndexingPanel, IPropertySheet, IDialogHolderClient {
		/// <summary>
		/// Only the name is stored here; controls are built later by Initialize.
		/// </summary>
		public ContactIndexingPropertySheet(string name) {
			this.name=name;
		}

		#region specialized properties

		/// <summary>
		/// Builds new settings from the panel and compares only the interval, the next run time and
		/// the location lists with the stored settings.
		/// </summary>
		public bool Dirty {
			get {
				ContactIndexingSettings old_settings=PIMServices.ContactIndexing.Settings;
				ContactIndexingSettings new_settings=MarshalSettings();

				if (!old_settings.Interval.Equals(new_settings.Interval))
					return true;

				if (!old_settings.Time.Equals(new_settings.Time))
					return true;

				if (!PIMTools.CompareLocationLists(old_settings, new_settings))
					return true;

				return false;
			}
		}
		#endregion

		#region specialized methods

		public string SortName {
			get { return "PIM Integration"; }
		}

		public bool QueryClose() {
			// Closes any child windows still open, so none outlives the sheet; closing is never
			// refused.
			if (folderBrowserForm!=null)
				folderBrowserForm.Close();
			if (pimConfigurationWindow!=null)
				pimConfigurationWindow.Close();

			return true;
		}
		#endregion

		#region IPropertySheet Members

		public void Reset() {
			// Load adds locations to the list, so the list is cleared first to avoid duplicates.
			ClearLocations();
			Load();
		}

		public bool Validate() {
			return true;
		}

		public string HelpTopic {
			get { return "ContactIndexing.html"; }
		}

		public void Initialize() {
      InitComponent();
      InitializeComponent();
      bool act_installed=PIMSources.Act.Application.IsInstalled;
      bool notes_installed=PIMSources.LotusNotes.Application.IsInstalled;

      ConfigureButton.Enabled=true;
      // The label names the one installed source; with both installed, OnConfigure asks which one
      // to use, and with neither the button is disabled.
      if (act_installed && !notes_installed)
        ConfigureButton.Text=LocalizationHelper.LoadString("configureact", ResourceHelper.GetResourceManager());
      else if (!act_installed && notes_installed)
        ConfigureButton.Text=LocalizationHelper.LoadString("configurenotes", ResourceHelper.GetResourceManager());
      else if (act_installed && notes_installed)
        ConfigureButton.Text=LocalizationHelper.LoadString("configure", ResourceHelper.GetResourceManager());
      else {
        ConfigureButton.Text=LocalizationHelper.LoadString("configure", ResourceHelper.GetResourceManager());
        ConfigureButton.Enabled=false;
      }
			manager=(IPropertySheetManager) App.PropertySheetManagerRegistry.Lookup("ConfigurationWindowPropertySheetManager");
		}

		string IPropertySheet.Name {
			get { return name; }
		}

		public void Load() {
			ContactIndexingSettings settings=PIMServices.ContactIndexing.Settings;

			Interval=settings.Interval.Days;
			Time=settings.Time.TimeOfDay;

			// Later edits work on treeInfo; the stored settings change only on Save.
			treeInfo=settings.TreeInfo.Clone(false);
			foreach (ContactLocation location in settings.Locations)
				AddLocation(location);
		}

		public void Save() {
			PIMServices.ContactIndexing.Settings=MarshalSettings();
		}

		public event PropertySheetChangedEventHandler Changed;
		#endregion

		#region handlers

    protected override void OnSuggest() {
			TreeInfo aTreeInfo=PIMTools.GetNaturalLocations();
			UpdateLocations(aTreeInfo);
		}

		protected override void OnModify() {
			if (PIMTools.IsSomeApplicationInstalled()) {
				// At most one folder browser is open at a time; OnFormClosed clears the field
				// again.
				if (folderBrowserForm==null) {
					folderBrowserForm=new FolderBrowserForm(treeInfo);
					folderBrowserForm.Closed+=new EventHandler(OnFormClosed);
					DialogActivator.Activate(Form.ActiveForm, folderBrowserForm);
				}
			} else {
				ErrorInfo denial=ErrorHandling.GetErrorForErrorCode(ErrorCode.NoApplicationsInstalled, String.Empty);
				denial.HelpString="ContactIndexing.html";
				denial.ShowForm(Form.ActiveForm);
			}
		}

		PIMConfigurationWindow pimConfigurationWindow;
		protected override void OnConfigure() {
			if (pimConfigurationWindow==null) {
        bool act_installed=PIMSources.Act.Application.IsInstalled;
        bool notes_installed=PIMSources.LotusNotes.Application.IsInstalled;
        if (act_installed && !notes_installed) {
          pimConfigurationWindow=new PIMConfigurationWindow(PIMSources.Act);
          pimConfigurationWindow.Closed+=new EventHandler(pimConfigurationWindow_Closed);
        } else if (!act_installed && notes_installed) {
          pimConfigurationWindow=new PIMConfigurationWindow(PIMSources.LotusNotes);
          pimConfigurationWindow.Closed+=new EventHandler(pimConfigurationWindow_Closed);
        } else if (act_installed && notes_installed) {
          // With both sources installed, the choice is made in the drop-down, and
          // PIMChooserCombo_SelectionChangeCommitted opens the window. Item 0 is the notes entry
          // and item 1 the act entry.
          PIMChooserCombo.Items.Clear();
          PIMChooserCombo.Items.Add(LocalizationHelper.LoadString("notes", ResourceHelper.GetResourceManager()));
          PIMChooserCombo.Items.Add(LocalizationHelper.LoadString("act", ResourceHelper.GetResourceManager()));
          PIMChooserCombo.SelectionChangeCommitted+=new EventHandler(PIMChooserCombo_SelectionChangeCommitted);
          PIMChooserCombo.DroppedDown=true;
        }
				if (pimConfigurationWindow!=null)
					ShowConfigurationWindow();
			}
		}

		void ShowConfigurationWindow() {
			Form form=manager.Owner;
			DialogActivator.Activate(form, pimConfigurationWindow);
		}

		void PIMChooserCombo_SelectionChangeCommitted(object sender, EventArgs e) {
			// The handler can be attached more than once if earlier drop-downs were closed without
			// a choice, so later calls return once the first has created the window.
			if (pimConfigurationWindow!=null)
				return;

			PIMChooserCombo.SelectionChangeCommitted-=new EventHandler(PIMChooserCombo_SelectionChangeCommitted);
			if (PIMChooserCombo.SelectedIndex==0) {
				pimConfigurationWindow=new PIMConfigurationWindow(PIMSources.LotusNotes);
				pimConfigurationWindow.Closed+=new EventHandler(pimConfigurationWindow_Closed);
			} else if (PIMChooserCombo.SelectedIndex==1) {
				pimConfigurationWindow=new PIMConfigurationWindow(PIMSources.Act);
				pimConfigurationWindow.Closed+=new EventHandler(pimConfigurationWindow_Closed);
			}

			if (pimConfigurationWindow!=null) {
				Form form=manager.Owner;
				DialogActivator.Activate(form, pimConfigurationWindow);
			}
		}

		void UpdateLocations(TreeInfo aTreeInfo) {
			treeInfo=aTreeInfo;
			// The location list is always derived from the tree, so every change to treeInfo goes
			// through this method to keep the two in step.
			ContactLocationList list=PIMTools.ExtractLocations(aTreeInfo);

			ClearLocations();
			foreach (ContactLocation location in list) {
				AddLocation(location);
			}
			FireChanged();
		}

		void OnFormClosed(object sender, EventArgs e) {
			FolderBrowserForm fbForm=(FolderBrowserForm) sender;
			// Only OK adopts the browser's tree; any other result leaves treeInfo unchanged.
			if (fbForm.DialogResult==DialogResult.OK) {
				TreeInfo newTreeInfo=new TreeInfo();
				fbForm.GetTreeInfo(newTreeInfo);
				UpdateLocations(newTreeInfo);
			}
			folderBrowserForm=null;
		}

		protected override void OnRemove() {
			int old_index=locationsContainer.SelectedIndex;
			bool container_focused=locationsContainer.ContainsFocus;
			bool button_focused=removeButton.Focused;

			// Selected locations are removed by clearing their nodes in the tree and rebuilding
			// the list, rather than by deleting rows directly.
			foreach (ContactLocation location in GetSelectedLocations()) {
				NodeInfo info=treeInfo.Cache[location.Key];
				info.IsChecked=false;
				info.IsRecursive=false;
			}
			UpdateLocations(treeInfo);

			int count=locationsContainer.GetRows().Length;

			if (count>0) {
				// Keeps the same row index if it still exists, otherwise the one before it. For
				// example, removing the last of four rows at index 3 leaves three rows and selects
				// index 2.
				locationsContainer.SelectedIndex=(old_index<count ? old_index : Math.Max(0, old_index-1));
			} else {
				locationsContainer.SelectedIndex=-1;
			}

			// Rebuilding the rows can lose focus, so it goes back to whichever control had it
			// before.
			if (container_focused)
				locationsContainer.Focus();
			else if (button_focused)
				removeButton.Focus();
		}

		protected override void OnRemoveAll() {
			ClearLocations();
			treeInfo=new TreeInfo();
			FireChanged();
		}

		protected override void OnIndexNow() {
			if (IndexingInProgress)
				PIMServices.ContactIndexing.StopIndexing();
			else
				PIMServices.ContactIndexing.StartIndexing();
		}

		/// <summary>
		/// Keeps the stored date part of the next run, but pulls it back to today plus Interval
		/// days if it lies further ahead, then adds the panel's time of day. For example, with
		/// Interval 7 and a stored date ten days from today, the result is seven days from today at
		/// the chosen time. Dates at or before today are not changed.
		/// </summary>
		DateTime FixTime() {
			DateTime date=PIMServices.ContactIndexing.Settings.Time;
			date=date.Date;
			if ((date-DateTime.Now.Date).TotalDays>Interval)
				date=DateTime.Now.Date.AddDays(Interval);

			return date+Time;
		}
		
		ContactIndexingSettings MarshalSettings() {
			ContactIndexingSettings settings=new ContactIndexingSettings();

			settings.Interval=new TimeSpan(Interval, 0, 0, 0);
			settings.Time=FixTime();
			settings.TreeInfo=treeInfo;

			// Locations are copied in list order, which is what CompareLocationLists in Dirty
			// compares.
			for (int i=0; i<LocationCount; ++i)
				settings.Locations.Add(GetLocation(i));
			return settings;
		}

		protected override void OnScheduleChanged() {
			FireChanged();
		}

		protected override void OnShow() {
			// The indexing state is read on show, and Activity keeps it current only while the
			// sheet is visible; OnHide removes the handler.
			IndexingInProgress=PIMServices.ContactIndexing.IsIndexing;
			PIMServices.ContactIndexing.Activity+=new EventHandler(ContactIndexing_Activity);
		}

		protected override void OnHide() {
			PIMServices.ContactIndexing.Activity-=new EventHandler(ContactIndexing_Activity);
		}
		#endregion

		#region event listeners

		void ContactIndexing_Activity(object sender, EventArgs e) {
			IndexingInProgress=PIMServices.ContactIndexing.IsIndexing;
		}
		#endregion

		#region helpers

		void FireChanged() {
			if (Changed!=null)
				Changed(this, new PropertySheetChangedEventArgs());
		}

		void pimConfigurationWindow_Closed(object sender, System.EventArgs e) {
			// Clearing the field lets the next OnConfigure create a new window.
			pimConfigurationWindow=null;
		}
    #endregion

		#region private

		readonly string name;
		TreeInfo treeInfo;
		IPropertySheetManager manager;
		FolderBrowserForm folderBrowserForm;
		#endregion

    #region IDialogHolderClient Members

    public void SetDialogHolder(DialogHolder aDialogHolder) {
    } // SetDialogHolder

    #endregion
    /// <summary>
    /// Called by Initialize before InitializeComponent.
    /// </summary>
    private void InitComponent() {
      this.SuspendLayout();
      // 
      // ContactIndexingPropertySheet
      // 
      this.Name = "ContactIndexingPropertySheet";
      this.ResumeLayout(false);

    }
  }
}
