/*
 * Shows a borderless dialog that lists the given contacts sorted by display name and lets the user
 * pick one, reporting the outcome through the DialogClosed event. The constructor copies the
 * contacts and looks up the display and settings services. OnLoad then builds one list row per
 * contact, so row index i and contacts[i] refer to the same contact. OK, a double-click, Cancel,
 * the sidebar close button and any other close each reach HandleButtonClick, which raises
 * DialogClosed with the selected contact or with null, and the userButtonClicked flag keeps
 * OnClosing from reporting a button close a second time.
 */
using System;
using System.Collections.Generic;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Library;
using System.Resources;

namespace SyriFen.YA3.ContactResolver
{
    public class ContactChooserDialog : System.Windows.Forms.Form
    {
        private SyriFen.Controls.SideBarControl sideBar;
        private SyriFen.Controls.GradientPanel gradientPanel;
        private SyriFen.Controls.TitlebarControl titlebar;
        private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl;
        private SyriFen.Controls.EllipsisLabel noContactsLabel;
        /// <summary>
        /// The constructor switches row selection from the designer's Multi mode to Single, and
        /// HandleButtonClick reads SelectedIndex from here.
        /// </summary>
        private StaticListContainer listContainer;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components;

        #region Other member variables

        #region Passed into the constructor

        // The contacts passed into the constructor.
        private readonly List<SyriFen.Contacts.IContact> contacts;

        #endregion

        #region "OK" and "Cancel" button row

        private SyriFen.Controls.ControlBackground okCancelBackground;
        private SyriFen.Controls.ButtonControl okButton;
        private SyriFen.Controls.ButtonControl cancelButton;

        #endregion

        #region Button click tracking

        /// <summary>
        /// Set to true before the first DialogClosed report; OnClosing checks it so that a close
        /// already reported is not reported again.
        /// </summary>
        private bool userButtonClicked;

        #endregion

        #region Event propagation

        public delegate void DialogClosedHandler(object sender, SyriFen.Contacts.IContact selectedContact);
        /// <summary>
        /// Backing delegate for DialogClosed; it is null while nobody subscribes, which
        /// HandleButtonClick checks before invoking it.
        /// </summary>
        private DialogClosedHandler dialogClosed;
        public event DialogClosedHandler DialogClosed
        {
            // Synchronized makes each accessor lock on the dialog instance, so concurrent add and
            // remove calls can't lose handlers while the delegates are combined.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dialogClosed += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dialogClosed -= value;
            }
        }

        #endregion

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// A null sequence is treated as empty; the copy is sorted later, so the caller's
        /// collection keeps its original order.
        /// </summary>
        public ContactChooserDialog(IEnumerable<SyriFen.Contacts.IContact> contacts)
        {
            InitializeComponent();

            // Get the app icon.
            this.Icon = App.AppIcon;

            // Set some list container properties.
            this.listContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Single;
            // The form's standard dialog-key handling routes Escape to the cancel button and Enter
            // to the OK button.
            this.CancelButton = this.cancelButton;
            this.AcceptButton = this.okButton;

            // Copy the contacts passed into the constructor.
            this.contacts = contacts == null ? new List<SyriFen.Contacts.IContact>() : new List<SyriFen.Contacts.IContact>(contacts);

            // With three contacts this reads as "3" followed by the localized word, for example "3
            // contacts" when the resource holds that text.
            this.noContactsLabel.Text = this.contacts.Count + " " + LocalizationHelper.LoadString("contacts", ResourceHelper.GetResourceManager());

            // Both services come from the app-wide registry, keyed by the full type name.
            this.contactDisplayService = (Services.ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(Services.ContactDisplaySettingsService).FullName);
            this.appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
            // These two subscriptions keep the dialog reachable from the settings service and from
            // the static AppColors event, so Dispose removes both.
            this.appSettingsService.Changed += OnAppSettingsServiceChanged;

			AppColors.Changed += OnStockPaintObjectsChanged;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the field after unsubscribing makes a repeated Dispose skip this block.
                if (this.appSettingsService != null)
                {
                    this.appSettingsService.Changed -= OnAppSettingsServiceChanged;
                    this.appSettingsService = null;
                }

                AppColors.Changed -= OnStockPaintObjectsChanged;
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Add the form to the taskbar while still being one-window

        /// <summary>
        /// Adjusts the styles whenever the window handle is created; the designer sets no border,
        /// so these bits supply a system menu and a minimize box while maximize stays off.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams Params = base.CreateParams;
                // WS_SYSMENU | WS_MINIMIZEBOX
                Params.Style |= 0x00080000 | 0x00020000;
                // WS_MAXIMIZEBOX
                Params.Style &= ~0x00010000;

                return Params;
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactChooserDialog));
            this.sideBar = new SyriFen.Controls.SideBarControl();
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.okCancelBackground = new SyriFen.Controls.ControlBackground();
            this.cancelButton = new SyriFen.Controls.ButtonControl();
            this.okButton = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
            this.listContainer = new SyriFen.Controls.StaticListContainer();
            this.noContactsLabel = new SyriFen.Controls.EllipsisLabel();
            this.titlebar = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel.SuspendLayout();
            this.okCancelBackground.SuspendLayout();
            this.dialogBackgroundControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBar
            // 
            this.sideBar.CloseButton_ToolTip = "";
            this.sideBar.CollapseButton_ToolTip = "";
            this.sideBar.Collapsed = false;
            this.sideBar.Dimmed = false;
            resources.ApplyResources(this.sideBar, "sideBar");
            this.sideBar.ExpandButton_ToolTip = "";
            this.sideBar.HasCloseButton = true;
            this.sideBar.HasCollapseExpandButton = false;
            this.sideBar.HasMinimizeButton = false;
            this.sideBar.MinimizeButton_ToolTip = "";
            this.sideBar.Name = "sideBar";
            this.sideBar.Resizable = false;
            this.sideBar.TabStop = false;
            this.sideBar.UserMovable = true;
            this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSidebarCloseButtonClick);
            // 
            // gradientPanel
            // 
            this.gradientPanel.Controls.Add(this.okCancelBackground);
            this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
            this.gradientPanel.Controls.Add(this.titlebar);
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.PanelBorderStyle.Bottom = true;
            this.gradientPanel.PanelBorderStyle.Dark = false;
            this.gradientPanel.PanelBorderStyle.Left = true;
            this.gradientPanel.PanelBorderStyle.Right = true;
            this.gradientPanel.PanelBorderStyle.Top = false;
            // 
            // okCancelBackground
            // 
            this.okCancelBackground.BackColor = System.Drawing.SystemColors.Control;
            this.okCancelBackground.Controls.Add(this.cancelButton);
            this.okCancelBackground.Controls.Add(this.okButton);
            resources.ApplyResources(this.okCancelBackground, "okCancelBackground");
            this.okCancelBackground.Name = "okCancelBackground";
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Image = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // okButton
            // 
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Image = null;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // dialogBackgroundControl
            // 
            resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
            this.dialogBackgroundControl.Controls.Add(this.listContainer);
            this.dialogBackgroundControl.Controls.Add(this.noContactsLabel);
            this.dialogBackgroundControl.Dark = false;
            this.dialogBackgroundControl.Name = "dialogBackgroundControl";
            // 
            // listContainer
            // 
            resources.ApplyResources(this.listContainer, "listContainer");
            this.listContainer.IsDragSource = false;
            this.listContainer.Name = "listContainer";
            this.listContainer.RowHeight = 19;
            this.listContainer.SelectedIndex = -1;
            this.listContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
            // 
            // noContactsLabel
            // 
            resources.ApplyResources(this.noContactsLabel, "noContactsLabel");
            this.noContactsLabel.Name = "noContactsLabel";
            this.noContactsLabel.WordWrap = false;
            // 
            // titlebar
            // 
            this.titlebar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebar, "titlebar");
            this.titlebar.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebar.LogoImage")));
            this.titlebar.Name = "titlebar";
            this.titlebar.TabStop = false;
            // 
            // ContactChooserDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ContactChooserDialog";
            this.gradientPanel.ResumeLayout(false);
            this.okCancelBackground.ResumeLayout(false);
            this.dialogBackgroundControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Built once by Populate; UpdateContactsDisplay renames these rows in place rather than
        /// creating new ones.
        /// </summary>
        private SyriFen.Controls.ListRow[] rows;
        /// <summary>
        /// Sorting before the rows are built makes row i show contacts[i], which HandleButtonClick
        /// relies on when it maps the selected index back to a contact. The first row is
        /// preselected so that OK works without a click.
        /// </summary>
        private void Populate()
        {
            rows = new SyriFen.Controls.ListRow[contacts.Count];
            contacts.Sort(CompareContacts);
            for (int i = 0; i < contacts.Count; i++)
            {
                ListRow row = new ListRow();
                ContactChooserListItem item = new ContactChooserListItem(contactDisplayService.DisplayName(contacts[i]));
                item.Click += OnListItemClick;
                item.DoubleClick += OnListItemDoubleClick;

                row.AddItem(item);
                rows[i] = row;
            }
            this.listContainer.AddRows(rows);

            this.listContainer.SelectedIndex = 0;
        }

        /// <summary>
        /// Orders by the display names' string CompareTo; List.Sort is not stable, so contacts with
        /// equal names have no fixed order.
        /// </summary>
        int CompareContacts(SyriFen.Contacts.IContact x, SyriFen.Contacts.IContact y)
        {
            return contactDisplayService.DisplayName(x).CompareTo(contactDisplayService.DisplayName(y));
        }

        /// <summary>
        /// Display names can change with the settings, so the list is sorted again and each
        /// existing row takes the name of the contact now at its index, keeping row i and
        /// contacts[i] aligned without rebuilding the rows.
        /// </summary>
        private void UpdateContactsDisplay()
        {
            contacts.Sort(CompareContacts);
            for (int i = 0; i < rows.Length; i++)
            {
                ContactChooserListItem item = rows[i].GetItem(0) as ContactChooserListItem;
                if (item != null)
                {
                    item.Text = contactDisplayService.DisplayName(contacts[i]);
                }
            }
        }

        /// <summary>
        /// Rows are built at load time, after the constructor has fetched the display service that
        /// Populate needs, and the dialog is then brought to the foreground.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.Populate();
            this.Activate();

            base.OnLoad(e);
        }

        /// <summary>
        /// Finds the clicked item's row by comparing each row's first item by reference, then
        /// selects and repaints that row; a sender found in no row changes nothing.
        /// </summary>
        private void OnListItemClick(object sender, EventArgs e)
        {
            ContactChooserListItem item = (ContactChooserListItem)sender;
            SyriFen.Controls.ListRow[] rows = listContainer.GetRows();
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i].Items[0] == item)
                {
                    this.listContainer.SelectedIndex = i;
                    this.listContainer.Refresh();
                    break;
                }
            }
        }

        /// <summary>
        /// A double-click first selects the row and then acts exactly like pressing OK, so it
        /// reports that contact and closes the dialog.
        /// </summary>
        private void OnListItemDoubleClick(object sender, EventArgs e)
        {
            OnListItemClick(sender, e);
            OnButtonClick(this.okButton, e);
        }

        #region Form and sidebar button handling

        /// <summary>
        /// Shared by OK and Cancel, and reused for double-click and the sidebar close button.
        /// </summary>
        private void OnButtonClick(object sender, System.EventArgs e)
        {
            this.userButtonClicked = true;
            this.HandleButtonClick(sender);
            // The flag set above lets this Close pass through OnClosing without a second report.
            this.Close();
        }

        /// <summary>
        /// Example: OK with row 2 selected sends contacts[2] to subscribers, while Cancel, or OK
        /// with an index out of range, sends null. DialogResult is copied from the button before
        /// the event is raised, and a sender that isn't a ButtonControl does nothing.
        /// </summary>
        private void HandleButtonClick(object sender)
        {
            SyriFen.Controls.ButtonControl button = sender as SyriFen.Controls.ButtonControl;
            if (button != null)
            {
                this.DialogResult = button.DialogResult;
                SyriFen.Contacts.IContact selectedContact = null;
                if (button == this.okButton)
                {
                    int[] selectedIndices = this.listContainer.SelectedIndices;
                    int selectedIndex = this.listContainer.SelectedIndex;
                    if (selectedIndex >= 0 && selectedIndex < this.contacts.Count)
                    {
                        selectedContact = this.contacts[selectedIndex];
                    }
                }

                if (this.dialogClosed != null)
                {
                    dialogClosed(this, selectedContact);
                }
            }
        }

        /// <summary required="true">
        /// Handle sidebar's close button click event.
        /// </summary>
        private void OnSidebarCloseButtonClick()
        {
            // Treated as Cancel, so subscribers receive null.
            this.OnButtonClick(this.cancelButton, System.EventArgs.Empty);
        }

        #endregion

        #region Loading settings

        private SyriFen.YA3.Services.ContactDisplaySettingsService contactDisplayService;
        private AppSettingsService appSettingsService;

        /// <summary>
        /// Any settings change refreshes the names, since display-name options may be among the
        /// changed settings.
        /// </summary>
        void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
        {
            this.UpdateContactsDisplay();
        }

        void OnStockPaintObjectsChanged()
        {
            // Passing true repaints the child controls too, so the list and the buttons pick up
            // the new colors.
            this.Invalidate(true);
        }

        #endregion

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!this.userButtonClicked)
            {
                // Any close not started by a button, such as Alt+F4, reports a cancel to
                // subscribers once and is then allowed to proceed.
                this.userButtonClicked = true;
                this.HandleButtonClick(this.cancelButton);
            }

            base.OnClosing(e);
        }
    }

    /// <summary>
    /// A single list cell showing one contact name in a bold label that truncates with an ellipsis;
    /// the dialog listens to its Click and DoubleClick events.
    /// </summary>
    public class ContactChooserListItem : SyriFen.Controls.ListRowItemBase
    {
        SyriFen.Controls.EllipsisLabel label;

        /// <summary>
        /// The transparency style is enabled before anything else, which allows the later BackColor
        /// assignment to accept a color with an alpha channel.
        /// </summary>
        public ContactChooserListItem(string text)
            : base()
        {
            SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);

            InitializeComponent();

            this.label.Font = SyriFen.Controls.Library.AppFonts.BoldTextFont;
            this.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;

            this.label.Text = text;
        }

        /// <summary>
        /// Reads and writes the label's text; UpdateContactsDisplay uses it to rename a row in
        /// place.
        /// </summary>
        public string Text
        {
            get
            {
                return this.label.Text;
            }
            set
            {
                this.label.Text = value;
            }
        }

        ~ContactChooserListItem()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// The label's Click and DoubleClick are forwarded to this item's OnClick and
        /// OnDoubleClick, which raise the item's own events with the item as sender, and
        /// OnListItemClick depends on that sender. The label sits one pixel in from the edge and
        /// stretches horizontally with the item.
        /// </summary>
        private void InitializeComponent()
        {
            this.label = new SyriFen.Controls.EllipsisLabel();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.label.BackColor = System.Drawing.Color.Transparent;
            this.label.Location = new System.Drawing.Point(1, 1);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(300, 17);
            this.label.TabIndex = 0;
            this.label.Text = "";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label.WordWrap = false;
            this.label.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            this.label.Click += new System.EventHandler(this.OnClick);
            // 
            // Controls.ListRowItemBase
            // 
            this.Controls.Add(this.label);
            this.Name = "ContactChooserListItem";
            this.Size = new System.Drawing.Size(300, 19);
            this.ResumeLayout(false);

        }
    }
}
