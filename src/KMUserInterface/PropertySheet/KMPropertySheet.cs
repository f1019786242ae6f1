/*
 * Edits a working copy of the knowledge-management index settings and starts indexing jobs from a
 * property-sheet page. Load clones the service's settings into KMSettings and fills a list with
 * Outlook folders (rows whose Tag holds the stored folder string) and file paths (rows with a null
 * Tag). The add, change and delete handlers update the list rows and the matching KMSettings
 * collection together, then raise Changed. Save or OnIndexNow hands KMSettings back to the service
 * and may call DoIndex, which records the returned job ID so OnIndexFinished can tell this sheet's
 * jobs from others. Initialize must run before Load, and SetDialogHolder before any button opens a
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using SyriFen.Search.KMSearch;
using SyriFen.Search.Engine;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.SafeFolderBrowser;
using SyriFen.Application;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.KMCore;
using SyriFen.YA3;

namespace SyriFen.KMUserInterface.PropertySheet {
    public class KMPropertySheet : UserControl, SyriFen.Framework.IPropertySheet, SyriFen.Framework.IDialogHolderClient {
        /// <summary>
        /// Orders list rows so Outlook rows (non-null Tag) come before file-path rows, and sorts by
        /// row text within each group. The first item of each row is expected to be a
        /// KMFolderListRowItem.
        /// </summary>
        public class RowComparer : IComparer<ListRow> {
            public int Compare(ListRow x, ListRow y) {
                KMFolderListRowItem a = x.GetItem(0) as KMFolderListRowItem;
                KMFolderListRowItem b = y.GetItem(0) as KMFolderListRowItem;
                // Example: an Outlook row and a file row return -1 in this order and 1 when
                // swapped; two file rows "C:\b" and "C:\a" fall through to the text comparison.
                if (a.Tag != null && b.Tag == null) {
                    return -1;
                }
                if (a.Tag == null && b.Tag != null) {
                    return 1;
                }
                return String.Compare(a.Text, b.Text);
            }
        }

        /// <summary>
        /// Used with Events.FireAsync so a finished dialog is closed outside the callback that
        /// reported its result.
        /// </summary>
        private delegate void DisposeIndexCriteriaDialogDelegate(KMPropertySheetIndexCriteria dlg);
        private delegate void DisposeOutlookFolderBrowserDelegate(OutlookFolderBrowser dlg);

        /// <summary>
        /// Subscribers are combined into m_onChanged, and the synchronized accessors lock on this
        /// instance. FireChanged raises the event after every edit of the working settings.
        /// </summary>
        public event SyriFen.Framework.PropertySheetChangedEventHandler Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_onChanged = (SyriFen.Framework.PropertySheetChangedEventHandler) Delegate.Combine(this.m_onChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_onChanged = (SyriFen.Framework.PropertySheetChangedEventHandler) Delegate.Remove(this.m_onChanged, value);
            }
        }

        /// <summary>
        /// Holds the one modeless dialog this sheet may have open; each handler that opens a dialog
        /// first activates the existing one if ShowingDialog is true.
        /// </summary>
        private SyriFen.Framework.DialogHolder theDialogHolder = null;
        /// <summary>
        /// Set by Dispose and checked by the UI handlers so events that arrive during or after
        /// teardown do nothing.
        /// </summary>
        private bool disposed;
        private readonly string propertySheetName;
        private global::SyriFen.Search.KMSearch.KMIndex kmService = null;
        /// <summary>
        /// Working copy edited by the controls; the service's own settings change only when Save or
        /// OnIndexNow assigns this object back.
        /// </summary>
        private global::SyriFen.Search.KMSearch.KMIndexSettings KMSettings = null;
        /// <summary>
        /// ID of the indexing job started by this sheet, or the empty string when none is pending.
        /// </summary>
        private String index_jobID;
        /// <summary>
        /// Cursor to restore when this sheet's own indexing job finishes.
        /// </summary>
        private Cursor savedCursor;
        /// <summary>
        /// Decides whether the Outlook add button is enabled and which add button gets focus after
        /// the last row is deleted.
        /// </summary>
        private bool outlookInstalled;
        private ControlOutline controlOutline1;
        private StaticListContainer staticListContainer;
        private System.Windows.Forms.Label labelFolders;
        private DialogInnerPanel dialogInnerPanel;
        private ButtonControl buttonNewFilePath;
        private ButtonControl buttonNewOutlookFolder;
        private TextBoxControl textBoxNumberOfDays;
        private CheckBoxControl checkBoxIndex;
        private CheckBoxControl checkboxEnableKM;
        private ButtonControl buttonDelete;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelDays;
        private ButtonControl buttonIndexOn;
        private SafeFolderBrowser safeFolderBrowser1;
        private ComboBoxControl comboBoxIndexes;
        private ButtonControl buttonIndexNow;
        private System.Windows.Forms.Label labelIndexing;
        private ButtonControl buttonChange;
        private SyriFen.Framework.PropertySheetChangedEventHandler m_onChanged;

        /// <summary>
        /// Outside the designer no controls exist yet; Initialize builds them, so it must be called
        /// before any other member touches a control.
        /// </summary>
        public KMPropertySheet(string name) {
            if (DesignMode) {
                InitializeComponent();
            }
            propertySheetName = name;
            disposed = false;
        }

        protected override void Dispose(bool disposing) {
            // Set first so handlers fired while controls are torn down return early.
            disposed = true;
            if (disposing) {
                AppColors.Changed -= OnStockPaintObjectsChanged;

                // Unsubscribing stops the service from calling back into this disposed control.
                if (kmService != null) {
                    kmService.IndexingComplete -= OnIndexFinished;
                    kmService.IndexingProgress -= kmService_IndexingProgress;
                    kmService = null;
                }

                // Rows and their items are disposed before the container itself.
                if (staticListContainer != null) {
                    EmptyListContainer();
                    staticListContainer.Dispose();
                    staticListContainer = null;
                }

                // Closes any dialog or placeholder form still held for this sheet.
                if (theDialogHolder != null && theDialogHolder.Dialog != null) {
                    theDialogHolder.Dialog.Close();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KMPropertySheet));
            this.dialogInnerPanel = new DialogInnerPanel();
            this.labelIndexing = new FlatLabel();
            this.comboBoxIndexes = new ComboBoxControl();
            this.checkboxEnableKM = new CheckBoxControl();
            this.controlOutline1 = new ControlOutline();
            this.staticListContainer = new StaticListContainer();
            this.checkBoxIndex = new CheckBoxControl();
            this.textBoxNumberOfDays = new TextBoxControl();
            this.buttonNewFilePath = new ButtonControl();
            this.buttonNewOutlookFolder = new ButtonControl();
            this.buttonDelete = new ButtonControl();
            this.labelFolders = new FlatLabel();
            this.buttonChange = new ButtonControl();
            this.buttonIndexOn = new ButtonControl();
            this.buttonIndexNow = new ButtonControl();
            this.labelDays = new FlatLabel();
            this.labelHeader = new FlatLabel();
            this.safeFolderBrowser1 = new SyriFen.Controls.SafeFolderBrowser.SafeFolderBrowser();
            this.dialogInnerPanel.SuspendLayout();
            this.controlOutline1.SuspendLayout();
            this.SuspendLayout();
            //
            // dialogInnerPanel
            //
            this.dialogInnerPanel.Controls.Add(this.labelIndexing);
            this.dialogInnerPanel.Controls.Add(this.comboBoxIndexes);
            this.dialogInnerPanel.Controls.Add(this.buttonChange);
            this.dialogInnerPanel.Controls.Add(this.buttonIndexOn);
            this.dialogInnerPanel.Controls.Add(this.buttonIndexNow);
            this.dialogInnerPanel.Controls.Add(this.labelDays);
            this.dialogInnerPanel.Controls.Add(this.labelHeader);
            this.dialogInnerPanel.Controls.Add(this.checkboxEnableKM);
            this.dialogInnerPanel.Controls.Add(this.checkBoxIndex);
            this.dialogInnerPanel.Controls.Add(this.textBoxNumberOfDays);
            this.dialogInnerPanel.Controls.Add(this.buttonNewFilePath);
            this.dialogInnerPanel.Controls.Add(this.buttonNewOutlookFolder);
            this.dialogInnerPanel.Controls.Add(this.buttonDelete);
            this.dialogInnerPanel.Controls.Add(this.labelFolders);
            this.dialogInnerPanel.Controls.Add(this.controlOutline1);
            this.dialogInnerPanel.CurveHeight = 5;
            resources.ApplyResources(this.dialogInnerPanel, "dialogInnerPanel");
            this.dialogInnerPanel.Name = "dialogInnerPanel";
            //
            // labelIndexing
            //
           this.labelIndexing.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            resources.ApplyResources(this.labelIndexing, "labelIndexing");
            this.labelIndexing.Name = "labelIndexing";
            //
            // comboBoxIndexes
            //
            this.comboBoxIndexes.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.comboBoxIndexes.Border = true;
            this.comboBoxIndexes.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.comboBoxIndexes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxIndexes.DropDownWidth = 112;
            this.comboBoxIndexes.Items.AddRange(new object[] {
            resources.GetString("comboBoxIndexes.Items"),
            resources.GetString("comboBoxIndexes.Items1"),
            resources.GetString("comboBoxIndexes.Items2")});
            this.comboBoxIndexes.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.comboBoxIndexes, "comboBoxIndexes");
            this.comboBoxIndexes.MaxTextLength = 32767;
            this.comboBoxIndexes.Name = "comboBoxIndexes";
            this.comboBoxIndexes.SelectionStart = 0;
            this.comboBoxIndexes.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.comboBoxIndexes.TextAlignment = System.Drawing.StringAlignment.Near;
            this.comboBoxIndexes.SelectedIndexChanged += new System.EventHandler(this.OnIndexChoice);
            //
            // checkboxEnableKM
            //
            resources.ApplyResources(this.checkboxEnableKM, "checkboxEnableKM");
            this.checkboxEnableKM.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkboxEnableKM.Name = "checkboxEnableKM";
            this.checkboxEnableKM.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            //
            // controlOutline1
            //
            this.controlOutline1.BackColor = System.Drawing.Color.Transparent;
            this.controlOutline1.Controls.Add(this.staticListContainer);
            resources.ApplyResources(this.controlOutline1, "controlOutline1");
            this.controlOutline1.Name = "controlOutline1";
            //
            // staticListContainer
            //
            resources.ApplyResources(this.staticListContainer, "staticListContainer");
            this.staticListContainer.IsDragSource = false;
            this.staticListContainer.Name = "staticListContainer";
            this.staticListContainer.RowHeight = 18;
            this.staticListContainer.SelectedIndex = -1;
            this.staticListContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Single;
            this.staticListContainer.TabStop = false;
            this.staticListContainer.SelectedIndexChanged += new System.EventHandler(this.OnListContainerSelectedIndexChanged);
            //
            // checkBoxIndex
            //
            resources.ApplyResources(this.checkBoxIndex, "checkBoxIndex");
            this.checkBoxIndex.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBoxIndex.Name = "checkBoxIndex";
            this.checkBoxIndex.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            //
            // textBoxNumberOfDays
            //
            resources.ApplyResources(this.textBoxNumberOfDays, "textBoxNumberOfDays");
            this.textBoxNumberOfDays.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxNumberOfDays.Name = "textBoxNumberOfDays";
            this.textBoxNumberOfDays.TextChanged += new System.EventHandler(this.OnNumDaysChanged);
            //
            // buttonNewFilePath
            //
            this.buttonNewFilePath.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.buttonNewFilePath.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonNewFilePath, "buttonNewFilePath");
            this.buttonNewFilePath.Image = null;
            this.buttonNewFilePath.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonNewFilePath.Name = "buttonNewFilePath";
            this.buttonNewFilePath.Click += new System.EventHandler(this.OnNewFilePath);
            //
            // buttonNewOutlookFolder
            //
            this.buttonNewOutlookFolder.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.buttonNewOutlookFolder.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonNewOutlookFolder, "buttonNewOutlookFolder");
            this.buttonNewOutlookFolder.Image = null;
            this.buttonNewOutlookFolder.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonNewOutlookFolder.Name = "buttonNewOutlookFolder";
            this.buttonNewOutlookFolder.Click += new System.EventHandler(this.OnNewOutlookFolder);
            //
            // buttonDelete
            //
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Image = null;
            this.buttonDelete.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Click += new System.EventHandler(this.OnDelete);
            //
            // labelFolders
            //
            resources.ApplyResources(this.labelFolders, "labelFolders");
            this.labelFolders.Name = "labelFolders";
            //
            // buttonChange
            //
            this.buttonChange.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.buttonChange.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonChange, "buttonChange");
            this.buttonChange.Image = null;
            this.buttonChange.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonChange.Name = "buttonChange";
            this.buttonChange.Click += new System.EventHandler(this.OnChange);
            //
            // buttonIndexOn
            //
            this.buttonIndexOn.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.buttonIndexOn.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonIndexOn, "buttonIndexOn");
            this.buttonIndexOn.Image = null;
            this.buttonIndexOn.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonIndexOn.Name = "buttonIndexOn";
            this.buttonIndexOn.Click += new System.EventHandler(this.OnIndexOn);
            //
            // buttonIndexNow
            //
            this.buttonIndexNow.BackColor = System.Drawing.Color.FromArgb(232, 235, 240);
            this.buttonIndexNow.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonIndexNow, "buttonIndexNow");
            this.buttonIndexNow.Image = null;
            this.buttonIndexNow.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonIndexNow.Name = "buttonIndexNow";
            this.buttonIndexNow.Click += new System.EventHandler(this.OnIndexNow);
            //
            // labelDays
            //
            resources.ApplyResources(this.labelDays, "labelDays");
            this.labelDays.Name = "labelDays";
            //
            // labelHeader
            //
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.Name = "labelHeader";
            //
            // safeFolderBrowser1
            //
            this.safeFolderBrowser1.DirectoryPath = "";
            this.safeFolderBrowser1.ShowNetworkFolders = true;
            //
            // KMPropertySheet
            //
            this.Controls.Add(this.dialogInnerPanel);
            this.Name = "KMPropertySheet";
            resources.ApplyResources(this, "$this");
            this.dialogInnerPanel.ResumeLayout(false);
            this.dialogInnerPanel.PerformLayout();
            this.controlOutline1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region IPropertySheet Member
        /// <summary>
        /// Builds the controls, hooks color and indexing events, and reads whether Outlook is
        /// available; Load fills in the values afterwards.
        /// </summary>
        public void Initialize() {
            InitializeComponent();

            // Collapses each doubled ampersand in the resource text to one before
            // InitializeIndexingLabels measures the text width.
            checkBoxIndex.Text = checkBoxIndex.Text.Replace("&&", "&");
            InitializeIndexingLabels();

            AppColors.Changed += OnStockPaintObjectsChanged;

            // The index service is looked up by its type's full name in the registry; a job
            // already running at this point was not started here, so only the label is shown.
            kmService = ((KMService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(KMService).FullName)).KMIndex;
            kmService.IndexingComplete += OnIndexFinished;
            kmService.IndexingProgress += kmService_IndexingProgress;
            index_jobID = "";


            if (kmService.IndexingInProgress()) {
                labelIndexing.Visible = true;
            }

            disposed = false;
            // Replaces the single-row selection mode set in InitializeComponent.
            staticListContainer.SelectionMode = ListContainer.RowSelection.Multi;
            // Applies the current color scheme once; later changes arrive through
            // AppColors.Changed.
            OnStockPaintObjectsChanged();

            outlookInstalled = OutlookDataSource.IsInstalled();
            buttonNewOutlookFolder.Enabled = (outlookInstalled);
        }

        Panel SyriFen.Framework.IPropertySheet.Content {
            get {
                return dialogInnerPanel;
            }
        }

        bool SyriFen.Framework.IPropertySheet.QueryClose() {
            return true;
        }

        /// <summary>
        /// Stays true when the day count is not an integer or KMSettings is still null, since the
        /// exception is swallowed. Example: text "7", interval 7 and working settings equal to the
        /// service's give false; text "8" gives true.
        /// </summary>
        bool SyriFen.Framework.IPropertySheet.Dirty {
            get {
                Boolean dirty = true;
                try {
                    int numdays = Int32.Parse(textBoxNumberOfDays.Text);
                    dirty = ((numdays != KMSettings.AutoIndexInterval) || (!KMSettings.Equals(kmService.KMIndexSettings)));
                } catch { }
                return dirty;
            }
        }

        string SyriFen.Framework.IPropertySheet.Name {
            get {
                return propertySheetName;
            }
        }

        string SyriFen.Framework.IPropertySheet.SortName {
            get {
                return "Knowledge Management";
            }
        }

        /// <summary>
        /// Discards unsaved edits by cloning the service's settings again.
        /// </summary>
        void SyriFen.Framework.IPropertySheet.Reset() {
            ((SyriFen.Framework.IPropertySheet)this).Load();
        }

        void SyriFen.Framework.IPropertySheet.Load() {
            // A clone, so edits stay local until Save or OnIndexNow assigns it back.
            KMSettings = kmService.KMIndexSettings.Clone() as KMIndexSettings;

            checkBoxIndex.Checked = KMSettings.AutoIndexEnabled;
            textBoxNumberOfDays.Enabled = checkBoxIndex.Checked;
            textBoxNumberOfDays.Text = Convert.ToString(KMSettings.AutoIndexInterval, 10);

            checkboxEnableKM.Checked = KMSettings.EnableKMPopup;

            // OnIndexNow parses this index directly into an IndexChoice value, so item 2 maps to
            // IndexChoice value 2.
            comboBoxIndexes.SelectedIndex = 2;

            populateListBox();
            // Selects the first row when there is one, so Delete and Change start enabled.
            if (staticListContainer.GetRows().Length > 0) {
                staticListContainer.SelectedIndex = 0;
            }
            setKMSourceControlsState();
        }

        bool SyriFen.Framework.IPropertySheet.Validate() {
            return true;
        }

        /// <summary>
        /// Writes the working settings to the service and reindexes only the sources whose folder
        /// lists changed.
        /// </summary>
        void SyriFen.Framework.IPropertySheet.Save() {
            // Clamps the day count into KMSettings before it is handed over.
            ValidateNumberOfDays();

            // Both flags are computed before the assignment below so they compare the service's
            // previous lists with the edited ones. The comparison is order-sensitive, so the same
            // paths in a different order also count as changed.
            bool outlookDirty = !(CompareStringCollection(kmService.KMIndexSettings.KMOutlookFolders, KMSettings.KMOutlookFolders));
            bool filesDirty = !(CompareStringCollection(kmService.KMIndexSettings.KMFilePaths, KMSettings.KMFilePaths));

            try {
                // On failure the error is logged and no indexing starts.
                kmService.KMIndexSettings = KMSettings;
            } catch (Exception e) {
                Log.LogError("KMPropertySheet", "Problem saving settings", e);
                return;
            }

            //Only index if the folder lists are changed.  Path changes -> reindex
            if (outlookDirty || filesDirty) {
                MessageHelper.ShowMessage("kmnotification", "kmnotification", "kmindexing", string.Empty, YA3.ResourceHelper.GetResourceManager());
                // Both lists changed gives IndexAll; only Outlook gives IndexOutlook; only file
                // paths gives IndexFiles.
                if (outlookDirty) {
                    if (filesDirty) {
                        DoIndex(IndexChoice.IndexAll);
                    } else {
                        DoIndex(IndexChoice.IndexOutlook);
                    }
                } else {
                    DoIndex(IndexChoice.IndexFiles);
                }
            }
        }
        #endregion

        #region IDialogHolderClient Members

        void SyriFen.Framework.IDialogHolderClient.SetDialogHolder(SyriFen.Framework.DialogHolder dialogHolder) {
            this.theDialogHolder = dialogHolder;
        }

        #endregion

        //
        // Make the textBoxNumberOfDays and labelDays both seem to be part of checkBoxIndex
        //
        private void InitializeIndexingLabels() {
            // Width is the measured text plus 20 pixels; example: 150 pixels of text gives a
            // 170-pixel check box, a text box starting at its right edge + 3, and the days label 3
            // pixels after the text box.
            using (Graphics g = this.CreateGraphics()) {
                checkBoxIndex.Width = StringTools.MeasureAccurateStringWidth(g, checkBoxIndex.Text, checkBoxIndex.Font) + 20;

                // Move the textBoxNumberOfDays and labelDays textbox over
                textBoxNumberOfDays.Left = checkBoxIndex.Right + 3;
                labelDays.Left = textBoxNumberOfDays.Right + 3;
            }
        }

        //
        // setKMSourceControlsState - handle the enabling/disabling of controls
        private void setKMSourceControlsState() {
            // Delete and Change need a selected row; the index choice needs at least one row;
            // Index Now is always enabled.
            if (staticListContainer.SelectedIndex >= 0 && staticListContainer.GetRows().Length > 0) {
                buttonDelete.Enabled = true;
                buttonChange.Enabled = true;
            } else {
                buttonDelete.Enabled = false;
                buttonChange.Enabled = false;
            }

            if (staticListContainer.GetRows().Length > 0) {
                comboBoxIndexes.Enabled = true;
            } else {
                comboBoxIndexes.Enabled = false;
            }

            buttonIndexNow.Enabled = true;
        }

        private void EmptyListContainer() {
            // Rows are read before Reset clears the container, then each row's single item and the
            // row itself are disposed.
            ListRow[] rows = staticListContainer.GetRows();
            staticListContainer.Reset();
            for (int x = 0; x < rows.Length; x++) {
                IListRowItem newItem = rows[x].RemoveItemAt(0);
                newItem.Dispose();
                rows[x].Dispose();
            }
        }

        /// <summary>
        /// Rebuilds every row from KMSettings; entries that are not shown stay in KMSettings
        /// unchanged.
        /// </summary>
        private void populateListBox() {
            EmptyListContainer();
            List<ListRow> rowsToAdd = new List<ListRow>();
            // Outlook folders are listed only when Outlook is installed.
            if (OutlookDataSource.IsInstalled()) {
                foreach (string item in KMSettings.KMOutlookFolders) {
                    string Path = null;
                    try {
                        // A path that cannot be resolved throws, leaving Path null, and the entry
                        // is skipped.
                        Path = OutlookDataSource.ResolvePath(item);
                    } catch {
                    }
                    if (Path != null) { //Add if the folder exists
                        KMFolderListRowItem listItem = new KMFolderListRowItem(Path);
                        // The Tag keeps the stored folder string, recursive suffix included, which
                        // OnChange and OnDelete use to find the entry in KMOutlookFolders.
                        listItem.Tag = item;
                        // A folder that resolves to an empty path is still listed but marked
                        // deleted.
                        listItem.IsDeleted = (Path.Length == 0);
                        ListRow row = new ListRow();
                        row.AddItem(listItem);
                        rowsToAdd.Add(row);
                    }
                }
            }
            foreach (string item in KMSettings.KMFilePaths) {
                IListRowItem new_item = new KMFolderListRowItem(item);
                UserControl user_ctrl = new_item as UserControl;
                if (user_ctrl != null) {
                    // A null Tag is how OnChange and OnDelete recognise a file-path row.
                    user_ctrl.Tag = null;
                }

                KMFolderListRowItem kmFolderListRowitem = new_item as KMFolderListRowItem;
                if (kmFolderListRowitem != null) {
                    // Marked deleted when the folder part of the entry (the path without its
                    // recursive suffix) does not exist on disk.
                    kmFolderListRowitem.IsDeleted = (!Directory.Exists(KMIndex.FolderPart(item)));
                }
                ListRow newRow = new ListRow();
                newRow.AddItem(new_item);
                rowsToAdd.Add(newRow);
            }

            // Sorting all rows before adding puts Outlook folders first, then file paths, each
            // alphabetical.
            rowsToAdd.Sort(new RowComparer());

            foreach (var row in rowsToAdd) {
                staticListContainer.AddRow(row);
            }
            setKMSourceControlsState();
        }


        private void OnListContainerSelectedIndexChanged(object sender, EventArgs e) {
            if (disposed) { return; }
        }

        /// <summary>
        /// Shared by both check boxes; the sender selects which setting is updated.
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs e) {
            if (disposed) { return; }
            if (sender == checkBoxIndex) {
                KMSettings.AutoIndexEnabled = checkBoxIndex.Checked;
                textBoxNumberOfDays.Enabled = checkBoxIndex.Checked;
                FireChanged();
            } else {
                KMSettings.EnableKMPopup = checkboxEnableKM.Checked;
                FireChanged();
            }
        }

        /// <summary>
        /// Only signals a change; the text is parsed by Dirty and clamped into KMSettings by
        /// ValidateNumberOfDays.
        /// </summary>
        private void OnNumDaysChanged(object sender, EventArgs e) {
            FireChanged();
        }

        /// <summary>
        /// Clamps the day count to 1..99 and writes the result back to the text box and KMSettings.
        /// Examples: "150" becomes 99, "0" becomes 1, "abc" becomes 1.
        /// </summary>
        private void ValidateNumberOfDays() {
            string days = textBoxNumberOfDays.Text;
            int value;

            try {
                value = Convert.ToInt32(days, 10);
                if (value < 1) {
                    value = 1;
                }
                if (value > 99) {
                    value = 99;
                }
            } catch (Exception) {
                value = 1;
            }

            // Rewriting the text raises TextChanged, so OnNumDaysChanged fires Changed again.
            textBoxNumberOfDays.Text = Convert.ToString(value, 10);
            KMSettings.AutoIndexInterval = value;
        }

        /// <summary>
        /// Keeps the combo box and indexing label on the current flat-control background color.
        /// </summary>
        [OneWay]
        private void OnStockPaintObjectsChanged() {
            if (disposed) { return; }
            comboBoxIndexes.BackColor = AppColors.FlatControl.Basis.Color;
            labelIndexing.BackColor = AppColors.FlatControl.Basis.Color;
        }

        /// <summary>
        /// Applies the working settings and starts indexing for the source chosen in the combo box.
        /// </summary>
        private void OnIndexNow(object sender, EventArgs e) {
            if (disposed) { return; }
            // With unsaved edits the user is asked first; Cancel stops before anything is written.
            if (((SyriFen.Framework.IPropertySheet)this).Dirty) {
                MessageBoxForm m = MessageHelper.AskUserModal("indexkm", "kmsourcechanged", "applybeforeindex", (string)null, (string)null, YA3.ResourceHelper.GetResourceManager());
                if (m.DialogResult == DialogResult.Cancel) {
                    return;
                }
            }

            // The working settings are pushed to the service even without Save, so the index uses
            // what is on screen.
            try {
                kmService.KMIndexSettings = KMSettings;
            } catch (Exception ex) {
                Log.LogError("KMPropertySheet", "Problem saving settings", ex);
                return;
            }
            FireChanged();

            // The selected index is converted to its decimal text and parsed as an IndexChoice
            // value; example: index 1 becomes IndexChoice value 1.
            DoIndex((IndexChoice)Enum.Parse(typeof(IndexChoice), comboBoxIndexes.SelectedIndex.ToString()));
        }

        /// <summary>
        /// The job ID returned by Index is kept so OnIndexFinished can match the completion event
        /// to this request.
        /// </summary>
        private void DoIndex(IndexChoice choice) {
            switch (choice) {
                case IndexChoice.IndexAll:
                    index_jobID = kmService.Index(new string[] { FileSystemDataSource.DataSourceTypeID, OutlookDataSource.DataSourceTypeID }, KMSettings);
                    break;
                case IndexChoice.IndexFiles:
                    index_jobID = kmService.Index(new string[] { FileSystemDataSource.DataSourceTypeID }, KMSettings);
                    break;
                case IndexChoice.IndexOutlook:
                    index_jobID = kmService.Index(new string[] { OutlookDataSource.DataSourceTypeID }, KMSettings);
                    break;
            }

            // The wait cursor and indexing label stay until OnIndexFinished sees the matching job
            // ID.
            savedCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            setKMSourceControlsState();
            labelIndexing.Visible = true;
        }

        /// <summary>
        /// Opens the index-criteria dialog modelessly; its result arrives later in
        /// OnIndexCriteriaResult.
        /// </summary>
        private void OnIndexOn(object sender, EventArgs e) {

            if (disposed) { return; }
            if (theDialogHolder.ShowingDialog) {
                theDialogHolder.Dialog.Activate();
                return;
            }
            KMPropertySheetIndexCriteria dlg = new KMPropertySheetIndexCriteria(OnIndexCriteriaResult);
            // The dialog edits its own clone, so a cancelled dialog leaves KMSettings untouched.
            dlg.KMSettings = KMSettings.Clone() as SyriFen.Search.KMSearch.KMIndexSettings;
            dlg.StartPosition = FormStartPosition.CenterScreen;
            theDialogHolder.Dialog = dlg;
            dlg.Show();
        }

        private void OnIndexCriteriaResult(DialogResult res) {
            KMPropertySheetIndexCriteria dlg = theDialogHolder.Dialog as KMPropertySheetIndexCriteria;
            // Settings are adopted only on OK and only when they differ, so an unchanged OK raises
            // no Changed event.
            if ((res == DialogResult.OK) && (!dlg.KMSettings.Equals(KMSettings))) {
                KMSettings = dlg.KMSettings;
                FireChanged();
            }
            // Closing is posted asynchronously instead of being done inside the dialog's own
            // result callback.
            SyriFen.Library.Events.FireAsync(new DisposeIndexCriteriaDialogDelegate(DisposeIndexCriteriaDialog), dlg);
        }

        private static void DisposeIndexCriteriaDialog(KMPropertySheetIndexCriteria dlg) {
            // May run off the UI thread, so Close is marshalled to the dialog's thread with
            // Invoke.
            if (dlg.InvokeRequired) {
                dlg.Invoke(new MethodInvoker(dlg.Close));
                return;
            }
            dlg.Close();
        }

        /// <summary>
        /// Replaces the selected entry; Outlook rows go through the modeless Outlook browser, file
        /// rows through the modal folder browser.
        /// </summary>
        private void OnChange(object sender, EventArgs e) {
            if (disposed) { return; }
            int rowPosition = staticListContainer.SelectedIndex;

            IListRowItem item = staticListContainer.GetRow(rowPosition).GetItem(0);
            string tag = null;
            UserControl user_ctrl = item as UserControl;
            if (user_ctrl != null) {
                tag = user_ctrl.Tag as string;
            }
            if (theDialogHolder.ShowingDialog) {
                theDialogHolder.Dialog.Activate();
                return;
            }

            // A non-null Tag marks an Outlook row; the browser starts at the folder part of the
            // stored entry.
            if (tag != null) {//-- Outlook folder
                GetOutlookFolder(KMIndex.FolderPart(tag), OnOutlookFolderBrowserResult_Change);
            } else {//-- Regular disk folder
                KMFolderListRowItem kmfItem = item as KMFolderListRowItem;
                if (kmfItem != null) {
                    string cur_folder = kmfItem.Text;
                    string new_folder = null;
                    // GetFilePath returns false on cancel or when the chosen folder is already
                    // listed, leaving the row as it is.
                    if (GetFilePath(KMIndex.FolderPart(cur_folder), ref new_folder)) {
                        // Keeps recursion: an entry ending with the recursive directive gets the
                        // same suffix on its replacement.
                        if (cur_folder.EndsWith(KMIndex.RecursiveDirective)) {
                            new_folder += KMIndex.RecursiveDirective;
                        }
                        kmfItem.Text = new_folder;
                        kmfItem.IsDeleted = false;
                        // The old path is removed by the row's text, which equals the stored entry
                        // for file rows.
                        KMSettings.KMFilePaths.Remove(cur_folder);
                        KMSettings.KMFilePaths.Add(new_folder);
                        setKMSourceControlsState();
                        FireChanged();
                    }
                }
            }
        }

        private static void DisposeOutlookFolderBrowser(OutlookFolderBrowser dlg) {
            if (dlg.InvokeRequired) {
                dlg.Invoke(new MethodInvoker(dlg.Close));
                return;
            }
            dlg.Close();
        }

        /// <summary>
        /// Handles the Outlook browser's result for a Change; the dialog is closed asynchronously
        /// on every outcome.
        /// </summary>
        private void OnOutlookFolderBrowserResult_Change(DialogResult result) {
            OutlookFolderBrowser dlg = theDialogHolder.Dialog as OutlookFolderBrowser;
            if (result == DialogResult.OK) {
                string new_folder = dlg.DirectoryPath;
                // A folder already listed, with or without the recursive suffix, is ignored.
                if (!KMSettings.KMOutlookFolders.Contains(new_folder) &&
                    !KMSettings.KMOutlookFolders.Contains(new_folder + KMIndex.RecursiveDirective)) {

                    int selected_row = staticListContainer.SelectedIndex;
                    IListRowItem item = staticListContainer.GetRow(selected_row).GetItem(0);
                    string root_node = null;
                    UserControl user_ctrl = item as UserControl;
                    if (user_ctrl != null) {
                        root_node = user_ctrl.Tag as string;
                        // The new entry inherits the recursive suffix from the entry it replaces.
                        if ((root_node != null) &&
                            (root_node.EndsWith(KMIndex.RecursiveDirective))) {
                            new_folder += KMIndex.RecursiveDirective;
                        }
                        //-- Reset the text on the current listitem
                        KMFolderListRowItem kmfItem = item as KMFolderListRowItem;
                        if (kmfItem != null) {
                            kmfItem.Text = OutlookDataSource.ResolvePath(new_folder);
                            kmfItem.IsDeleted = false;
                        }
                        user_ctrl.Tag = new_folder;
                        // The old entry is removed by its stored Tag and the new one is added
                        // below, keeping the row and KMOutlookFolders in step.
                        KMSettings.KMOutlookFolders.Remove(root_node);
                    }
                    KMSettings.KMOutlookFolders.Add(new_folder);
                    setKMSourceControlsState();
                    FireChanged();
                }
            }
            SyriFen.Library.Events.FireAsync(new DisposeOutlookFolderBrowserDelegate(DisposeOutlookFolderBrowser), dlg);
        }

        /// <summary>
        /// Handles the Outlook browser's result for a new folder, using the same duplicate check as
        /// the Change handler.
        /// </summary>
        private void OnOutlookFolderBrowserResult_New(DialogResult result) {
            OutlookFolderBrowser dlg = theDialogHolder.Dialog as OutlookFolderBrowser;
            if (result == DialogResult.OK) {
                string new_folder = dlg.DirectoryPath;
                if (!KMSettings.KMOutlookFolders.Contains(new_folder) &&
                    !KMSettings.KMOutlookFolders.Contains(new_folder + KMIndex.RecursiveDirective)) {

                    // New Outlook folders are always added with the recursive directive.
                    new_folder += KMIndex.RecursiveDirective;
                    string path = OutlookDataSource.ResolvePath(new_folder);

                    IListRowItem new_item = new KMFolderListRowItem(path);
                    UserControl user_ctrl = new_item as UserControl;
                    if (user_ctrl != null) {
                        user_ctrl.Tag = new_folder;
                    }

                    ListRow newRow = new ListRow();
                    newRow.AddItem(new_item);
                    staticListContainer.AddRow(newRow);
                    // The new row is appended at the end without re-sorting and becomes the
                    // selection.
                    staticListContainer.SelectedIndex = staticListContainer.NumberOfRows - 1;

                    KMSettings.KMOutlookFolders.Add(new_folder);
                    setKMSourceControlsState();
                    FireChanged();
                }
            }
            SyriFen.Library.Events.FireAsync(new DisposeOutlookFolderBrowserDelegate(DisposeOutlookFolderBrowser), dlg);
        }

        /// <summary>
        /// Registers the browser in the dialog holder and shows it modelessly; call_back receives
        /// the result.
        /// </summary>
        private void GetOutlookFolder(string root_folder, ProcessOutlookFolderBrowserResult call_back) {
            OutlookFolderBrowser dlg = new OutlookFolderBrowser(call_back);
            dlg.StartPosition = FormStartPosition.CenterScreen;
            dlg.DirectoryPath = root_folder;
            theDialogHolder.Dialog = dlg;
            dlg.Show();
        }

        /// <summary>
        /// Opens the Outlook browser with no starting folder; the result goes to
        /// OnOutlookFolderBrowserResult_New.
        /// </summary>
        private void OnNewOutlookFolder(object sender, EventArgs e) {
            if (disposed) { return; }
            if (theDialogHolder.ShowingDialog) {
                theDialogHolder.Dialog.Activate();
                return;
            }
            GetOutlookFolder(null, OnOutlookFolderBrowserResult_New);
        }

        /// <summary>
        /// Shows the folder browser modally and returns true only for an accessible folder not
        /// already listed. new_folder may be set even when false is returned.
        /// </summary>
        private bool GetFilePath(string root_folder, ref string new_folder) {

            bool foundIt = false;
            // A 1x1 placeholder form is held in the dialog holder while the modal browser runs and
            // is closed in the finally block.
            theDialogHolder.Dialog = new Form();
            theDialogHolder.Dialog.StartPosition = FormStartPosition.Manual;
            theDialogHolder.Dialog.Size = new Size(1, 1);
            // Example: on a 1920x1080 primary screen the form is placed at (1917, 1080), right at
            // the bottom edge.
            theDialogHolder.Dialog.Location = new Point(Screen.PrimaryScreen.Bounds.Width - theDialogHolder.Dialog.Width - 2, Screen.PrimaryScreen.Bounds.Height);
            theDialogHolder.Dialog.ShowInTaskbar = false;
            // A window manager brings the form onto the screen (a 110-pixel-wide line at the right
            // edge under Mono); there it is shown minimized, so it stays unmapped.
            if (Type.GetType("Mono.Runtime") != null)
                theDialogHolder.Dialog.WindowState = FormWindowState.Minimized;
            theDialogHolder.Dialog.Show();
            try {
                bool selected = false;
                safeFolderBrowser1.DirectoryPath = root_folder;
                // Repeats until the user cancels or picks a folder that passes the access check.
                for (; ; ) {
                    SyriFen.Framework.IPropertySheetManager propertySheetManager = (SyriFen.Framework.IPropertySheetManager)App.PropertySheetManagerRegistry.Lookup("ConfigurationWindowPropertySheetManager");
                    DialogResult dlgResult = safeFolderBrowser1.ShowDialog(propertySheetManager.Owner);
                    if (dlgResult != DialogResult.OK) {
                        break;
                    }
                    new_folder = safeFolderBrowser1.DirectoryPath;

                    try {
                        // Only UNC paths are probed; listing files raises
                        // UnauthorizedAccessException when access is denied.
                        if (new_folder.StartsWith(@"\\")) /* this uri is UNC */ {
                            Directory.GetFiles(new_folder, "z2*");
                        }
                        selected = true;
                        break;
                    } catch (UnauthorizedAccessException) {
                        MessageHelper.ShowMessage("kmfileselection", "kmfileselection", "kmfileselectionerror", null, YA3.ResourceHelper.GetResourceManager());
                    }
                }
                // Rejects a folder already listed either as given or with the recursive suffix.
                if (selected &&
                    !KMSettings.KMFilePaths.Contains(new_folder) &&
                    !KMSettings.KMFilePaths.Contains(new_folder + KMIndex.RecursiveDirective)) {
                    foundIt = true;
                }
            }
            finally {
                if (theDialogHolder.Dialog != null) {
                    theDialogHolder.Dialog.Close();
                }
            }
            return foundIt;
        }

        /// <summary>
        /// Adds a file-path entry chosen in the folder browser, starting in the user's Personal
        /// folder.
        /// </summary>
        private void OnNewFilePath(object sender, EventArgs e) {
            if (disposed) { return; }

            if (theDialogHolder.ShowingDialog) {
                theDialogHolder.Dialog.Activate();
                return;
            }

            string personalShellFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            string new_folder = null;
            if (GetFilePath(personalShellFolderPath, ref new_folder)) {
                // New file paths are always added with the recursive directive.
                new_folder += KMIndex.RecursiveDirective;
                IListRowItem new_item = new KMFolderListRowItem(new_folder);

                UserControl user_ctrl = new_item as UserControl;
                if (user_ctrl != null) {
                    user_ctrl.Tag = null;
                }

                ListRow newRow = new ListRow();
                newRow.AddItem(new_item);
                staticListContainer.AddRow(newRow);
                // The new row is appended at the end without re-sorting and becomes the selection.
                staticListContainer.SelectedIndex = staticListContainer.NumberOfRows - 1;
                KMSettings.KMFilePaths.Add(new_folder);
                setKMSourceControlsState();
                FireChanged();
            }
        }

        /// <summary>
        /// Removes the selected entry from KMSettings and from the list, then selects a
        /// neighbouring row.
        /// </summary>
        private void OnDelete(object sender, EventArgs e) {
            if (disposed) { return; }
            int rowPosition = staticListContainer.SelectedIndex;

            IListRowItem item = staticListContainer.GetRow(rowPosition).GetItem(0);
            UserControl user_ctrl = item as UserControl;
            if (user_ctrl != null) {
                // Outlook rows are removed by their stored Tag; file rows by their text.
                string s = user_ctrl.Tag as string;
                if (s != null) {
                    if (KMSettings.KMOutlookFolders.Contains(s)) {
                        KMSettings.KMOutlookFolders.Remove(s);
                    }
                } else {
                    KMFolderListRowItem kmf = item as KMFolderListRowItem;
                    if (kmf != null) {
                        KMSettings.KMFilePaths.Remove(kmf.Text);
                    }
                }
            }
            // The list is rebuilt from the remaining rows in their current order.
            ArrayList rows = new ArrayList(staticListContainer.GetRows());
            ListRow row = staticListContainer.GetRow(rowPosition);
            rows.Remove(row);
            staticListContainer.Reset();
            foreach (ListRow rowItem in rows) {
                staticListContainer.AddRow(rowItem);
            }

            //-- select next item
            if (rows.Count > 0) {
                // Keeps the same position if it still exists, else the previous one. Example: with
                // three rows, deleting index 2 selects index 1; deleting index 0 selects index 0.
                staticListContainer.SelectedIndex =
                    rowPosition < rows.Count ?
                    rowPosition :
                    Math.Max(0, rowPosition - 1);
            } else {
                // With no rows left, focus moves from the empty list to an add button, the Outlook
                // one when Outlook is installed.
                staticListContainer.SelectedIndex = -1;
                if (staticListContainer.ContainsFocus) {
                    if (outlookInstalled) {
                        buttonNewOutlookFolder.Focus();
                    } else {
                        buttonNewFilePath.Focus();
                    }
                }
            }
            setKMSourceControlsState();
            FireChanged();
        }

        /// <summary>
        /// Raises Changed synchronously with fresh arguments; nothing happens when there are no
        /// subscribers.
        /// </summary>
        private void FireChanged() {
            SyriFen.Framework.PropertySheetChangedEventArgs args = new SyriFen.Framework.PropertySheetChangedEventArgs();

            if (m_onChanged != null) {
                m_onChanged(this, args);
            }
        }

        /// <summary>
        /// Matches completion events against index_jobID; only this sheet's own job restores the
        /// cursor and reports the outcome.
        /// </summary>
        void OnIndexFinished(object sender, IndexingCompleteEventArgs args) {
            Log.LogInfo("KMPropertySheet", "Indexing finished. index_jobID=" + index_jobID + ",args.JobID=" + args.JobID + ",args.CompletionCode=" + args.CompletionCode);
            if (args.JobID.Equals(index_jobID)) {
                index_jobID = "";
            } else {
                // For another job, the label is hidden only when this sheet has no job of its own
                // pending.
                if (index_jobID == string.Empty) {
                    // launched some other way; no save cursor message:
                    labelIndexing.Visible = false;
                }
                return;
            }

            Cursor = savedCursor;
            setKMSourceControlsState();
            labelIndexing.Visible = false;
            IndexingCompletionCode completionCode = args.CompletionCode;
            // An error is shown only when the event carries an exception; aborts and successes are
            // only logged.
            if (completionCode == IndexingCompletionCode.Error) {
                // an error occurred
                if (args.Exception != null) {
                    Log.LogError("KMPropertySheet", "Indexing failed", args.Exception);
                    MessageHelper.ShowMessage("kmnotification", "kmnotification", "kmindexingerror", args.Exception.Message, YA3.ResourceHelper.GetResourceManager());
                }
            } else if (completionCode == IndexingCompletionCode.Abort) {
                Log.LogInfo("KMPropertySheet", "Indexing cancelled");
            } else {
                Log.LogInfo("KMPropertySheet", "Indexing finished");
            }
        }

        /// <summary>
        /// Shows the indexing label for a job started elsewhere when this sheet has none pending.
        /// </summary>
        void kmService_IndexingProgress(object sender, IndexingProgressEventArgs args) {
            if ((index_jobID == string.Empty) && (!labelIndexing.Visible)) {
                Log.LogInfo("KMPropertySheet", "Detected indexing in progress. Showing indexing indicator.");
                labelIndexing.Visible = true;
            }
        }

        /// <summary>
        /// Refreshes control states when the index choice changes.
        /// </summary>
        private void OnIndexChoice(object sender, EventArgs e) {
            setKMSourceControlsState();
        }

        /// <summary>
        /// Order-sensitive, case-sensitive comparison: ["a","b"] against ["b","a"] gives false, as
        /// does a count mismatch.
        /// </summary>
        private static bool CompareStringCollection(System.Collections.Specialized.StringCollection c1, System.Collections.Specialized.StringCollection c2) {
            if (c1.Count != c2.Count) {
                return false;
            }
            for (int x = 0; x < c1.Count; x++) {
                if (c1[x] != c2[x]) {
                    return false;
                }
            }
            return true;
        }
    }
}
