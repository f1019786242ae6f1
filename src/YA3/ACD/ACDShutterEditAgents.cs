/*
 * A borderless dialog for editing a caller-supplied ArrayList of ACDEntity objects, shown as one
 * list row per entity. Setting Agents stores the list by reference and rebuilds the rows, so row
 * index and list index always line up. Selecting a row copies its number and label into the two
 * text boxes. Add, Update and Delete apply the trimmed text box values to that shared list,
 * rebuild the rows, restore a selection and raise Added, Changed or Deleted. Every text edit and
 * each time the form becomes visible, the OperationValidator delegate is asked again which buttons
 * to enable, and Close only hides the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Framework;

namespace SyriFen.YA3.ACD{
	public class ACDShutterEditAgents : Form{
		private SyriFen.Controls.ButtonControl buttonAdd;
		private SyriFen.Controls.ButtonControl buttonClose;
		private SyriFen.Controls.ButtonControl buttonDelete;
		private SyriFen.Controls.ButtonControl buttonUpdate;
		private SyriFen.Controls.ControlBackground controlBackground;
		private SyriFen.Controls.ControlOutline controlOutline;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl;
		private SyriFen.Controls.GradientPanel gradientPanel;
		private SyriFen.Controls.SideBarControl sideBarControl;
		private SyriFen.Controls.StaticListContainer staticListContainer;
		private SyriFen.Controls.TitlebarControl titlebarControl;
		private SyriFen.Controls.TextBoxControl textBoxAgentID;
		private SyriFen.Controls.TextBoxControl textBoxLabel;
		private System.Windows.Forms.Label labelRules;
		private System.Windows.Forms.Label labelAgentID;
		private System.Windows.Forms.Label labelLabel;
		private System.Windows.Forms.Label labelAgents;
		/// <summary>
		/// The entity list being edited; the same object the caller passed to Agents, so additions,
		/// removals and in-place updates are visible to the caller.
		/// </summary>
		private System.Collections.ArrayList agents;
		/// <summary>
		/// Set at the start of Dispose; every event handler checks it first so callbacks arriving
		/// during or after teardown do nothing.
		/// </summary>
		private bool disposed;

		private SyriFen.Controls.MirrorablePanel mirroredPanel;
		/// <summary>
		/// Called with (selected, null, list) for Delete, (null, current, list) for Add and
		/// (selected, current, list) for Update, returning whether that button may be enabled.
		/// </summary>
		private readonly OperationValidator validator;

		/// <summary>Fired when selected setting changes.</summary>
		internal event ChangedHandler Changed;
		
		/// <summary>Fired when a new agent gets added.</summary>
		internal event ChangedHandler Added;
		
		/// <summary>Fired when an agent gets deleted.</summary>
		internal event ChangedHandler Deleted;
		
		/// <summary>Set the agents in the editable list.</summary>
		public ArrayList Agents{
			set{
				// A null list is rejected because populateListBox and every handler index into it.
				if(value == null){
					throw new ArgumentNullException();
				}
				agents = value;
				populateListBox();
			}
		}
		
		/// <summary>Set the Caption of the dialog.</summary>
		public string Caption{
			set{
				if(value != null){
					this.Text = value;
					this.titlebarControl.Text = value;
				}
			}
		}
		
		/// <summary>Set the Help string that appears when you hit the help key.</summary>
		string helpstring  = String.Empty;

		public string HelpString{
			get{ return helpstring; }
			set{
				// Null is stored as an empty string, so the help action always receives a non-null
				// string.
				if(value != null){
					helpstring = value;
				}
				else{
					helpstring = String.Empty;
				}
			}
		}
		
		/// <summary>Set the Instruction string that appears above the agent list.</summary>
		public string Instruction{
			get{ return labelRules.Text; }
			set{ labelRules.Text = value; }
		}

		public string NumberLabelText
		{
			set{
				this.labelAgentID.Text = value;
			}
		}
		
        /// <summary>
        /// Initializes a new instance of the <see cref="ACDShutterEditAgents"/> class.
        /// </summary>
        /// <param name="validator">The validator instance is used to validate the states of "Add", "Remove" and "Update" button.</param>
		public ACDShutterEditAgents(OperationValidator validator){
			//set DoubleBuffering
			this.SetStyle((ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint), true);

			InitializeComponent();
			
			Icon = SyriFen.Framework.App.AppIcon;
			
			staticListContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
		
			// Only Add starts enabled; Delete and Update need a selection, and updateButtonDisplay
			// recomputes all three once the form is shown.
			buttonAdd.Enabled = true;
			buttonDelete.Enabled = false;
			buttonUpdate.Enabled = false;
			agents = new ArrayList();
			disposed = false;

			this.validator = validator;
			// AppColors.Changed is a static event, so this subscription is removed in Dispose;
			// otherwise the static event would keep referencing this form.
			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			this.VisibleChanged += new EventHandler(OnEditAgentsVisibleChanged);
			this.Activated += new EventHandler(OnEditAgentsActivated);
			this.Deactivate += new EventHandler(OnEditAgentsDeactivate);

		}
		
		protected override void Dispose(bool disposing){

			// Set before any control is released so handlers triggered by disposing child controls
			// return early.
			disposed = true;
			
			if(disposing){
				if(staticListContainer != null){
					// Rows and their items are released explicitly before the container itself is
					// disposed.
					EmptyListContainer();
					staticListContainer.Dispose();
					staticListContainer = null;
				}

				if(buttonClose != null){
					buttonClose.Dispose();
					buttonClose = null;
				}

				if(buttonDelete != null){
					buttonDelete.Dispose();
					buttonDelete = null;
				}

				if(buttonUpdate != null){
					buttonUpdate.Dispose();
					buttonUpdate = null;
				}
	
				if(controlBackground != null){
					controlBackground.Dispose();
					controlBackground = null;
				}

				if(controlOutline != null){
					controlOutline.Dispose();
					controlOutline = null;
				}
				
				if(dialogBackgroundControl != null){
					dialogBackgroundControl.Dispose();
					dialogBackgroundControl = null;
				}

				if(gradientPanel != null){
					gradientPanel.Dispose();
					gradientPanel = null;
				}

				if(sideBarControl != null){
					sideBarControl.Dispose();
					sideBarControl = null;
				}
				
				if(titlebarControl != null){
					titlebarControl.Dispose();
					titlebarControl = null;
				}
				
				if(textBoxAgentID != null){
					textBoxAgentID.Dispose();
					textBoxAgentID = null;
				}
				
				if(textBoxLabel != null){
					textBoxLabel.Dispose();
					textBoxLabel = null;
				}
				
				if(labelRules != null){
					labelRules.Dispose();
					labelRules = null;
				}
				
				if(labelAgentID != null){
					labelAgentID.Dispose();
					labelAgentID = null;
				}
				
				if(labelLabel != null){
					labelLabel.Dispose();
					labelLabel = null;
				}
				
				if(labelAgents != null){
					labelAgents.Dispose();
					labelAgents = null;
				}

				// Removing a new delegate for the same method and instance detaches the handler
				// added in the constructor, since delegates compare equal by target and method.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

			}
			
			base.Dispose(disposing);
		}
		
		protected override void WndProc(ref Message m){
			// The Windows close message (WM_CLOSE) is routed to OnClose instead of the default
			// handling, so closing hides the dialog and the instance can be shown again.
			if(m.Msg != 0x0010) {
				base.WndProc(ref m);
			}
			else{
				OnClose(this, EventArgs.Empty);
			}
		}
		
		private void InitializeComponent(){
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ACDShutterEditAgents));
			this.sideBarControl = new SyriFen.Controls.SideBarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground = new SyriFen.Controls.ControlBackground();
			this.buttonClose = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
			this.mirroredPanel = new SyriFen.Controls.MirrorablePanel();
			this.labelLabel = new SyriFen.Controls.FlatLabel();
			this.buttonDelete = new SyriFen.Controls.ButtonControl();
			this.buttonAdd = new SyriFen.Controls.ButtonControl();
			this.buttonUpdate = new SyriFen.Controls.ButtonControl();
			this.labelRules = new SyriFen.Controls.FlatLabel();
			this.textBoxAgentID = new SyriFen.Controls.TextBoxControl();
			this.textBoxLabel = new SyriFen.Controls.TextBoxControl();
			this.labelAgentID = new SyriFen.Controls.FlatLabel();
			this.controlOutline = new SyriFen.Controls.ControlOutline();
			this.staticListContainer = new SyriFen.Controls.StaticListContainer();
			this.labelAgents = new SyriFen.Controls.FlatLabel();
			this.titlebarControl = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.dialogBackgroundControl.SuspendLayout();
			this.mirroredPanel.SuspendLayout();
			this.controlOutline.SuspendLayout();
			this.SuspendLayout();
			this.sideBarControl.CloseButton_ToolTip = "";
			this.sideBarControl.CollapseButton_ToolTip = "";
			this.sideBarControl.Collapsed = false;
			this.sideBarControl.Dimmed = false;
			resources.ApplyResources(this.sideBarControl, "sideBarControl");
			this.sideBarControl.ExpandButton_ToolTip = "";
			this.sideBarControl.HasCloseButton = true;
			this.sideBarControl.HasCollapseExpandButton = false;
			this.sideBarControl.HasMinimizeButton = false;
			this.sideBarControl.MinimizeButton_ToolTip = "";
			this.sideBarControl.Name = "sideBarControl";
			this.sideBarControl.Resizable = false;
			this.sideBarControl.TabStop = false;
			this.sideBarControl.UserMovable = true;
			this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarClose);
			this.sideBarControl.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarMinimizeClicked);
			this.gradientPanel.Controls.Add(this.controlBackground);
			this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
			this.gradientPanel.Controls.Add(this.titlebarControl);
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			resources.ApplyResources(this.controlBackground, "controlBackground");
			this.controlBackground.Controls.Add(this.buttonClose);
			this.controlBackground.Name = "controlBackground";
			this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonClose.Image = null;
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Click += new System.EventHandler(this.OnClose);
			resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
			this.dialogBackgroundControl.Controls.Add(this.mirroredPanel);
			this.dialogBackgroundControl.Controls.Add(this.controlOutline);
			this.dialogBackgroundControl.Controls.Add(this.labelAgents);
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			resources.ApplyResources(this.mirroredPanel, "mirroredPanel");
			this.mirroredPanel.Controls.Add(this.labelLabel);
			this.mirroredPanel.Controls.Add(this.buttonDelete);
			this.mirroredPanel.Controls.Add(this.buttonAdd);
			this.mirroredPanel.Controls.Add(this.buttonUpdate);
			this.mirroredPanel.Controls.Add(this.labelRules);
			this.mirroredPanel.Controls.Add(this.textBoxAgentID);
			this.mirroredPanel.Controls.Add(this.textBoxLabel);
			this.mirroredPanel.Controls.Add(this.labelAgentID);
			this.mirroredPanel.Name = "mirroredPanel";
			resources.ApplyResources(this.labelLabel, "labelLabel");
			this.labelLabel.Name = "labelLabel";
			this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
			this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonDelete.Image = null;
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Click += new System.EventHandler(this.OnDelete);
			this.buttonAdd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
			this.buttonAdd.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonAdd.Image = null;
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.OnAdd);
			this.buttonUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
			this.buttonUpdate.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonUpdate.Image = null;
			resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
			this.buttonUpdate.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonUpdate.Name = "buttonUpdate";
			this.buttonUpdate.Click += new System.EventHandler(this.OnUpdate);
			resources.ApplyResources(this.labelRules, "labelRules");
			this.labelRules.Name = "labelRules";
			resources.ApplyResources(this.textBoxAgentID, "textBoxAgentID");
			this.textBoxAgentID.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.textBoxAgentID.Name = "textBoxAgentID";
			this.textBoxAgentID.TextChanged += new System.EventHandler(this.OnTextAgentIDChanged);
			resources.ApplyResources(this.textBoxLabel, "textBoxLabel");
			this.textBoxLabel.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.textBoxLabel.Name = "textBoxLabel";
			this.textBoxLabel.TextChanged += new System.EventHandler(this.textBoxLabel_TextChanged);
			resources.ApplyResources(this.labelAgentID, "labelAgentID");
			this.labelAgentID.Name = "labelAgentID";
			this.controlOutline.Controls.Add(this.staticListContainer);
			resources.ApplyResources(this.controlOutline, "controlOutline");
			this.controlOutline.Name = "controlOutline";
			this.staticListContainer.IsDragSource = false;
			resources.ApplyResources(this.staticListContainer, "staticListContainer");
			this.staticListContainer.Name = "staticListContainer";
			this.staticListContainer.RowHeight = 18;
			this.staticListContainer.SelectedIndex = -1;
			this.staticListContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
			this.staticListContainer.SelectedIndexChanged += new System.EventHandler(this.OnListSelectedIndexChanged);
			resources.ApplyResources(this.labelAgents, "labelAgents");
			this.labelAgents.Name = "labelAgents";
			this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			this.titlebarControl.TabStop = false;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBarControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ACDShutterEditAgents";
			this.ShowInTaskbar = false;
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground.ResumeLayout(false);
			this.dialogBackgroundControl.ResumeLayout(false);
			this.mirroredPanel.ResumeLayout(false);
			this.controlOutline.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		//enables the buttons according to the validator
		private void updateButtonDisplay()
		{
			// The selection index is used directly as an index into agents, which holds because
			// populateListBox adds rows in list order.
			ACDEntity selectedEntity = null;
			if(this.staticListContainer.SelectedIndex >= 0)
			{
				selectedEntity = (ACDEntity)agents[this.staticListContainer.SelectedIndex];
			}
			// The entity built from the trimmed text boxes is what Add or Update would apply, so
			// validation sees exactly the values those handlers would use.
			ACDEntity currentEntity = new ACDEntity(this.textBoxAgentID.Text.Trim(), this.textBoxLabel.Text.Trim(), true);
			this.buttonDelete.Enabled = (selectedEntity != null) && this.validator(selectedEntity, null, this.agents);
			this.buttonAdd.Enabled = this.validator(null, currentEntity, this.agents);
			this.buttonUpdate.Enabled = (selectedEntity != null) && this.validator(selectedEntity, currentEntity, this.agents);			
		}
		
		/// <summary>Clear the listbox.</summary>
		private void EmptyListContainer(){

			// The rows are fetched before Reset so they can still be released after the container
			// is emptied.
			ListRow[] items = staticListContainer.GetRows();
			staticListContainer.Reset();
			
			for(int i = 0; i < items.Length; i++){
				// Each row is built with a single item by populateListBox, so removing item 0
				// takes its only item before the item and row are disposed.
				SyriFen.Controls.IListRowItem item = items[i].RemoveItemAt(0);
				item.Dispose();
				items[i].Dispose();
			}
		}
		
		/// <summary>Populates the listbox.</summary>
		private void populateListBox(){
			
			// Always rebuilds from scratch, so callers that need the selection kept must save
			// SelectedIndex beforehand.
			EmptyListContainer();

			foreach(ACDEntity entity in agents){
				//Create a list item
				SyriFen.Controls.IListRowItem item = new ACDAgentListRowItem(entity.ToString());
				
				//Create a list row and add it to the container
				ListRow row = new ListRow();
				row.AddItem(item);
				
				//Add the row to the list
				staticListContainer.AddRow(row);	
			}
		}
		
		/// <summary>Called when the update button is clicked.</summary>
		private void OnUpdate(object sender, EventArgs e){

			if(disposed){
				return;
			}

			// The index is saved because the list is rebuilt below and the same row is selected
			// again afterwards.
			int index = staticListContainer.SelectedIndex;
			ACDEntity entity = (ACDEntity)agents[staticListContainer.SelectedIndex];
			ACDEntity newEntity = new ACDEntity(this.textBoxAgentID.Text.Trim(), this.textBoxLabel.Text.Trim(), true);
			// Identical values leave the list untouched and raise no Changed event.
			if(entity.Equals(newEntity)){
				return;
			}
			else{
				// The existing entity is changed in place rather than replaced, so any other
				// holder of that object sees the new number and label.
				entity.Number = newEntity.Number;
				entity.Label = newEntity.Label;
				populateListBox();
				staticListContainer.SelectedIndex = index;
				Changed(this, new EventArgs());
			}
		}
		
		/// <summary>Called when the 'Add' button is clicked.</summary>
		private void OnAdd(object sender, EventArgs e){
			
			if(disposed){
				return;
			}

			ACDEntity newEntity = new ACDEntity(this.textBoxAgentID.Text.Trim(), this.textBoxLabel.Text.Trim(), true);
			this.agents.Add(newEntity);
			populateListBox();
			// ArrayList.IndexOf compares with Equals, so if an equal entity already exists earlier
			// in the list, that earlier row is selected.
			staticListContainer.SelectedIndex = agents.IndexOf(newEntity);
			updateButtonDisplay();
			Added(this, new EventArgs());
		}

		/// <summary>Called when the delete button is clicked.</summary>
		private void OnDelete(object sender, EventArgs e){

			if(disposed){
				return;
			}

			int itemToSelect = staticListContainer.SelectedIndex;
			// With no selection there is nothing to remove and no Deleted event is raised.
			if(itemToSelect < 0){return;}
			
			agents.RemoveAt(itemToSelect);
			populateListBox();
		
			if(staticListContainer.GetRows().Length > 0){
				// Keeps the selection at the same position, stepping back when the last row was
				// removed: deleting index 2 of 3 rows leaves 2 rows, so index 1 is selected;
				// deleting index 0 of 3 selects the new row 0.
				if(itemToSelect == staticListContainer.GetRows().Length){
					itemToSelect--;
				}
				
				staticListContainer.SelectedIndex = Math.Max(0, itemToSelect);
			}
			else{
				//Clear out the agent fields
				this.textBoxAgentID.Text = String.Empty;
				this.textBoxLabel.Text = String.Empty;
				
				//If the list we are removing from has focus, move focus to the close button
				if(staticListContainer.ContainsFocus){
					// The list may no longer hold focus usefully once it is empty, so focus goes
					// to the Close button.
					buttonClose.Focus();
				}
			}
			updateButtonDisplay();
			Deleted(this, new EventArgs());
		}
		
		/// <summary>Called when the list box selected index changes.</summary>
		private void OnListSelectedIndexChanged(object sender, EventArgs e){
			
			if(disposed){
				return;
			}
			
			// A negative index means no selection; the text boxes then keep whatever they already
			// hold.
			if(staticListContainer.SelectedIndex >= 0){
				ACDEntity entity = (ACDEntity)agents[staticListContainer.SelectedIndex];
				this.textBoxLabel.Text = entity.Label;
				this.textBoxAgentID.Text = entity.Number;
			}
		}
		
		/// <summary>Called when the close button is clicked..</summary>
		private void OnClose(object sender, EventArgs e){
			
			if(disposed){
				return;
			}
			
			// Hiding instead of closing keeps the form and its list reusable; Dispose must be
			// called separately to release it.
			Hide();
		}
		
		private void OnTitleBarMinimizeClicked(){
			
			if(disposed){
				return;
			}

			this.WindowState = FormWindowState.Minimized;
		}
		
		private void OnTitleBarClose(){
			
			if(disposed){
				return;
			}

			OnClose(this, EventArgs.Empty);
		}
		
        [OneWay]
        private void OnStockPaintObjectsChanged(){	
			if(disposed){
				return;
			}

            // Both panels take the current flat control color, and Invalidate(true) repaints all
            // child controls with it.
            mirroredPanel.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			controlOutline.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;	
            Invalidate(true);
        }
        
		protected override void OnHelpRequested(HelpEventArgs hevent) {
			if(disposed){
				return;
			}

			// The action service is looked up by its type's full name; if it is not registered,
			// only the base help handling runs.
			ActionListService service = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if(service != null){
				service.ExecuteAction("ShowHelp", this, new object[]{helpstring});
			}
			base.OnHelpRequested(hevent);
		}
        
		private void OnEditAgentsActivated(object sender, EventArgs e){
			if(disposed){
				return;
			}

			// The side bar is undimmed while the dialog is active and dimmed when another window
			// takes activation.
			sideBarControl.Dimmed = false;
		}

		private void OnEditAgentsDeactivate(object sender, EventArgs e) {
			if(disposed){
				return;
			}

			sideBarControl.Dimmed = true;
		}

		private void OnEditAgentsVisibleChanged(object sender, EventArgs e) {
			if(disposed){
				return;
			}

			// Each time the dialog is shown, the fields are reloaded from the selected entity, or
			// cleared when nothing is selected, so stale edits from a previous showing are
			// discarded.
			if(Visible){
				if(staticListContainer.SelectedIndex >= 0)
				{
					ACDEntity entity = (ACDEntity)agents[staticListContainer.SelectedIndex];
					this.textBoxLabel.Text = entity.Label;
					this.textBoxAgentID.Text = entity.Number;
				}
				else
				{//nothing selected
					this.textBoxLabel.Text = "";
					this.textBoxAgentID.Text = "";
				}
				// Buttons are re-validated against the freshly loaded field values.
				updateButtonDisplay();//the buttons should reflect the current entries
			}
		}

		private void OnTextAgentIDChanged(object sender, EventArgs e){
			// Each keystroke in either field re-runs the validator so the button states track the
			// typed values.
			updateButtonDisplay();
		}
		private void textBoxLabel_TextChanged(object sender, EventArgs e) {
			updateButtonDisplay();
		}

		/// <summary>Repopulates the list and keeps the current selection.</summary>
		public void DoRefresh()
		{
			// The index is saved before the rows are rebuilt and then applied again, so the
			// selection stays on the same position.
			int itemToSelect = staticListContainer.SelectedIndex;

			populateListBox();
			
			staticListContainer.SelectedIndex = itemToSelect;
			updateButtonDisplay();
		}

		#region Helper delegates and routines

		internal delegate void ChangedHandler(object sender, EventArgs args);

		#endregion
	}
}
