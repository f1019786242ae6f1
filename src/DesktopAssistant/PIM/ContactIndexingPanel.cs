using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;

namespace SyriFen.DesktopAssistant.PIM
{
   /// <summary>
   /// User interface for PIM Indexing 
   /// </summary>
   public class ContactIndexingPanel : UserControl
   {
      private RadioButtonControl autoIndexOffRadioButton;
      private Label label1;
      private DialogInnerPanel dialogInnerPanel1;
      private ControlOutline controlOutline1;
      private Label label2;
      private ButtonControl removeAllButton;
      private ButtonControl suggestButton;
      private ButtonControl modifyButton;
      protected StaticListContainer locationsContainer;
      protected ButtonControl removeButton;
      private ButtonControl buttonControl1;
      private RadioButtonControl autoIndexOnRadioButton;
      private Label label4;
      private Label label3;
      private TimePicker timePicker;
      private ComboBoxControl daysCombo;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.Label progressLabel;
      private ButtonControl configureButton;
      private ComboBoxControl pimChooserCombo;
      private ButtonControl indexNowbtn;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;

      /// <summary>
      /// Initialize all designer variables
      /// </summary>
      public void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactIndexingPanel));
         this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
         this.indexNowbtn = new SyriFen.Controls.ButtonControl();
         this.configureButton = new SyriFen.Controls.ButtonControl();
         this.pimChooserCombo = new SyriFen.Controls.ComboBoxControl();
         this.progressLabel = new SyriFen.Controls.FlatLabel();
         this.label5 = new SyriFen.Controls.FlatLabel();
         this.timePicker = new SyriFen.DesktopAssistant.PIM.TimePicker();
         this.daysCombo = new SyriFen.Controls.ComboBoxControl();
         this.label3 = new SyriFen.Controls.FlatLabel();
         this.label4 = new SyriFen.Controls.FlatLabel();
         this.autoIndexOnRadioButton = new SyriFen.Controls.RadioButtonControl();
         this.buttonControl1 = new SyriFen.Controls.ButtonControl();
         this.removeAllButton = new SyriFen.Controls.ButtonControl();
         this.suggestButton = new SyriFen.Controls.ButtonControl();
         this.removeButton = new SyriFen.Controls.ButtonControl();
         this.label2 = new SyriFen.Controls.FlatLabel();
         this.modifyButton = new SyriFen.Controls.ButtonControl();
         this.controlOutline1 = new SyriFen.Controls.ControlOutline();
         this.locationsContainer = new SyriFen.Controls.StaticListContainer();
         this.autoIndexOffRadioButton = new SyriFen.Controls.RadioButtonControl();
         this.label1 = new SyriFen.Controls.FlatLabel();
         this.dialogInnerPanel1.SuspendLayout();
         this.controlOutline1.SuspendLayout();
         this.SuspendLayout();
         //
         // dialogInnerPanel1
         //
         this.dialogInnerPanel1.Controls.Add(this.indexNowbtn);
         this.dialogInnerPanel1.Controls.Add(this.configureButton);
         this.dialogInnerPanel1.Controls.Add(this.pimChooserCombo);
         this.dialogInnerPanel1.Controls.Add(this.progressLabel);
         this.dialogInnerPanel1.Controls.Add(this.label5);
         this.dialogInnerPanel1.Controls.Add(this.timePicker);
         this.dialogInnerPanel1.Controls.Add(this.daysCombo);
         this.dialogInnerPanel1.Controls.Add(this.label3);
         this.dialogInnerPanel1.Controls.Add(this.label4);
         this.dialogInnerPanel1.Controls.Add(this.autoIndexOnRadioButton);
         this.dialogInnerPanel1.Controls.Add(this.buttonControl1);
         this.dialogInnerPanel1.Controls.Add(this.removeAllButton);
         this.dialogInnerPanel1.Controls.Add(this.suggestButton);
         this.dialogInnerPanel1.Controls.Add(this.removeButton);
         this.dialogInnerPanel1.Controls.Add(this.label2);
         this.dialogInnerPanel1.Controls.Add(this.modifyButton);
         this.dialogInnerPanel1.Controls.Add(this.controlOutline1);
         this.dialogInnerPanel1.Controls.Add(this.autoIndexOffRadioButton);
         this.dialogInnerPanel1.Controls.Add(this.label1);
         this.dialogInnerPanel1.CurveHeight = 5;
         resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
         this.dialogInnerPanel1.Name = "dialogInnerPanel1";
         this.dialogInnerPanel1.HandleCreated += new System.EventHandler(this.dialogInnerPanel1_HandleCreated);
         this.dialogInnerPanel1.HandleDestroyed += new System.EventHandler(this.dialogInnerPanel1_HandleDestroyed);
         //
         // indexNowbtn
         //
         resources.ApplyResources(this.indexNowbtn, "indexNowbtn");
         this.indexNowbtn.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.indexNowbtn.DialogResult = System.Windows.Forms.DialogResult.None;
         this.indexNowbtn.Image = null;
         this.indexNowbtn.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.indexNowbtn.Name = "indexNowbtn";
         this.indexNowbtn.Click += new System.EventHandler(this.indexNowbtn_Click);
         //
         // configureButton
         //
         resources.ApplyResources(this.configureButton, "configureButton");
         this.configureButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.configureButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.configureButton.Image = null;
         this.configureButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.configureButton.Name = "configureButton";
         this.configureButton.Click += new System.EventHandler(this.configureButton_Click);
         //
         // pimChooserCombo
         //
         this.pimChooserCombo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
         this.pimChooserCombo.Border = true;
         this.pimChooserCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
         this.pimChooserCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.pimChooserCombo.DropDownWidth = 112;
         this.pimChooserCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
         resources.ApplyResources(this.pimChooserCombo, "pimChooserCombo");
         this.pimChooserCombo.MaxTextLength = 32767;
         this.pimChooserCombo.Name = "pimChooserCombo";
         this.pimChooserCombo.SelectionStart = 0;
         this.pimChooserCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
         this.pimChooserCombo.TabStop = false;
         this.pimChooserCombo.TextAlignment = System.Drawing.StringAlignment.Center;
         //
         // progressLabel
         //
         resources.ApplyResources(this.progressLabel, "progressLabel");
         this.progressLabel.Name = "progressLabel";
         //
         // label5
         //
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         //
         // timePicker
         //
         resources.ApplyResources(this.timePicker, "timePicker");
         this.timePicker.Name = "timePicker";
         this.timePicker.Time = System.TimeSpan.Parse("00:00:00");
         this.timePicker.Changed += new System.EventHandler(this.timePicker_Changed);
         //
         // daysCombo
         //
         resources.ApplyResources(this.daysCombo, "daysCombo");
         this.daysCombo.BackColor = System.Drawing.Color.White;
         this.daysCombo.Border = true;
         this.daysCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
         this.daysCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.daysCombo.DropDownWidth = 160;
         this.daysCombo.Items.AddRange(new object[] {
            resources.GetString("daysCombo.Items"),
            resources.GetString("daysCombo.Items1"),
            resources.GetString("daysCombo.Items2"),
            resources.GetString("daysCombo.Items3"),
            resources.GetString("daysCombo.Items4"),
            resources.GetString("daysCombo.Items5"),
            resources.GetString("daysCombo.Items6"),
            resources.GetString("daysCombo.Items7")});
         this.daysCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
         this.daysCombo.MaxSavingItemsLength = 10;
         this.daysCombo.MaxTextLength = 32767;
         this.daysCombo.Name = "daysCombo";
         this.daysCombo.SelectionStart = 0;
         this.daysCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
         this.daysCombo.TextAlignment = System.Drawing.StringAlignment.Near;
         this.daysCombo.SelectedIndexChanged += new System.EventHandler(this.daysCombo_SelectedIndexChanged);
         //
         // label3
         //
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
         //
         // label4
         //
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         //
         // autoIndexOnRadioButton
         //
         resources.ApplyResources(this.autoIndexOnRadioButton, "autoIndexOnRadioButton");
         this.autoIndexOnRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
         this.autoIndexOnRadioButton.Name = "autoIndexOnRadioButton";
         //
         // buttonControl1
         //
         resources.ApplyResources(this.buttonControl1, "buttonControl1");
         this.buttonControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.buttonControl1.DialogResult = System.Windows.Forms.DialogResult.None;
         this.buttonControl1.Image = null;
         this.buttonControl1.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.buttonControl1.Name = "buttonControl1";
         this.buttonControl1.TabStop = false;
         //
         // removeAllButton
         //
         resources.ApplyResources(this.removeAllButton, "removeAllButton");
         this.removeAllButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.removeAllButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.removeAllButton.Image = null;
         this.removeAllButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.removeAllButton.Name = "removeAllButton";
         this.removeAllButton.Click += new System.EventHandler(this.removeAllButton_Click);
         //
         // suggestButton
         //
         resources.ApplyResources(this.suggestButton, "suggestButton");
         this.suggestButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.suggestButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.suggestButton.Image = null;
         this.suggestButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.suggestButton.Name = "suggestButton";
         this.suggestButton.Click += new System.EventHandler(this.suggestButton_Click);
         //
         // removeButton
         //
         resources.ApplyResources(this.removeButton, "removeButton");
         this.removeButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.removeButton.Image = null;
         this.removeButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.removeButton.Name = "removeButton";
         this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
         //
         // label2
         //
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         //
         // modifyButton
         //
         resources.ApplyResources(this.modifyButton, "modifyButton");
         this.modifyButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
         this.modifyButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.modifyButton.Image = null;
         this.modifyButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
         this.modifyButton.Name = "modifyButton";
         this.modifyButton.Click += new System.EventHandler(this.modifyButton_Click);
         //
         // controlOutline1
         //
         resources.ApplyResources(this.controlOutline1, "controlOutline1");
         this.controlOutline1.BackColor = System.Drawing.Color.Transparent;
         this.controlOutline1.Controls.Add(this.locationsContainer);
         this.controlOutline1.Name = "controlOutline1";
         //
         // locationsContainer
         //
         resources.ApplyResources(this.locationsContainer, "locationsContainer");
         this.locationsContainer.IsDragSource = false;
         this.locationsContainer.Name = "locationsContainer";
         this.locationsContainer.RowHeight = 18;
         this.locationsContainer.SelectedIndex = -1;
         this.locationsContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
         this.locationsContainer.SelectedIndexChanged += new System.EventHandler(this.locationsContainer_SelectedIndexChanged);
         this.locationsContainer.ListEmpty += new System.EventHandler(this.OnListEmpty);
         //
         // autoIndexOffRadioButton
         //
         resources.ApplyResources(this.autoIndexOffRadioButton, "autoIndexOffRadioButton");
         this.autoIndexOffRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
         this.autoIndexOffRadioButton.Name = "autoIndexOffRadioButton";
         //
         // label1
         //
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         //
         // ContactIndexingPanel
         //
         this.Controls.Add(this.dialogInnerPanel1);
         this.Name = "ContactIndexingPanel";
         resources.ApplyResources(this, "$this");
         this.dialogInnerPanel1.ResumeLayout(false);
         this.controlOutline1.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      /// <summary>
      /// Sets focus when items are removed from the list
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void OnListEmpty(object sender, System.EventArgs e)
      {
         // Moves focus off the list once it is empty, so it lands on a button that still works.
         modifyButton.Focus();
      }

      /// <summary>
      /// Sets controls enable state when the selected locations changes
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void locationsContainer_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         int selected = locationsContainer.SelectedIndex;
         // Remove only makes sense with a selection; SelectedIndex is -1 when nothing is selected.
         removeButton.Enabled = selected >= 0;
      }

      /// <summary>
      /// Removes all items from the list of locations
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void removeAllButton_Click(object sender, System.EventArgs e)
      {
         OnRemoveAll();
      }

      /// <summary>
      /// Called when the suggest button is clicked
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void suggestButton_Click(object sender, System.EventArgs e)
      {
         OnSuggest();
      }

      /// <summary>
      /// Removes the selected items from the list of contact locations
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void removeButton_Click(object sender, System.EventArgs e)
      {
         OnRemove();
      }

      /// <summary>
      /// Modifies a contact location
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void modifyButton_Click(object sender, System.EventArgs e)
      {
         OnModify();
      }

      /// <summary>
      /// Initializes a new instance of ContactIndexingPanel
      /// </summary>
      public ContactIndexingPanel()
      {
      }

      #region Public Methods
      /// <summary>
      /// Adds another location to the list
      /// </summary>
      /// <param name="location">The contact location</param>
      public void AddLocation(ContactLocation location)
      {
         ListRow row = new ListRow();
         row.AddItem(new ContactLocationRowItem(location));

	      // A new row starts unselected, so Remove is disabled while Remove All becomes usable.
	      locationsContainer.AddRow(row);
	      
	      removeButton.Enabled = false;
	      removeAllButton.Enabled = true;
      }

      /// <summary>
      /// Clears all locations from the list
      /// </summary>
      public void ClearLocations()
      {
         locationsContainer.Reset();
         // Clears the selection along with the rows so the remove buttons are not left pointing at
         // rows that are gone.
         locationsContainer.SelectedIndex = -1;

	      removeButton.Enabled = false;
	      removeAllButton.Enabled = false;
      }

      /// <summary>
      /// Gets the number of locations in the list
      /// </summary>
      public int LocationCount
      {
         get{return locationsContainer.NumberOfRows;}
      }

      /// <summary>
      /// Gets the contact location item at the specified index
      /// </summary>
      /// <param name="idx">Item index</param>
      /// <returns>The contact location</returns>
      public ContactLocation GetLocation(int idx)
      {
         // Each row holds a single ContactLocationRowItem as its first item, as AddLocation builds
         // it; any other row makes the cast throw.
         ListRow row = locationsContainer.GetRow(idx);
         ContactLocationRowItem item = (ContactLocationRowItem)row.Items[0];
         return item.Location;
      }

      /// <summary>
      /// Gets all selected contact location items
      /// </summary>
      /// <returns>An array of selected contact locations</returns>
      public ContactLocation[] GetSelectedLocations()
      {
	      // get all selected indices
         int[] selections = locationsContainer.SelectedIndices;
	      ContactLocation[] locations = new ContactLocation[selections.Length];

	      // for each index, get the object go add to our list
	      for(int i=0; i<selections.Length; i++)
         {
		      // Indices come from the list itself, so each one is a valid row.
		      locations[i] = GetLocation(selections[i]);
         }

         return locations;
      }

      /// <summary>
      /// Gets or sets the time of day to index contacts
      /// </summary>
      public TimeSpan Time
      {
         get{return timePicker.Time;}
         set{timePicker.Time = value;}
      }

      /// <summary>
      /// Gets or sets the interval between contacts indexing
      /// </summary>
      public int Interval
      {
         get
         {
            // The last entry in the days list means no schedule and maps to interval 0; entry i
            // otherwise maps to i+1 days. With eight entries, index 0 gives 1 and index 7 gives 0.
            if(daysCombo.SelectedIndex == daysCombo.Items.Count-1)
            {
               return 0;
            }
            else
            {
               // With nothing selected SelectedIndex is -1, so this returns 0, the same value as
               // the no-schedule entry.
               return daysCombo.SelectedIndex+1;
            }
         }
         set
         {
            // Valid values run from 0 to Items.Count-1; with eight entries that is 0 to 7, where 7
            // selects index 6.
            if(value<0 || value>=daysCombo.Items.Count)
            {
               throw new ArgumentException("Interval", "Interval");
            }
            else if(value==0)
            {
               // Zero selects the last entry, the reverse of the getter.
               daysCombo.SelectedIndex = daysCombo.Items.Count-1;
            }
            else
            {
               daysCombo.SelectedIndex = value-1;
            }
         }
      }

      /// <summary>
      /// Gets a reference to the PIM chooser combo box
      /// </summary>
      protected ComboBoxControl PIMChooserCombo
      {
         // Exposed so derived panels can fill and read the PIM choice, which this class never does
         // itself.
         get{return pimChooserCombo;}
      }

      /// <summary>
      /// Gets a reference to the configure button
      /// </summary>
      protected ButtonControl ConfigureButton
      {
         get{return configureButton;}
      }
      #endregion

      /// <summary>
      /// Free any resources owned by the control
      /// </summary>
      /// <param name="disposing">If true, this is called externally</param>
      protected override void Dispose(bool disposing)
      {
         // Components are released only on an explicit dispose, not from a finalizer.
         if(disposing)
         {
            if(components != null) 
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region Event Handlers
      /// <summary>
      /// Called when remove all button is clicked
      /// </summary>
      protected virtual void OnRemoveAll()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when remove button is clicked
      /// </summary>
      protected virtual void OnRemove()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when suggest button is clicked
      /// </summary>
      protected virtual void OnSuggest()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when modify button is clicked
      /// </summary>
      protected virtual void OnModify()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when configure button is clicked
      /// </summary>
      protected virtual void OnConfigure()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when schedule change
      /// </summary>
      protected virtual void OnScheduleChanged()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when the panel is added to the visible controls collection
      /// </summary>
      protected virtual void OnShow()
      {
         // virtual override in derived classes
      }

      /// <summary>
      /// Called when the panel is removed from the visible controls collection
      /// </summary>
      protected virtual void OnHide()
      {
         // virtual override in derived class
      }

      /// <summary>
      /// Called when the index now is clicked
      /// </summary>
      protected virtual void OnIndexNow()
      {
         // virtual override in the derived class
      }

      /// <summary>
      /// Called when the selection of the schedule combo box changes
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void daysCombo_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         // enable/disable time control
         timePicker.Enabled = daysCombo.SelectedIndex != daysCombo.Items.Count-1;

         // call derived class
         OnScheduleChanged();
      }

      /// <summary>
      /// Called when the selected time changes
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void timePicker_Changed(object sender, System.EventArgs e)
      {
         // call derived class
         OnScheduleChanged();
      }
      #endregion

      #region Public Properties
      /// <summary>
      /// Gets a reference to the panel in the middle of the dialog
      /// visible to derived classes
      /// </summary>
      public Panel Content
      {
         // Derived panels add or reach controls through this inner panel.
         get{return dialogInnerPanel1;}
      }
      #endregion

      #region Indexing In Progress Property
      /// <summary>
      /// Gets or sets the visible state of the indexing in progress label
      /// </summary>
      public bool IndexingInProgress
      {
         // The label's visibility is the only record of the indexing state, so this getter reads
         // whatever the setter last set.
         get{return progressLabel.Visible;}
         set
         {
            progressLabel.Visible = value;

            // update the indexnow button to have opposite
            if(value)
            {
               // While indexing runs the same button serves to stop it; derived classes tell which
               // case applies from IndexingInProgress.
               this.indexNowbtn.Text = SyriFen.Library.LocalizationHelper.LoadString("stopindexing", ResourceHelper.GetResourceManager());
            }
            else
            {
               this.indexNowbtn.Text = SyriFen.Library.LocalizationHelper.LoadString("indexnow", ResourceHelper.GetResourceManager());
            }
         }
      }
      #endregion

      /// <summary>
      /// Called when we are added to the visible controls collection
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void dialogInnerPanel1_HandleCreated(object sender, System.EventArgs e)
      {
         // call to derived class
         OnShow();

         // listen for new color scheme changes
         SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(OnSkinChanged);

         // set proper skin
         OnSkinChanged();
      }

      /// <summary>
      /// Called when we are removed from the visible controls collection
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void dialogInnerPanel1_HandleDestroyed(object sender, System.EventArgs e)
      {
         // call to derived class
         OnHide();

         // unhook events
         SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnSkinChanged);
      }

      /// <summary>
      /// Called when the ui skin changes
      /// </summary>
      private void OnSkinChanged()
      {
         // update the background colors of the schedule combo and progress label
         daysCombo.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
         // The label and schedule combo take the skin color here rather than a fixed color, so a
         // skin change repaints them.
         progressLabel.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
         
         // update location icons
         foreach(ListRow row in locationsContainer.GetRows())
         {
            // Rows that don't hold a ContactLocationRowItem are skipped instead of failing the
            // cast.
            ContactLocationRowItem item = row.GetItem(0) as ContactLocationRowItem;
            if(item != null)
            {
               item.UpdateIconColor();
            }
         }
         
      }

      /// <summary>
      /// Called when the configured button is clicked
      /// </summary>
      /// <param name="sender">Object intitating event</param>
      /// <param name="e">Event args</param>
      private void configureButton_Click(object sender, System.EventArgs e)
      {
         // call to derived class
         OnConfigure();
      }

      /// <summary>
      /// Called when the index now button is clicked
      /// </summary>
      /// <param name="sender">Object initiating event</param>
      /// <param name="e">Event args</param>
      private void indexNowbtn_Click(object sender, System.EventArgs e)
      {
         // call to derived class
         OnIndexNow();
      }

   }
}
