/*
 * Edits a working copy of a call-forwarding policy: its name, whether it applies to everyone or to
 * a caller condition with a caller list, its destination, and whether it forwards immediately or
 * on no answer. The constructor copies the policy and fills the controls. Caller additions and
 * removals go into the copy as they happen, but the name, condition, timing and destination are
 * written back only when OK passes validation; the owner then reads the result through Policy. The
 * destinations list is shared with the owner and with the edit-destinations dialog, and typed-in
 * numbers are added to it. DestinationsChanged reports such edits. The edit-destinations dialog
 * and the caller search window are each held in a field and unhooked when they are replaced,
 * closed or disposed.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Drawing;
    using System.Collections;
    using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

    using SyriFen.Contacts;
    using SyriFen.Framework;
    using SyriFen.YA3.Services;
    using SyriFen.YA3.Library;
    using SyriFen.YA3.ConfigurationWindow;
	using SyriFen.PolicyBasedForwarding;
	
	public class CallForwardPolicyWindow : Form
	{
		private Controls.SideBarControl sideBarControl1;
		private Controls.GradientPanel gradientPanel1;
		private Controls.TitlebarControl titlebarControl1;
		private Controls.ControlBackground controlBackground1;
		private Controls.ButtonControl buttonControl1;
		private Controls.ButtonControl buttonControl2;
		private Controls.DialogBackgroundControl dialogBackgroundControl1;
		private Controls.DialogInnerPanel dialogInnerPanel1;
		private Controls.DialogInnerPanel dialogInnerPanel4;
		private Controls.ControlOutline controlOutline1;
		private Controls.DialogInnerPanel dialogInnerPanel2;
		private Controls.FlatLabel label3;
		private Controls.FlatLabel label1;
		private Controls.FlatLabel label9;
		private Controls.FlatLabel label5;
		private Controls.FlatLabel label2;

		private System.ComponentModel.Container components = null;

		private Controls.TextBoxControl policyNameTextBox;
		private Controls.RadioButtonControl everyoneRadioButton;
		private Controls.RadioButtonControl conditionRadioButton;
		private Controls.ComboBoxControl conditionComboBox;
		private Controls.ButtonControl searchButton;
		private Controls.ComboBoxControl destinationComboBox;
		private Controls.RadioButtonControl effectiveNoAnswerRadioButton;
		private Controls.RadioButtonControl effectiveImmediatielyRadioButton;
        private Controls.ListViewControl.ListViewContainer callersListViewContainer;

        /// <summary>
        /// Working copy of the policy passed in. Callers are added to and removed from it directly
        /// while the dialog is open; the other properties are assigned only in OnOkButtonClick.
        /// </summary>
        private readonly Policy policy;
        /// <summary>
        /// Its RowData holds one CallerListData per entry in policy.Callers. Each row wraps the
        /// same Caller object, so a removal can find the caller through the row.
        /// </summary>
        private SyriFen.Controls.ListViewControl.ArrayListViewController callersListController;
        
		/// <summary>
		/// Created when the destination combo's last item is selected, and recreated each time that
		/// happens. It is null until then and after DeinitializeEditDestinationsDialog.
		/// </summary>
		private CallForwardProfilesEditDestinations editDestinationsDialog = null;

        /// <summary>
        /// Raised after the edit dialog changes, adds or deletes a destination, on every key press
        /// in the destination box, and when focus leaves that box.
        /// </summary>
        public event EventHandler DestinationsChanged;

        private readonly CallForwardProfilesService callForwardProfilesService;
        /// <summary>
        /// The same list object the owner passed in. It is shared with the edit dialog, and new
        /// destinations typed into the combo are added to it.
        /// </summary>
        private readonly DestinationsList destinations;
        private SyriFen.Controls.ButtonControl removeCallerButton;
        /// <summary>
        /// Non-null only while a search window is open, so at most one exists at a time.
        /// </summary>
        private SearchForCallersWindow searchForCallersWindow = null;
        private Controls.MirrorablePanel panel1;
        /// <summary>
        /// Used only on OK, to reject a name that another policy already uses.
        /// </summary>
        private readonly PolicyList currentPolicies;
        private readonly ContactDisplaySettingsService contactDisplaySettingsService;

        public CallForwardPolicyWindow(Policy originalPolicy, DestinationsList destinations, PolicyList currentPolicies)
		{
            InitializeComponent();

            contactDisplaySettingsService = (ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
			
            this.Icon = App.AppIcon;
            
            callForwardProfilesService = (CallForwardProfilesService)App.ServiceRegistry.Lookup(typeof(CallForwardProfilesService).FullName);
            // Editing a copy leaves the caller's policy unchanged unless it reads Policy after OK.
            policy = originalPolicy.GetCopy();
            this.destinations = destinations;
            this.currentPolicies = currentPolicies;

            // Policy Name
            policyNameTextBox.Text = policy.Name;

            // Initialize condition radio buttons
            bool isPolicyEveryone = (policy.Condition == PolicyConditionEnum.None);
            // Setting these may raise OnEveryoneRadioButtonCheckedChanged, which enables or
            // disables the caller controls to match.
            everyoneRadioButton.Checked = isPolicyEveryone;
            conditionRadioButton.Checked = !isPolicyEveryone;

            // Initialize condition combobox
            if (policy.Condition > (PolicyConditionEnum) conditionComboBox.Items.Count ||
                policy.Condition <= 0)
            {
                // Incorrect value
                conditionComboBox.SelectedIndex = 0;
            }
            else
            {
                // Condition values start at 1 while combo indexes start at 0. With the two combo
                // items, condition 1 maps to index 0 and condition 2 to index 1. A condition of 3
                // or more, or of 0 or less, was caught by the branch above and shows index 0.
                conditionComboBox.SelectedIndex = (int)policy.Condition - 1;
            }

            // Initialize destination combobox
            if (policy.Destination != null)
            {
                // The current destination is added and selected first so
                // PopulateDestinationComboBox finds it as the selection. It keeps it only if the
                // destinations list contains it; otherwise it falls back to the service default.
                destinationComboBox.Items.Add(policy.Destination);
                destinationComboBox.SelectedItem = policy.Destination;
            }
            PopulateDestinationComboBox(destinationComboBox);

            // Initialize effective immediately buttons
            effectiveImmediatielyRadioButton.Checked = policy.EffectiveImmediately;
            // The two timing options are kept mutually exclusive by setting both from the one
            // flag.
            effectiveNoAnswerRadioButton.Checked = !policy.EffectiveImmediately;

            // Initialize callers
            InitializeCallersList();
            // And populate list
            PopulateCallersList();
		}

        private void OnDestinationsChanged()
        {
            // Raised only when a handler is attached.
            if (DestinationsChanged != null)
            {
                DestinationsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any previous dialog is unhooked, closed and disposed before a new one replaces it, so
        /// handlers never fire from two dialogs at once.
        /// </summary>
        private void InitializeEditDestinationsDialog()
        {
            if (editDestinationsDialog != null)
            {
                editDestinationsDialog.Changed -= OnEditBoxDestinationChanged;
                editDestinationsDialog.Added -= OnEditBoxDestinationAdded;
                editDestinationsDialog.Deleted -= OnEditBoxDestinationDeleted;
                
				// NOTE: Should not happen
				editDestinationsDialog.Close();
                editDestinationsDialog.Dispose();
            }

            editDestinationsDialog = new CallForwardProfilesEditDestinations();
            editDestinationsDialog.Changed += OnEditBoxDestinationChanged;
            editDestinationsDialog.Added += OnEditBoxDestinationAdded;
            editDestinationsDialog.Deleted += OnEditBoxDestinationDeleted;
            // Passing the shared list means additions and deletions made in the dialog change the
            // list this window rebuilds the combo from.
            editDestinationsDialog.Destinations = this.destinations;
        }

        /// <summary>
        /// Called from Dispose so an open edit dialog does not outlive this window or keep calling
        /// back into it.
        /// </summary>
        private void DeinitializeEditDestinationsDialog()
        {
            if (editDestinationsDialog != null)
            {
                editDestinationsDialog.Changed -= OnEditBoxDestinationChanged;
                editDestinationsDialog.Added -= OnEditBoxDestinationAdded;
                editDestinationsDialog.Deleted -= OnEditBoxDestinationDeleted;
                editDestinationsDialog.Close();
                editDestinationsDialog.Dispose();
                editDestinationsDialog = null;
            }
        }

        /// <summary>
        /// The Changed, Added and Deleted handlers do the same work: rebuild the combo from the
        /// shared list, repaint, and notify the owner.
        /// </summary>
        private void OnEditBoxDestinationChanged(object sender, EventArgs args)
        {
            PopulateDestinationComboBox(destinationComboBox);
            this.Refresh();
            OnDestinationsChanged();
        }

        private void OnEditBoxDestinationAdded(object sender, EventArgs args)
        {
            PopulateDestinationComboBox(destinationComboBox);
            this.Refresh();
            OnDestinationsChanged();
        }

        private void OnEditBoxDestinationDeleted(object sender, EventArgs args)
        {
            PopulateDestinationComboBox(destinationComboBox);
            this.Refresh();
            OnDestinationsChanged();
        }

        /// <summary>
        /// If the combo currently shows a Destination, the new dialog opens with that entry
        /// preselected.
        /// </summary>
        private void OnDestinationComboBoxLastItemSelected(object sender, EventArgs e)
        {
            InitializeEditDestinationsDialog();
            if (((Controls.ComboBoxControl)sender).SelectedItem is Destination)
            {
                // Function: Selecting the '[Edit...]' item selects the
                // the user's preferred call forwarding destination.
                editDestinationsDialog.SelectedDestination = ((Controls.ComboBoxControl)sender).SelectedItem as Destination;
            }
            if (editDestinationsDialog != null)
                SyriFen.Library.DialogActivator.Activate(editDestinationsDialog);
        }

        private void OnListViewListEmpty(object sender, EventArgs e)
        {
            // Set focus on search button.
            searchButton.Focus();
        }

        /// <summary>
        /// Chooses what to reselect before clearing the items. The order is: the current selection
        /// if it is still in the list, then the service's default destination, then NoDestination.
        /// For example, if the selected destination was deleted in the edit dialog and a default
        /// exists, the default becomes selected. If no default exists, the box is left blank.
        /// </summary>
        private void PopulateDestinationComboBox(Controls.ComboBoxControl cb)
        {

            Destination selectedDestination = null;
            if (cb.SelectedIndex >= 0 &&
                cb.SelectedItem is Destination &&
                destinations.Contains(cb.SelectedItem))
            {
                selectedDestination = (Destination)cb.SelectedItem;
            }
            if (selectedDestination == null &&
                callForwardProfilesService.DefaultDestination != null)
            {
                selectedDestination = callForwardProfilesService.DefaultDestination;
            }
            if (selectedDestination == null)
            {
                selectedDestination = callForwardProfilesService.NoDestination;
            }

            cb.Items.Clear();
            cb.Items.AddRange(destinations.ToArray());

            // NOTE: This should happen automatically, but it wasn't
            // working. Changing to DropDownList worked, but I think DropDown
            // is the best appropriate choice.
            if (selectedDestination == callForwardProfilesService.NoDestination)
            {
                // Text, item and index are all cleared so the box shows no destination, not
                // leftover typed text.
                cb.Text = "";
                cb.SelectedItem = null;
                cb.SelectedIndex = -1;
            }
            else
            {
                cb.SelectedItem = selectedDestination;
            }
        }

        /// <summary>
        /// Must run before PopulateCallersList, which writes into the RowData set here. View
        /// updates stay disabled while the controller is configured and attached to the container.
        /// It starts with an empty list sized to the caller count.
        /// </summary>
        private void InitializeCallersList()
        {
            callersListViewContainer.RowType = typeof(CallerRowItem);
            callersListViewContainer.DragEnter += OnCallersListViewContainerDragEnter;
            callersListViewContainer.DragDrop += OnCallersListViewContainerDragDrop;
            // When the list becomes empty, focus moves to the search button.
            callersListViewContainer.ListEmpty += OnListViewListEmpty;

            callersListController = new SyriFen.Controls.ListViewControl.ArrayListViewController();
            callersListController.DisableViewUpdates();
            callersListController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection;
            callersListController.TopRow = 0;
            callersListController.AddView(callersListViewContainer);
            callersListController.SelectedRowsChanged += UpdateRemoveCallerButton;
            ArrayList arr = new ArrayList(policy.Callers.Count);
            callersListController.RowData = arr;
            
            callersListController.EnableViewUpdates();
            callersListController.UpdateView();
        }

        /// <summary>
        /// Rebuilds every row from policy.Callers. It is used after drag-and-drop, whereas search
        /// results are appended without a rebuild.
        /// </summary>
        private void PopulateCallersList()
        {
            // Clear out lists
            callersListController.RowData.Clear();
            // Add callers to the list.
            foreach (Caller caller in policy.Callers)
            {
                CallerListData callerListData = new CallerListData(caller);
                callersListController.RowData.Add(callerListData);
            }
            
            callersListController.UpdateView();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The controller is disposed before the list container it views. The container's drag
			// handlers are detached before the container itself is disposed.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}

                if (callersListController != null)
                {
                    callersListController.Dispose();
                    callersListController = null;
                }
                if (callersListViewContainer != null)
                {
                    callersListViewContainer.DragEnter -= OnCallersListViewContainerDragEnter;
                    callersListViewContainer.DragDrop -= OnCallersListViewContainerDragDrop;
                    callersListViewContainer.Dispose();
                    callersListViewContainer = null;
                }

                DeinitializeEditDestinationsDialog();
			}
			base.Dispose(disposing);
		}

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated (e);
            
            // Focus returns to the name box every time the window is activated, not only on first
            // show.
            policyNameTextBox.Focus();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Help is shown only if an ActionListService is registered.
            ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            if (actionListService != null)
            {
                actionListService.ExecuteAction("ShowHelp", this, "CForwPolicies.html");
            }
            base.OnHelpRequested (hevent);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallForwardPolicyWindow));
			this.sideBarControl1 = new Controls.SideBarControl();
			this.gradientPanel1 = new Controls.GradientPanel();
			this.dialogBackgroundControl1 = new Controls.DialogBackgroundControl();
			this.panel1 = new Controls.MirrorablePanel();
			this.label1 = new Controls.FlatLabel();
			this.policyNameTextBox = new SyriFen.Controls.TextBoxControl();
			this.dialogInnerPanel2 = new Controls.DialogInnerPanel();
			this.effectiveNoAnswerRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.effectiveImmediatielyRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.label3 = new Controls.FlatLabel();
			this.dialogInnerPanel4 = new Controls.DialogInnerPanel();
			this.destinationComboBox = new SyriFen.Controls.ComboBoxControl();
			this.label9 = new Controls.FlatLabel();
			this.label5 = new Controls.FlatLabel();
			this.dialogInnerPanel1 = new Controls.DialogInnerPanel();
			this.removeCallerButton = new SyriFen.Controls.ButtonControl();
			this.searchButton = new SyriFen.Controls.ButtonControl();
			this.controlOutline1 = new Controls.ControlOutline();
			this.callersListViewContainer = new Controls.ListViewControl.ListViewContainer();
			this.conditionComboBox = new SyriFen.Controls.ComboBoxControl();
			this.conditionRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.everyoneRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.label2 = new Controls.FlatLabel();
			this.controlBackground1 = new Controls.ControlBackground();
			this.buttonControl2 = new Controls.ButtonControl();
			this.buttonControl1 = new Controls.ButtonControl();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.dialogInnerPanel2.SuspendLayout();
			this.dialogInnerPanel4.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.controlOutline1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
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
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSidebarCloseButtonClick);
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Controls.Add(this.titlebarControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = true;
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.panel1);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel2);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel4);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.policyNameTextBox);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			// 
			// policyNameTextBox
			// 
			resources.ApplyResources(this.policyNameTextBox, "policyNameTextBox");
			this.policyNameTextBox.Name = "policyNameTextBox";
			// 
			// dialogInnerPanel2
			// 
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Controls.Add(this.effectiveNoAnswerRadioButton);
			this.dialogInnerPanel2.Controls.Add(this.effectiveImmediatielyRadioButton);
			this.dialogInnerPanel2.Controls.Add(this.label3);
			this.dialogInnerPanel2.CurveHeight = 5;
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// effectiveNoAnswerRadioButton
			// 
			this.effectiveNoAnswerRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.effectiveNoAnswerRadioButton, "effectiveNoAnswerRadioButton");
			this.effectiveNoAnswerRadioButton.Name = "effectiveNoAnswerRadioButton";
			// 
			// effectiveImmediatielyRadioButton
			// 
			this.effectiveImmediatielyRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.effectiveImmediatielyRadioButton, "effectiveImmediatielyRadioButton");
			this.effectiveImmediatielyRadioButton.Name = "effectiveImmediatielyRadioButton";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.label3.WordWrap = true;
			// 
			// dialogInnerPanel4
			// 
			resources.ApplyResources(this.dialogInnerPanel4, "dialogInnerPanel4");
			this.dialogInnerPanel4.Controls.Add(this.destinationComboBox);
			this.dialogInnerPanel4.Controls.Add(this.label9);
			this.dialogInnerPanel4.Controls.Add(this.label5);
			this.dialogInnerPanel4.CurveHeight = 5;
			this.dialogInnerPanel4.Name = "dialogInnerPanel4";
			// 
			// destinationComboBox
			// 
			this.destinationComboBox.Border = true;
			this.destinationComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.destinationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
			this.destinationComboBox.DropDownWidth = 104;
			this.destinationComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.destinationComboBox, "destinationComboBox");
			this.destinationComboBox.MaxTextLength = 32767;
			this.destinationComboBox.Name = "destinationComboBox";
			this.destinationComboBox.SelectionStart = 0;
			this.destinationComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.destinationComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
			this.destinationComboBox.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnDestinationComboBoxLastItemSelected);
			this.destinationComboBox.Leave += new EventHandler(OnDestinationBoxFocusLeave);
			this.destinationComboBox.KeyDown += new KeyEventHandler(OnDestinationBoxKeyDown);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			this.label9.WordWrap = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			this.label5.WordWrap = true;
			// 
			// dialogInnerPanel1
			// 
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Controls.Add(this.removeCallerButton);
			this.dialogInnerPanel1.Controls.Add(this.searchButton);
			this.dialogInnerPanel1.Controls.Add(this.controlOutline1);
			this.dialogInnerPanel1.Controls.Add(this.conditionComboBox);
			this.dialogInnerPanel1.Controls.Add(this.conditionRadioButton);
			this.dialogInnerPanel1.Controls.Add(this.everyoneRadioButton);
			this.dialogInnerPanel1.Controls.Add(this.label2);
			this.dialogInnerPanel1.CurveHeight = 5;
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// removeCallerButton
			// 
			resources.ApplyResources(this.removeCallerButton, "removeCallerButton");
			this.removeCallerButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
			this.removeCallerButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeCallerButton.Image = null;
			this.removeCallerButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.removeCallerButton.Name = "removeCallerButton";
			this.removeCallerButton.Click += new EventHandler(OnRemoveCallerButtonClick);
			// 
			// searchButton
			// 
			resources.ApplyResources(this.searchButton, "searchButton");
			this.searchButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
			this.searchButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.searchButton.Image = null;
			this.searchButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.searchButton.Name = "searchButton";
			this.searchButton.Click += new EventHandler(OnSearchForCallersClick);
			// 
			// controlOutline1
			// 
			resources.ApplyResources(this.controlOutline1, "controlOutline1");
			this.controlOutline1.BackColor = System.Drawing.Color.Transparent;
			this.controlOutline1.Controls.Add(this.callersListViewContainer);
			this.controlOutline1.Name = "controlOutline1";
			// 
			// callersListViewContainer
			// 
			this.callersListViewContainer.AllowDrop = true;
			this.callersListViewContainer.AllowMultiItemDragDrop = false;
			this.callersListViewContainer.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.callersListViewContainer.Controller = null;
			this.callersListViewContainer.DefaultColorScheme = true;
			this.callersListViewContainer.DisableScrolling = false;
			resources.ApplyResources(this.callersListViewContainer, "callersListViewContainer");
			this.callersListViewContainer.EverAllowTabStop = true;
			this.callersListViewContainer.GridLineColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
			this.callersListViewContainer.GridLines = true;
			this.callersListViewContainer.IsDragSource = false;

			this.callersListViewContainer.Name = "callersListViewContainer";
			this.callersListViewContainer.RowColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.callersListViewContainer.RowCount = 0;
			this.callersListViewContainer.RowHeight = 18;
			this.callersListViewContainer.RowType = null;
			this.callersListViewContainer.ScrollingEnabled = true;
			this.callersListViewContainer.TopIndex = 0;
			// 
			// conditionComboBox
			// 
			this.conditionComboBox.Border = true;
			this.conditionComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.conditionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.conditionComboBox.DropDownWidth = 112;
			this.conditionComboBox.Items.AddRange(new object[] {
																   resources.GetString("conditionComboBox.Items"),
																   resources.GetString("conditionComboBox.Items1")});
			this.conditionComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.conditionComboBox, "conditionComboBox");
			this.conditionComboBox.MaxTextLength = 32767;
			this.conditionComboBox.Name = "conditionComboBox";
			this.conditionComboBox.SelectionStart = 0;
			this.conditionComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.conditionComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// conditionRadioButton
			// 
			this.conditionRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.conditionRadioButton, "conditionRadioButton");
			this.conditionRadioButton.Name = "conditionRadioButton";
			// 
			// everyoneRadioButton
			// 
			this.everyoneRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.everyoneRadioButton, "everyoneRadioButton");
			this.everyoneRadioButton.Name = "everyoneRadioButton";
			this.everyoneRadioButton.CheckedChanged += new System.EventHandler(this.OnEveryoneRadioButtonCheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.WordWrap = true;
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.buttonControl2);
			this.controlBackground1.Controls.Add(this.buttonControl1);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// buttonControl2
			// 
			this.buttonControl2.BackColor = System.Drawing.Color.Transparent;
			this.buttonControl2.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonControl2, "buttonControl2");
			this.buttonControl2.Image = null;
			this.buttonControl2.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonControl2.Name = "buttonControl2";
			this.buttonControl2.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// buttonControl1
			// 
			this.buttonControl1.BackColor = System.Drawing.Color.Transparent;
			this.buttonControl1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonControl1, "buttonControl1");
			this.buttonControl1.Image = null;
			this.buttonControl1.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonControl1.Name = "buttonControl1";
			this.buttonControl1.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// CallForwardPolicyWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CallForwardPolicyWindow";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.dialogInnerPanel2.ResumeLayout(false);
			this.dialogInnerPanel4.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.controlOutline1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Enabled when at least one row is selected, although OnRemoveCallerButtonClick acts only
        /// when exactly one row is selected.
        /// </summary>
        private void UpdateRemoveCallerButton(object sender, EventArgs e)
        {
            if (callersListController.GetSelected().Length == 0)
            {
                removeCallerButton.Enabled = false;
            }
            else
            {
                removeCallerButton.Enabled = true;
            }
        }

		/// <summary>
		/// Checks run in order: empty name, duplicate name, missing destination. Each shows a
		/// message and returns, leaving the dialog open with nothing written to the policy.
		/// </summary>
		private void OnOkButtonClick(object sender, System.EventArgs e)
		{
            // Check for errors
            if(policyNameTextBox.Text.Trim() == string.Empty)
            {
                SyriFen.Controls.MessageHelper.ShowModalMessage("errorlowercase", "erroruppercase", "policynameempty", string.Empty, ResourceHelper.GetResourceManager());
                return;
            }
            foreach (Policy p in currentPolicies)
            {
                // Skipping names equal to the policy's unchanged name lets the edited policy keep
                // its own name. For example, when editing "Work" with another policy named "Home",
                // the typed name "Home" is rejected and "Work" is accepted. The comparison uses
                // the untrimmed text.
                if (p.Name != policy.Name && p.Name == policyNameTextBox.Text)
                {
                    SyriFen.Controls.MessageHelper.ShowModalMessage("errorlowercase", "erroruppercase", "policynameexists", string.Empty, ResourceHelper.GetResourceManager());
                    return;
                }
            }
            // Typed text that was never turned into a Destination fails here.
            if (!(destinationComboBox.SelectedItem is Destination))
            {
                SyriFen.Controls.MessageHelper.ShowModalMessage("errorlowercase", "erroruppercase", "nodestinationselected", string.Empty, ResourceHelper.GetResourceManager());
                return;
            }

            // Set data in policy
            policy.Name = policyNameTextBox.Text;
            policy.EffectiveImmediately = effectiveImmediatielyRadioButton.Checked;
            if (everyoneRadioButton.Checked)
            {
                policy.Condition = PolicyConditionEnum.None;
            }
            else
            {
                // Out of range if no condition has been selected
                try
                {
                    // Index 0 becomes condition 1. If no item is selected, the index is -1 and the
                    // value is 0.
                    policy.Condition = (PolicyConditionEnum) (conditionComboBox.SelectedIndex + 1);
                }
                catch(Exception exc)
                {
                    // If the assignment throws, the exception is logged and the policy falls back
                    // to applying to everyone.
                    SyriFen.Application.Log.LogException("CallForwardPolicyWindow", exc);
                    policy.Condition = PolicyConditionEnum.None;
                }
            }
            policy.Destination = destinationComboBox.SelectedItem as Destination;            
           
			// DialogResult is set before Close so the owner sees OK.
			DialogResult = DialogResult.OK;
            Close();
		}

		private void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
            Close();
		}

		private void OnSidebarCloseButtonClick()
		{
			DialogResult = DialogResult.Cancel;
            Close();
		}

		/// <summary>
		/// Returns the working copy. It holds the edited values only after OK succeeded, but the
		/// caller-list changes are present regardless of how the dialog closed.
		/// </summary>
		public Policy Policy
		{
			get
			{
				return policy;
			}
		}

        private static void OnCallersListViewContainerDragEnter(object sender, DragEventArgs e)
        {
            // Accepts a drop only when the dragged data yields at least one phone number, and then
            // offers a copy.
            e.Effect = DragTools.NumbersFromDragEventArgs(e).Count > 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Adds one Caller per contact phone that has a non-empty number. Contacts that are null or
        /// have no phones are skipped. Numbers already in the list are added again. For example, a
        /// contact with two phones, one of them without a number, adds one caller. The list is then
        /// fully rebuilt.
        /// </summary>
        private void OnCallersListViewContainerDragDrop(object sender, DragEventArgs e)
        {
            // Convert the dropped contacts' phone numbers to caller objects.
            IContact[] contacts = DragTools.ContactsFromDragEventArgs(e);
            foreach (IContact c in contacts)
            {
                if (c == null || c.Phones.Length <= 0)
                    continue;
                for (int i = 0; i < c.Phones.Length; ++i)
                {
                    Caller caller = new Caller();
                    caller.CallerName = contactDisplaySettingsService.DisplayName(c);
                    caller.PhoneLabel = c.Phones[i].Label;
                    caller.PhoneNumber = c.Phones[i].Number;
					if( caller.PhoneNumber != null && caller.PhoneNumber.Length > 0 )
						policy.Callers.Add(caller);
                }
            }
            // Repopulate list
            PopulateCallersList();
        }

        /// <summary>
        /// The search window is modeless. A second click brings the open window forward instead of
        /// creating another.
        /// </summary>
        private void OnSearchForCallersClick(object sender, EventArgs e)
        {
            if (searchForCallersWindow == null)
            {
                searchForCallersWindow = new SearchForCallersWindow();
                searchForCallersWindow.Closed += OnSearchForCallersWindowClosed;
                searchForCallersWindow.Show();
            }
            else
            {
                searchForCallersWindow.Activate();
            }
        }

        private void OnSearchForCallersWindowClosed(object sender, EventArgs e)
        {
            // Results are used only if the search window closed with OK and returned callers.
            if (searchForCallersWindow.DialogResult == DialogResult.OK &&
                searchForCallersWindow.Callers != null)
            {
                ArrayList lvData = new ArrayList();
                foreach (Caller caller in searchForCallersWindow.Callers)
                {
                    // Copies keep the policy's callers independent of the search window's objects.
                    // New rows are appended rather than rebuilding the whole list.
                    Caller callerCopy = caller.GetCopy();
                    lvData.Add(new CallerListData(callerCopy));
                    policy.Callers.Add(callerCopy);
                }
                callersListController.RowData.AddRange(lvData);
                callersListController.UpdateView();
            }
            
            // Clearing the field lets the next search click create a fresh window.
            searchForCallersWindow.Closed -= OnSearchForCallersWindowClosed;
            searchForCallersWindow = null;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (searchForCallersWindow != null)
            {
                // Unhooking before Close means closing this form discards any pending search
                // results.
                searchForCallersWindow.Closed -= OnSearchForCallersWindowClosed;
                searchForCallersWindow.Close();
                searchForCallersWindow = null;
            }
        }

        private void OnRemoveCallerButtonClick(object sender, EventArgs e)
        {
            // Captured before removal, because removing rows can move focus away from the button.
            bool hadFocus = removeCallerButton.ContainsFocus;
       
            List<SyriFen.Controls.ListViewControl.IRowData> rowDataToRemove = callersListController.GetSelectedRows();
            if (rowDataToRemove.Count == 1)
            {
                // Remember this index so we can use it to move the focus somewhere appropriate
                int index = callersListController.IndexOf(rowDataToRemove[0]);
                CallerListData c = rowDataToRemove[0] as CallerListData;
                if (c != null)
                {
                    policy.Callers.Remove(c.Caller);
                }
                callersListController.RowData.Remove(rowDataToRemove[0]);
                callersListController.FocusMostAppropriateRow(index);
                callersListController.UpdateView();
            }

            if (hadFocus)
            {
                removeCallerButton.Focus();
            }
        }

        /// <summary>
        /// Fires on every key press, before the typed character reaches the text.
        /// </summary>
        void OnDestinationBoxKeyDown(object sender, KeyEventArgs e)
        {
            OnDestinationsChanged();
        }
        
        /// <summary>
        /// Applies typed text when focus leaves the box. Known text with a selection is kept as is.
        /// Text that is not a valid phone number is replaced by the default destination when one
        /// exists, with a warning; otherwise it is cleared, with a warning. A valid number not yet
        /// in the list becomes a new destination whose name and number are both the text. It is
        /// added to the shared list, shown in the edit dialog if that is open, and selected. Empty
        /// text changes nothing. The owner is notified in every case except the early return.
        /// </summary>
        void OnDestinationBoxFocusLeave(object sender, EventArgs e)
        {
            Controls.ComboBoxControl cb = (Controls.ComboBoxControl)sender;

            string newText = cb.Text.Trim();
            // New means the text is non-empty and no destination in the shared list has that name.
            bool isNewDestination = newText.Length != 0 && destinations.GetDestinationByName(newText) == null;

            // If they selected an existing destination from the dropdown, then we're good
            if (cb.SelectedIndex > -1 && !isNewDestination) return;

            if (newText.Length > 0 && !SyriFen.Text.PhoneParser.IsValidPhone(newText) &&
                callForwardProfilesService.DefaultDestination != null)
            {
                // Not a valid number: fall back to the default destination
                Destination defaultDestination = callForwardProfilesService.DefaultDestination;
                SyriFen.Controls.MessageHelper.ShowModalMessage("warningeditprofiles", "warninguppercase", "invaliddestination#defaultdestinationusedinstead%%" + newText + "%%" + defaultDestination.Name, string.Empty, ResourceHelper.GetResourceManager());
                cb.SelectedItem = defaultDestination;
                cb.Text = cb.SelectedItem.ToString();
            }
            else if (newText.Length > 0 && !SyriFen.Text.PhoneParser.IsValidPhone(newText))
            {
                SyriFen.Controls.MessageHelper.ShowModalMessage("warningeditprofiles", "warninguppercase", "invaliddestination%%" + newText, string.Empty, ResourceHelper.GetResourceManager());
                cb.Text = "";
            }
            else if (newText.Length != 0)
            {
                // Add the typed number as a new destination
                if (isNewDestination)
                {
                    Destination destination = new Destination(newText, newText);
                    destinations.Add(destination);
                    if( editDestinationsDialog != null ) 
                        editDestinationsDialog.UpdateListBox(); // Update the list box of destinations
                    PopulateDestinationComboBox(destinationComboBox);
                    cb.SelectedItem = destination;
                }
            }
            OnDestinationsChanged();
        }

        /// <summary>
        /// Choosing everyone disables the caller list, its buttons and the condition combo.
        /// Choosing a condition enables the remove button even when no row is selected.
        /// </summary>
        private void OnEveryoneRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            callersListViewContainer.Enabled = !everyoneRadioButton.Checked;
            removeCallerButton.Enabled = !everyoneRadioButton.Checked;
            searchButton.Enabled = !everyoneRadioButton.Checked;
            conditionComboBox.Enabled = !everyoneRadioButton.Checked;
        }
	}
}
