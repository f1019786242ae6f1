using System;
using System.Windows.Forms;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class CallForwardProfilesPropertySheet : System.Windows.Forms.UserControl, SyriFen.Framework.IPropertySheet, SyriFen.Framework.IDialogHolderClient
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Creates the property sheet with the given name.
		/// </summary>
		public CallForwardProfilesPropertySheet( string name )
		{
			if ( this.DesignMode )
			{
				InitializeComponent();
			}
			propertySheetName = name;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( profilesListController != null && profilesListViewContainer != null )
				{
					foreach ( CallForwardProfileListData d in profilesListController.RowData )
					{
						CallForwardProfileRowItem rowItem = profilesListViewContainer.GetRowControl( d ) as CallForwardProfileRowItem;
						if ( rowItem == null )
						{
							continue;
						}
						rowItem.Changed -= new EventHandler( this.OnProfileRowControlChanged );
						rowItem.StartingEdit -= new EventHandler( this.OnProfileRowControlStartingEdit );
						rowItem.EndingEdit -= new EventHandler( this.OnProfileRowControlEndingEdit );
					}
				}

				if(components != null)
				{
					components.Dispose();
					components = null;
				}
				YAApplication.Phone.LinesChanged -= this.OnPhoneLinesChanged;
				if ( offlineService != null )
				{
					offlineService.Change -= new SyriFen.Framework.OfflineService.OfflineChanged( this.OnOfflineServiceChange );
				}

				if ( appearanceService != null )
				{
					appearanceService.Change -= new SyriFen.Controls.Services.AppearanceService.AppearanceChanged( this.OnAppearanceServiceChange );
				}

				if ( callForwardProfilesService != null )
				{
					callForwardProfilesService.Changed -= new CallForwardProfilesService.CallForwardProfilesChangedEventHandler( this.OnCallForwardProfilesServiceChanged );
				}

				if ( editDestinationsDialog != null )
				{
					editDestinationsDialog.Changed -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationChanged );
					editDestinationsDialog.Added -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationAdded );
					editDestinationsDialog.Deleted -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationDeleted );
					editDestinationsDialog.Close();
					editDestinationsDialog.Dispose();
				}

				if ( profilesListController != null )
				{
					profilesListController.SelectedRowsChanged -= new EventHandler( this.OnProfilesListControllerSelectedRowsChanged );
					profilesListController.Dispose();
				}

				if ( policiesListController != null )
				{
					policiesListController.SelectedRowsChanged -= new EventHandler( this.OnPoliciesListControllerSelectedRowsChanged );
					policiesListController.Dispose();
				}

			    base.Dispose( disposing );
			}
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CallForwardProfilesPropertySheet ) );
            this.dialogInnerPanel = new SyriFen.Controls.DialogInnerPanel();
            this.label2 = new SyriFen.Controls.FlatLabel();
            this.label1 = new SyriFen.Controls.FlatLabel();
            this.activeProfileButton = new SyriFen.Controls.ButtonControl();
            this.deleteProfileButton = new SyriFen.Controls.ButtonControl();
            this.newProfileButton = new SyriFen.Controls.ButtonControl();
            this.controlOutline1 = new SyriFen.Controls.ControlOutline();
            this.profilesListViewContainer = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.cfNewButton = new SyriFen.Controls.ButtonControl();
            this.cfMoveUpButton = new SyriFen.Controls.ArrowButtonControl();
            this.cfMoveDownButton = new SyriFen.Controls.ArrowButtonControl();
            this.cfAccordingToPoliciesCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.cfNoAnswerExComboBox = new SyriFen.Controls.ComboBoxControl();
            this.cfChangeButton = new SyriFen.Controls.ButtonControl();
            this.cfWhenBusyExCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.cfWhenBusyInComboBox = new SyriFen.Controls.ComboBoxControl();
            this.cfWhenBusyInCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.controlOutline2 = new SyriFen.Controls.ControlOutline();
            this.policiesListViewContainer = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.cfNoAnswerExCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.cfWhenBusyExComboBox = new SyriFen.Controls.ComboBoxControl();
            this.cfNoAnswerInCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.cfNoAnswerInComboBox = new SyriFen.Controls.ComboBoxControl();
            this.cfDeleteButton = new SyriFen.Controls.ButtonControl();
            this.afAutoAnswerCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.afAlwaysForwardComboBox = new SyriFen.Controls.ComboBoxControl();
            this.afAlwaysForwardCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.afDndCheckBox = new SyriFen.Controls.CheckBoxControl();
            this.dialogInnerPanel.SuspendLayout();
            this.controlOutline1.SuspendLayout();
            this.controlOutline2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dialogInnerPanel
            // 
            this.dialogInnerPanel.Controls.Add(this.label2);
            this.dialogInnerPanel.Controls.Add(this.label1);
            this.dialogInnerPanel.Controls.Add(this.activeProfileButton);
            this.dialogInnerPanel.Controls.Add(this.deleteProfileButton);
            this.dialogInnerPanel.Controls.Add(this.newProfileButton);
            this.dialogInnerPanel.Controls.Add(this.controlOutline1);
            this.dialogInnerPanel.Controls.Add(this.cfNewButton);
            this.dialogInnerPanel.Controls.Add(this.cfMoveUpButton);
            this.dialogInnerPanel.Controls.Add(this.cfMoveDownButton);
            this.dialogInnerPanel.Controls.Add(this.cfAccordingToPoliciesCheckBox);
            this.dialogInnerPanel.Controls.Add(this.cfNoAnswerExComboBox);
            this.dialogInnerPanel.Controls.Add(this.cfChangeButton);
            this.dialogInnerPanel.Controls.Add(this.cfWhenBusyExCheckBox);
            this.dialogInnerPanel.Controls.Add(this.cfWhenBusyInComboBox);
            this.dialogInnerPanel.Controls.Add(this.cfWhenBusyInCheckBox);
            this.dialogInnerPanel.Controls.Add(this.controlOutline2);
            this.dialogInnerPanel.Controls.Add(this.cfNoAnswerExCheckBox);
            this.dialogInnerPanel.Controls.Add(this.cfWhenBusyExComboBox);
            this.dialogInnerPanel.Controls.Add(this.cfNoAnswerInCheckBox);
            this.dialogInnerPanel.Controls.Add(this.cfNoAnswerInComboBox);
            this.dialogInnerPanel.Controls.Add(this.cfDeleteButton);
            this.dialogInnerPanel.Controls.Add(this.afAutoAnswerCheckBox);
            this.dialogInnerPanel.Controls.Add(this.afAlwaysForwardComboBox);
            this.dialogInnerPanel.Controls.Add(this.afAlwaysForwardCheckBox);
            this.dialogInnerPanel.Controls.Add(this.afDndCheckBox);
            this.dialogInnerPanel.CurveHeight = 5;
            resources.ApplyResources( this.dialogInnerPanel, "dialogInnerPanel" );
            this.dialogInnerPanel.Name = "dialogInnerPanel";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            this.label2.WordWrap = true;
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            this.label1.WordWrap = true;
            // 
            // activeProfileButton
            // 
            this.activeProfileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.activeProfileButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.activeProfileButton.Image = null;
            resources.ApplyResources( this.activeProfileButton, "activeProfileButton" );
            this.activeProfileButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.activeProfileButton.Name = "activeProfileButton";
            this.activeProfileButton.Click += new System.EventHandler(this.OnActiveProfileButtonClick);
            // 
            // deleteProfileButton
            // 
            this.deleteProfileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.deleteProfileButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.deleteProfileButton.Image = null;
            resources.ApplyResources( this.deleteProfileButton, "deleteProfileButton" );
            this.deleteProfileButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.deleteProfileButton.Name = "deleteProfileButton";
            this.deleteProfileButton.Click += new System.EventHandler(this.OnDeleteProfileButtonClick);
            // 
            // newProfileButton
            // 
            this.newProfileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.newProfileButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.newProfileButton.Image = null;
            resources.ApplyResources( this.newProfileButton, "newProfileButton" );
            this.newProfileButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.newProfileButton.Name = "newProfileButton";
            this.newProfileButton.Click += new System.EventHandler(this.OnNewProfileButtonClick);
            // 
            // controlOutline1
            // 
            this.controlOutline1.BackColor = System.Drawing.Color.Transparent;
            this.controlOutline1.Controls.Add( this.profilesListViewContainer );
            resources.ApplyResources( this.controlOutline1, "controlOutline1" );
            this.controlOutline1.Name = "controlOutline1";
            // 
            // profilesListViewContainer
            // 
            this.profilesListViewContainer.AllowDrop = true;
            this.profilesListViewContainer.AllowMultiItemDragDrop = false;
            this.profilesListViewContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.profilesListViewContainer.Controller = null;
            this.profilesListViewContainer.DefaultColorScheme = true;
            this.profilesListViewContainer.DisableScrolling = false;
            resources.ApplyResources( this.profilesListViewContainer, "profilesListViewContainer" );
            this.profilesListViewContainer.EverAllowTabStop = true;
            this.profilesListViewContainer.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
            this.profilesListViewContainer.GridLines = true;
            this.profilesListViewContainer.IsDragSource = false;
            this.profilesListViewContainer.Name = "profilesListViewContainer";
            this.profilesListViewContainer.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.profilesListViewContainer.RowCount = 0;
            this.profilesListViewContainer.RowHeight = 19;
            this.profilesListViewContainer.RowType = null;
            this.profilesListViewContainer.ScrollingEnabled = true;
            this.profilesListViewContainer.TopIndex = 0;
            this.profilesListViewContainer.RowAdded += new SyriFen.Controls.ListViewControl.ListViewRowEventHandler(this.OnProfileListRowAdded);
            this.profilesListViewContainer.RowRemoved += new SyriFen.Controls.ListViewControl.ListViewRowEventHandler(this.OnProfileListRowRemoved);
            // 
            // cfNewButton
            // 
            this.cfNewButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.cfNewButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cfNewButton.Image = null;
            resources.ApplyResources( this.cfNewButton, "cfNewButton" );
            this.cfNewButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.cfNewButton.Name = "cfNewButton";
            this.cfNewButton.Click += new System.EventHandler(this.OnNewPolicyButtonClick);
            // 
            // cfMoveUpButton
            // 
            this.cfMoveUpButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.cfMoveUpButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cfMoveUpButton.Direction = System.Windows.Forms.ArrowDirection.Up;
            this.cfMoveUpButton.Image = null;
            resources.ApplyResources( this.cfMoveUpButton, "cfMoveUpButton" );
            this.cfMoveUpButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.cfMoveUpButton.Name = "cfMoveUpButton";
            this.cfMoveUpButton.Click += new System.EventHandler(this.OnMoveUpPolicyClick);
            // 
            // cfMoveDownButton
            // 
            this.cfMoveDownButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.cfMoveDownButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cfMoveDownButton.Direction = System.Windows.Forms.ArrowDirection.Down;
            this.cfMoveDownButton.Image = null;
            resources.ApplyResources( this.cfMoveDownButton, "cfMoveDownButton" );
            this.cfMoveDownButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.cfMoveDownButton.Name = "cfMoveDownButton";
            this.cfMoveDownButton.Click += new System.EventHandler(this.OnMoveDownPolicyClick);
            // 
            // cfAccordingToPoliciesCheckBox
            // 
            this.cfAccordingToPoliciesCheckBox.Color = null;
            this.cfAccordingToPoliciesCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.cfAccordingToPoliciesCheckBox, "cfAccordingToPoliciesCheckBox" );
            this.cfAccordingToPoliciesCheckBox.Name = "cfAccordingToPoliciesCheckBox";
            this.cfAccordingToPoliciesCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // cfNoAnswerExComboBox
            // 
            this.cfNoAnswerExComboBox.Border = true;
            this.cfNoAnswerExComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.cfNoAnswerExComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cfNoAnswerExComboBox.DropDownWidth = 104;
            this.cfNoAnswerExComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources( this.cfNoAnswerExComboBox, "cfNoAnswerExComboBox" );
            this.cfNoAnswerExComboBox.MaxTextLength = 32767;
            this.cfNoAnswerExComboBox.Name = "cfNoAnswerExComboBox";
            this.cfNoAnswerExComboBox.SelectionStart = 0;
            this.cfNoAnswerExComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.cfNoAnswerExComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.cfNoAnswerExComboBox.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnDestinationComboBoxLastItemSelected);
            this.cfNoAnswerExComboBox.Leave += new System.EventHandler(this.OnDestinationBoxFocusLeave);
            this.cfNoAnswerExComboBox.SelectionChangeCommitted += new System.EventHandler(this.OnProfileInfoChanged);
            this.cfNoAnswerExComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDestinationBoxKeyDown);
            // 
            // cfChangeButton
            // 
            this.cfChangeButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.cfChangeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cfChangeButton.Image = null;
            resources.ApplyResources( this.cfChangeButton, "cfChangeButton" );
            this.cfChangeButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.cfChangeButton.Name = "cfChangeButton";
            this.cfChangeButton.Click += new System.EventHandler(this.OnChangePolicyClick);
            // 
            // cfWhenBusyExCheckBox
            // 
            this.cfWhenBusyExCheckBox.Color = null;
            this.cfWhenBusyExCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.cfWhenBusyExCheckBox, "cfWhenBusyExCheckBox" );
            this.cfWhenBusyExCheckBox.Name = "cfWhenBusyExCheckBox";
            this.cfWhenBusyExCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // cfWhenBusyInComboBox
            // 
            this.cfWhenBusyInComboBox.Border = true;
            this.cfWhenBusyInComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.cfWhenBusyInComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cfWhenBusyInComboBox.DropDownWidth = 104;
            this.cfWhenBusyInComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources( this.cfWhenBusyInComboBox, "cfWhenBusyInComboBox" );
            this.cfWhenBusyInComboBox.MaxTextLength = 32767;
            this.cfWhenBusyInComboBox.Name = "cfWhenBusyInComboBox";
            this.cfWhenBusyInComboBox.SelectionStart = 0;
            this.cfWhenBusyInComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.cfWhenBusyInComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.cfWhenBusyInComboBox.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnDestinationComboBoxLastItemSelected);
            this.cfWhenBusyInComboBox.Leave += new System.EventHandler(this.OnDestinationBoxFocusLeave);
            this.cfWhenBusyInComboBox.SelectionChangeCommitted += new System.EventHandler(this.OnProfileInfoChanged);
            this.cfWhenBusyInComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDestinationBoxKeyDown);
            // 
            // cfWhenBusyInCheckBox
            // 
            this.cfWhenBusyInCheckBox.Color = null;
            this.cfWhenBusyInCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.cfWhenBusyInCheckBox, "cfWhenBusyInCheckBox" );
            this.cfWhenBusyInCheckBox.Name = "cfWhenBusyInCheckBox";
            this.cfWhenBusyInCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // controlOutline2
            // 
            this.controlOutline2.BackColor = System.Drawing.Color.Transparent;
            this.controlOutline2.Controls.Add( this.policiesListViewContainer );
            resources.ApplyResources( this.controlOutline2, "controlOutline2" );
            this.controlOutline2.Name = "controlOutline2";
            // 
            // policiesListViewContainer
            // 
            this.policiesListViewContainer.AllowDrop = true;
            this.policiesListViewContainer.AllowMultiItemDragDrop = false;
            this.policiesListViewContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.policiesListViewContainer.Controller = null;
            this.policiesListViewContainer.DefaultColorScheme = true;
            this.policiesListViewContainer.DisableScrolling = false;
            resources.ApplyResources( this.policiesListViewContainer, "policiesListViewContainer" );
            this.policiesListViewContainer.EverAllowTabStop = true;
            this.policiesListViewContainer.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
            this.policiesListViewContainer.GridLines = true;
            this.policiesListViewContainer.IsDragSource = false;
            this.policiesListViewContainer.Name = "policiesListViewContainer";
            this.policiesListViewContainer.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.policiesListViewContainer.RowCount = 0;
            this.policiesListViewContainer.RowHeight = 16;
            this.policiesListViewContainer.RowType = null;
            this.policiesListViewContainer.ScrollingEnabled = true;
            this.policiesListViewContainer.TopIndex = 0;
            this.policiesListViewContainer.EnabledChanged += new System.EventHandler(this.OnPoliciesListEnabledChanged);
            // 
            // cfNoAnswerExCheckBox
            // 
            this.cfNoAnswerExCheckBox.Color = null;
            this.cfNoAnswerExCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.cfNoAnswerExCheckBox, "cfNoAnswerExCheckBox" );
            this.cfNoAnswerExCheckBox.Name = "cfNoAnswerExCheckBox";
            this.cfNoAnswerExCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // cfWhenBusyExComboBox
            // 
            this.cfWhenBusyExComboBox.Border = true;
            this.cfWhenBusyExComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.cfWhenBusyExComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cfWhenBusyExComboBox.DropDownWidth = 104;
            this.cfWhenBusyExComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources( this.cfWhenBusyExComboBox, "cfWhenBusyExComboBox" );
            this.cfWhenBusyExComboBox.MaxTextLength = 32767;
            this.cfWhenBusyExComboBox.Name = "cfWhenBusyExComboBox";
            this.cfWhenBusyExComboBox.SelectionStart = 0;
            this.cfWhenBusyExComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.cfWhenBusyExComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.cfWhenBusyExComboBox.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnDestinationComboBoxLastItemSelected);
            this.cfWhenBusyExComboBox.Leave += new System.EventHandler(this.OnDestinationBoxFocusLeave);
            this.cfWhenBusyExComboBox.SelectionChangeCommitted += new System.EventHandler(this.OnProfileInfoChanged);
            this.cfWhenBusyExComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDestinationBoxKeyDown);
            // 
            // cfNoAnswerInCheckBox
            // 
            this.cfNoAnswerInCheckBox.Color = null;
            this.cfNoAnswerInCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.cfNoAnswerInCheckBox, "cfNoAnswerInCheckBox" );
            this.cfNoAnswerInCheckBox.Name = "cfNoAnswerInCheckBox";
            this.cfNoAnswerInCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // cfNoAnswerInComboBox
            // 
            this.cfNoAnswerInComboBox.Border = true;
            this.cfNoAnswerInComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.cfNoAnswerInComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cfNoAnswerInComboBox.DropDownWidth = 104;
            this.cfNoAnswerInComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources( this.cfNoAnswerInComboBox, "cfNoAnswerInComboBox" );
            this.cfNoAnswerInComboBox.MaxTextLength = 32767;
            this.cfNoAnswerInComboBox.Name = "cfNoAnswerInComboBox";
            this.cfNoAnswerInComboBox.SelectionStart = 0;
            this.cfNoAnswerInComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.cfNoAnswerInComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.cfNoAnswerInComboBox.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnDestinationComboBoxLastItemSelected);
            this.cfNoAnswerInComboBox.Leave += new System.EventHandler(this.OnDestinationBoxFocusLeave);
            this.cfNoAnswerInComboBox.SelectionChangeCommitted += new System.EventHandler(this.OnProfileInfoChanged);
            this.cfNoAnswerInComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDestinationBoxKeyDown);
            // 
            // cfDeleteButton
            // 
            this.cfDeleteButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.cfDeleteButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cfDeleteButton.Image = null;
            resources.ApplyResources( this.cfDeleteButton, "cfDeleteButton" );
            this.cfDeleteButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.cfDeleteButton.Name = "cfDeleteButton";
            this.cfDeleteButton.Click += new System.EventHandler(this.OnDeletePolicyClick);
            // 
            // afAutoAnswerCheckBox
            // 
            this.afAutoAnswerCheckBox.Color = null;
            this.afAutoAnswerCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.afAutoAnswerCheckBox, "afAutoAnswerCheckBox" );
            this.afAutoAnswerCheckBox.Name = "afAutoAnswerCheckBox";
            this.afAutoAnswerCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // afAlwaysForwardComboBox
            // 
            this.afAlwaysForwardComboBox.Border = true;
            this.afAlwaysForwardComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.afAlwaysForwardComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.afAlwaysForwardComboBox.DropDownWidth = 104;
            this.afAlwaysForwardComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources( this.afAlwaysForwardComboBox, "afAlwaysForwardComboBox" );
            this.afAlwaysForwardComboBox.MaxTextLength = 32767;
            this.afAlwaysForwardComboBox.Name = "afAlwaysForwardComboBox";
            this.afAlwaysForwardComboBox.SelectionStart = 0;
            this.afAlwaysForwardComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.afAlwaysForwardComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.afAlwaysForwardComboBox.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnDestinationComboBoxLastItemSelected);
            this.afAlwaysForwardComboBox.SelectedIndexChanged += new System.EventHandler(this.OnProfileInfoChanged);
            this.afAlwaysForwardComboBox.Leave += new System.EventHandler(this.OnDestinationBoxFocusLeave);
            this.afAlwaysForwardComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDestinationBoxKeyDown);
            // 
            // afAlwaysForwardCheckBox
            // 
            this.afAlwaysForwardCheckBox.Color = null;
            this.afAlwaysForwardCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.afAlwaysForwardCheckBox, "afAlwaysForwardCheckBox" );
            this.afAlwaysForwardCheckBox.Name = "afAlwaysForwardCheckBox";
            this.afAlwaysForwardCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // afDndCheckBox
            // 
            this.afDndCheckBox.Color = null;
            this.afDndCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources( this.afDndCheckBox, "afDndCheckBox" );
            this.afDndCheckBox.Name = "afDndCheckBox";
            this.afDndCheckBox.CheckedChanged += new System.EventHandler(this.OnProfileInfoChanged);
            // 
            // CallForwardProfilesPropertySheet
            // 
            this.Controls.Add( this.dialogInnerPanel );
            this.Name = "CallForwardProfilesPropertySheet";
            resources.ApplyResources( this, "$this" );
            this.dialogInnerPanel.ResumeLayout( false );
            this.controlOutline1.ResumeLayout( false );
            this.controlOutline2.ResumeLayout( false );
            this.ResumeLayout( false );

		}
		#endregion

        bool SyriFen.Framework.IPropertySheet.QueryClose()
        {
            if ( editDestinationsDialog != null )
            {
                editDestinationsDialog.Changed -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationChanged );
                editDestinationsDialog.Added -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationAdded );
                editDestinationsDialog.Deleted -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationDeleted );
                editDestinationsDialog.Close();
                editDestinationsDialog.Dispose();
            }
            return true;
        }

        bool SyriFen.Framework.IPropertySheet.Dirty
        {
            get
            {
                return ( callForwardProfilesService.HasEditorModifiedData() || ( activeProfile != null && !activeProfile.Equals( callForwardProfilesService.ActiveProfile ) ) ||
                         ( activeProfile == null && callForwardProfilesService.ActiveProfile != null ) );
            }
        }

        void SyriFen.Framework.IPropertySheet.Reset()
        {
            profiles = callForwardProfilesService.GetProfilesForEditing();
            destinations = callForwardProfilesService.GetDestinationsForEditing();

            ((SyriFen.Framework.IPropertySheet)this).Load();

            OnProfileInfoChanged( this, EventArgs.Empty );
        }

        bool SyriFen.Framework.IPropertySheet.Validate()
        {
            if ( currentRowControl != null && profiles.CountProfilesWithName( currentRowControl.Data.Label ) > 1 )
            {
                if ( dialogHolder.Dialog == null )
                {
                    SyriFen.Controls.MessageBoxForm box = SyriFen.Controls.MessageHelper.ShowMessage( "erroreditprofiles", "erroruppercase", "existingsameprofile", null, ResourceHelper.GetResourceManager() );
                    dialogHolder.Dialog = box;
                }
                currentRowControl.Edit();
                return false;
            }

            if ( currentRowControl != null && currentRowControl.Data.Label.Length < 1 )
            {
                if ( dialogHolder.Dialog == null )
                {
                    SyriFen.Controls.MessageBoxForm box = SyriFen.Controls.MessageHelper.ShowMessage( "erroreditprofiles", "erroruppercase", "profilenameempty", null, ResourceHelper.GetResourceManager() );
                    dialogHolder.Dialog = box;
                }
                currentRowControl.Edit();
                return false;
            }

            return true;
        }

        System.Windows.Forms.Panel SyriFen.Framework.IPropertySheet.Content
        {
            get
            {
                return dialogInnerPanel;
            }
        }

        /// 
        /// Initializes the behaviour of the component taking into account whether IC
        /// is offline.
        /// 
        private void InitializeOfflineBehaviour()
        {
            offlineService = (SyriFen.Framework.OfflineService)SyriFen.Framework.App.ServiceRegistry.Lookup( typeof ( SyriFen.Framework.OfflineService ).FullName );
            if ( offlineService.GetOffline() )
            {
                dialogInnerPanel.Enabled = false;
            }
            offlineService.Change += new SyriFen.Framework.OfflineService.OfflineChanged( this.OnOfflineServiceChange );
        }

        private void SetDisabledBehaviour()
        {
            if ( !SyriFen.Framework.App.FeatureTable[7].Enabled )
            {
                dialogInnerPanel.Enabled = false;
            }

            if ( !SyriFen.Framework.App.FeatureTable[5].Enabled )
            {
                afAutoAnswerCheckBox.Enabled = false;
            }

            if ( !SyriFen.Framework.App.FeatureTable[6].Enabled )
            {
                afDndCheckBox.Enabled = false;
            }
        }

        /// 
        /// Initializes the profiles list of the component.
        /// 
        private void InitializeProfilesList()
        {
            profilesListViewContainer.RowType = typeof ( CallForwardProfileRowItem );

            profilesListController = new SyriFen.Controls.ListViewControl.ArrayListViewController();
            profilesListController.DisableViewUpdates();
            profilesListController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;
            profilesListController.TopRow = 0;
            profilesListController.AddView( profilesListViewContainer );
            profilesListController.SelectedRowsChanged += new System.EventHandler( this.OnProfilesListControllerSelectedRowsChanged );

            System.Collections.ArrayList rowData = new System.Collections.ArrayList( profiles.Count );
            profilesListController.RowData = rowData;

            profilesListController.EnableViewUpdates();
            profilesListController.UpdateView();
        }

        /// 
        /// Initializes the policies list of the component.
        /// 
        private void InitializePoliciesList()
        {
            policiesListViewContainer.RowType = typeof ( CallForwardPolicyRowItem );

            policiesListController = new SyriFen.Controls.ListViewControl.ArrayListViewController();
            policiesListController.DisableViewUpdates();
            policiesListController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;
            policiesListController.TopRow = 0;
            policiesListController.AddView( policiesListViewContainer );
            policiesListController.SelectedRowsChanged += new System.EventHandler( this.OnPoliciesListControllerSelectedRowsChanged );

            System.Collections.ArrayList rowData = new System.Collections.ArrayList();
            policiesListController.RowData = rowData;

            policiesListController.EnableViewUpdates();
            policiesListController.UpdateView();
        }

        /// 
        /// Initializes the edit destinations dialog window of the component.
        /// 
        private void InitializeEditDestinationsDialog()
        {
            if ( editDestinationsDialog != null )
            {
                editDestinationsDialog.Changed -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationChanged );
                editDestinationsDialog.Added -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationAdded );
                editDestinationsDialog.Deleted -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationDeleted );
                editDestinationsDialog.Close();
                editDestinationsDialog.Dispose();
            }
            editDestinationsDialog = new CallForwardProfilesEditDestinations();

            editDestinationsDialog.Changed += new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationChanged );
            editDestinationsDialog.Added += new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationAdded );
            editDestinationsDialog.Deleted += new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationDeleted );
            editDestinationsDialog.Destinations = destinations;
        }

        /// 
        /// Called immediately after the control is created
        /// 
		void SyriFen.Framework.IPropertySheet.Initialize()
		{
            InitializeComponent();
            afAlwaysForwardComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
            cfNoAnswerExComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
            cfNoAnswerInComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
            cfWhenBusyExComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
            cfWhenBusyInComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
            callForwardProfilesService = CallForwardProfilesService.Instance;
            callForwardProfilesService.Changed += new CallForwardProfilesService.CallForwardProfilesChangedEventHandler( this.OnCallForwardProfilesServiceChanged );

            profiles = callForwardProfilesService.GetProfilesForEditing();
            destinations = callForwardProfilesService.GetDestinationsForEditing();

            //register to linechanged event
            YAApplication.Phone.LinesChanged += new EventHandler<SyriFen.Telephony.LinesChangedEventArgs<SyriFen.Telephony.MitaiLine>>( this.OnPhoneLinesChanged );

            multilineDevice = YAApplication.Phone.GetLines().Length > 1;

            InitializeOfflineBehaviour();

            appearanceService = (SyriFen.Controls.Services.AppearanceService)SyriFen.Framework.App.ServiceRegistry.Lookup( typeof ( SyriFen.Controls.Services.AppearanceService ).FullName );
            appearanceService.Change += new SyriFen.Controls.Services.AppearanceService.AppearanceChanged( this.OnAppearanceServiceChange );

            InitializeProfilesList();
            InitializePoliciesList();

            SetDisabledBehaviour();
		}

        private void OnPhoneLinesChanged( object sender, SyriFen.Telephony.LinesChangedEventArgs<SyriFen.Telephony.MitaiLine> e )
        {
            multilineDevice = YAApplication.Phone.GetLines().Length > 1;

            OnProfileInfoChanged( this, EventArgs.Empty );
        }

		string SyriFen.Framework.IPropertySheet.Name
		{
			get { return propertySheetName; }
		}

		string SyriFen.Framework.IPropertySheet.SortName
		{
			get { return "Call Forwarding"; }
		}

        void SyriFen.Framework.IPropertySheet.Load()
        {
            // If the activeprofile isn't in the list of profiles we add it,
            // so the active profile will always be in the list
            foreach ( ForwardProfile p in profiles )
            {
                if ( p.Equals( callForwardProfilesService.ActiveProfile ) )
                {
                    activeProfile = p;
                }
            }

            if ( activeProfile == null )
            {
                // replace the profile that has the name of the active profile
                foreach ( ForwardProfile p in profiles )
                {
                    if ( callForwardProfilesService.ActiveProfile.Name == p.Name )
                    {
                        profiles.Remove( p );
                        profiles.Add( callForwardProfilesService.ActiveProfile );
                        activeProfile = callForwardProfilesService.ActiveProfile;
                        break;
                    }
                }
                if ( activeProfile == null )
                {
                    profiles.Add( callForwardProfilesService.ActiveProfile );
                    activeProfile = callForwardProfilesService.ActiveProfile;
                }
            }

            PopulateProfilesList();
        }

        /// 
        /// Saves the state of the control.
        /// 
        void SyriFen.Framework.IPropertySheet.Save()
        {
            //let one control loose focus so pending changes can be put to dataobject
            profilesListViewContainer.Focus();
            System.Windows.Forms.Application.DoEvents();

            if ( ( ( SyriFen.Framework.IPropertySheet )this ).Dirty )
            {
                callForwardProfilesService.CommitEditedChanges();
                callForwardProfilesService.SetActiveProfile( activeProfile );
            }
        }

        /// 
        /// Called when a property has changed.
        /// 
        public event SyriFen.Framework.PropertySheetChangedEventHandler Changed
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            add
            {
                cc += value;
            }
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            remove
            {
                cc -= value;
            }
        }

        void SyriFen.Framework.IDialogHolderClient.SetDialogHolder( SyriFen.Framework.DialogHolder theDialogHolder )
        {
            dialogHolder = theDialogHolder;
        }

        /// 
        /// Raise the changed event.
        /// 
        private void OnChanged()
        {
            SyriFen.Framework.PropertySheetChangedEventArgs args = new SyriFen.Framework.PropertySheetChangedEventArgs();
            if ( cc != null )
            {
                cc.Invoke( this, args );
            }
        }

        /// 
        /// Populates the Policies list.
        /// </summary >
        private void PopulatePoliciesList( PolicyList policies )
        {
            //temp pol list to populate the list container object with
            policies.Sort();

            int currentRow = policiesListController.IndexOf( policiesListController.GetFocused() );

            policiesListController.ClearSelected();//Clear the selected rows

            System.Collections.ArrayList policyData = new System.Collections.ArrayList( policies.Count );

            foreach ( Policy p in policies )
            {
                CallForwardPolicyListData d = new CallForwardPolicyListData( p );
                policyData.Add( d );
            }
            policiesListController.RowData = policyData;

            policiesListController.FocusMostAppropriateRow( currentRow );
            policiesListController.UpdateView();
        }

        /// 
        /// Populates the profiles list and selects the active profile, or the first profile
        /// if the active profile is not in the list.
        /// </summary >
        private void PopulateProfilesList()
        {
            profilesListController.RowData.Clear();
            SyriFen.Controls.ListViewControl.IRowData toSelect = null;

            foreach ( ForwardProfile p in profiles )
            {
                CallForwardProfileListData d = new CallForwardProfileListData( p );
                if ( p.Equals( activeProfile ) )
                {
                    d.ActiveProfile = true;
                    toSelect = d;
                }
                profilesListController.RowData.Add( d );
            }

            profilesListController.UpdateView();
            if ( toSelect != null )
            {
                profilesListController.Select( toSelect );
            }
            else
            {
                if ( profilesListController.RowCount > 0 )
                {
                    SyriFen.Controls.ListViewControl.IRowData data = null;
                    if ( profilesListController.GetRowAt( 0, ref data ) )
                    {
                        SyriFen.Controls.ListViewControl.IRowControl rowControl = profilesListViewContainer.GetRowControl( data );
                        if ( rowControl != null )
                        {
                            profilesListController.Select( data );
                        }
                    }
                }
            }
		}

        /// 
        /// Populates profileinfo section
        /// </summary >
        private void PopulateProfileInfo( ForwardProfile profile )
        {
            populatingProfileInfo = true;

            afAutoAnswerCheckBox.Checked = profile.AutoAnswer;
            afDndCheckBox.Checked = profile.DND;

            // always forward
            afAlwaysForwardCheckBox.Checked = !profile.UnconditionalDestination.Equals( callForwardProfilesService.NoDestination );
            afAlwaysForwardComboBox.Items.Add( profile.UnconditionalDestination );
            afAlwaysForwardComboBox.SelectedItem = profile.UnconditionalDestination;

            // no answer external
            cfNoAnswerExCheckBox.Checked = !profile.NaExternalDestination.Equals( callForwardProfilesService.NoDestination );
            cfNoAnswerExComboBox.Items.Add( profile.NaExternalDestination );
            cfNoAnswerExComboBox.SelectedItem = profile.NaExternalDestination;

            // no answer internal
            cfNoAnswerInCheckBox.Checked = !profile.NaInternalDestination.Equals( callForwardProfilesService.NoDestination );
            cfNoAnswerInComboBox.Items.Add( profile.NaInternalDestination );
            cfNoAnswerInComboBox.SelectedItem = profile.NaInternalDestination;

            // when busy external
            cfWhenBusyExCheckBox.Checked = !profile.BusyExternalDestination.Equals( callForwardProfilesService.NoDestination );
            cfWhenBusyExComboBox.Items.Add( profile.BusyExternalDestination );
            cfWhenBusyExComboBox.SelectedItem = profile.BusyExternalDestination;

            // when busy internal
            cfWhenBusyInCheckBox.Checked = !profile.BusyInternalDestination.Equals( callForwardProfilesService.NoDestination );
            cfWhenBusyInComboBox.Items.Add( profile.BusyInternalDestination );
            cfWhenBusyInComboBox.SelectedItem = profile.BusyInternalDestination;

            PopulateAllDestinationComboBoxes();

            cfAccordingToPoliciesCheckBox.Checked = profile.PoliciesActive;

            policiesListController.ClearSelected();
            PopulatePoliciesList( profile.Policies );

            // update enabled
            OnPoliciesListEnabledChanged( this, EventArgs.Empty );

            // update the policy buttons
            EnablePolicyArrowButtons();
            SetDisabledBehaviour();
            populatingProfileInfo = false;
        }

        /// 
        /// Populates the destination combo boxes with the destinations from the model. This method
        /// is normally done when the whole model context changes.
        /// </summary>
        private void PopulateDestinationComboBox( SyriFen.Controls.ComboBoxControl cb )
        {
            Destination d = null;
            if ( cb.SelectedIndex >= 0 && cb.SelectedItem is Destination && destinations.Contains(( Destination )cb.SelectedItem ) )
            {
                d = ( Destination )cb.SelectedItem;
            }
            if ( d == null && callForwardProfilesService.DefaultDestination != null )
            {
                d = callForwardProfilesService.DefaultDestination;
            }
            if ( d == null )
            {
                d = callForwardProfilesService.NoDestination;
            }

            cb.Items.Clear();
            cb.Items.AddRange( destinations.ToArray() );
            if ( d == callForwardProfilesService.NoDestination )
            {
                cb.Text = "";
                cb.SelectedItem = null;
                cb.SelectedIndex = -1;
            }
            else
            {
                cb.SelectedItem = d;
            }
        }

        /// 
        /// Populates all destination combo boxes in the GUI.
        /// </summary >
        private void PopulateAllDestinationComboBoxes()
        {
            PopulateDestinationComboBox( afAlwaysForwardComboBox );
            PopulateDestinationComboBox( cfNoAnswerExComboBox );
            PopulateDestinationComboBox( cfNoAnswerInComboBox );
            PopulateDestinationComboBox( cfWhenBusyExComboBox );
            PopulateDestinationComboBox( cfWhenBusyInComboBox );
        }


        #region profilelist routines
        ///
        /// Called when a row has been added to the ListView control
        /// </summary >
        /// <param name="sender" ></param >
        /// <param name="e" ></param >
        private void OnProfileListRowAdded( object sender, SyriFen.Controls.ListViewControl.ListViewRowEventArgs e )
        {
            CallForwardProfileRowItem rowItem = e.RowControl as CallForwardProfileRowItem;
            rowItem.Changed += new EventHandler( this.OnProfileRowControlChanged );
            rowItem.EndingEdit += new EventHandler( this.OnProfileRowControlEndingEdit );
            rowItem.StartingEdit += new EventHandler( this.OnProfileRowControlStartingEdit );
        }


        ///
        /// Called when a row has been removed from the ListView control
        /// </summary >
        /// <param name="sender" ></param >
        /// <param name="e" ></param >
        private void OnProfileListRowRemoved( object sender, SyriFen.Controls.ListViewControl.ListViewRowEventArgs e )
        {
            CallForwardProfileRowItem rowItem = e.RowControl as CallForwardProfileRowItem;
            rowItem.Changed -= new EventHandler( this.OnProfileRowControlChanged );
            rowItem.EndingEdit -= new EventHandler( this.OnProfileRowControlEndingEdit );
            rowItem.StartingEdit -= new EventHandler( this.OnProfileRowControlStartingEdit );
        }

        ///
        /// Called when a row editor stops editing
        /// </summary >
        /// <param name="sender" ></param >
        /// <param name="e" ></param >
        private void OnProfileRowControlEndingEdit( object sender, EventArgs e )
        {
            profilesListViewContainer.DisableScrolling = false;
            System.Windows.Forms.Form form = activeProfileButton.FindForm();
            form.KeyPreview = true;
        }


        ///
        /// Called when a row editor starts editing
        /// </summary >
        /// <param name="sender" ></param >
        /// <param name="e" ></param >
        private void OnProfileRowControlStartingEdit( object sender, EventArgs e )
        {
            profilesListViewContainer.DisableScrolling = true;
            System.Windows.Forms.Form form = activeProfileButton.FindForm();
            form.KeyPreview = false;
        }

        /// 
        /// Called when a <see = "CallForwardProfileRowItem" /> has changed.
        /// </summary >
        private void OnProfileRowControlChanged( object sender, EventArgs e )
        {
            CallForwardProfileRowItem rowItem = sender as CallForwardProfileRowItem;
            if ( rowItem != null && profiles.CountProfilesWithName( rowItem.Data.Label ) > 1 )
            {
                SyriFen.Controls.MessageHelper.ShowModalMessage( "erroreditprofiles", "erroruppercase", "existingsameprofile", string.Empty, ResourceHelper.GetResourceManager() );
                profilesListController.Select( rowItem.Data );
                rowItem.Edit();
                return;
            }
            if ( rowItem != null && rowItem.Data.Label.Length < 1 )
            {
                SyriFen.Controls.MessageHelper.ShowModalMessage( "erroreditprofiles", "erroruppercase", "profilenameempty", string.Empty, ResourceHelper.GetResourceManager() );
                profilesListController.Select( rowItem.Data );
                rowItem.Edit();
                return;
            }
            if ( rowItem != null )
            {
                string s = rowItem.Data.Label;
                s = s.Trim();
                if ( s.Length < 1 )
                {
                    SyriFen.Controls.MessageHelper.ShowModalMessage( "erroreditprofiles", "erroruppercase", "profilenameempty", string.Empty, ResourceHelper.GetResourceManager() );
                    profilesListController.Select( rowItem.Data );
                    rowItem.Edit();
                    return;
                }
                rowItem.ValidateEdit();
            }
            this.OnChanged();
        }

        /// 
        /// Finish edit of the "currently edited" row
        /// </summary >
        private void FinishPendingEdit()
        {
            if ( currentRowData == null )
            {
                return;
            }

            CallForwardProfileRowItem rowItem = profilesListViewContainer.GetRowControl( currentRowData ) as CallForwardProfileRowItem;
            if ( rowItem != null )
            {
                if ( rowItem.Editing )
                {
                    if ( profiles.CountProfilesWithName( rowItem.Data.Label ) > 1 || rowItem.Data.Label.Trim().Length < 1 )
                    {
                        rowItem.CancelEditing();
                        profilesListViewContainer.DisableScrolling = false;
                        return;
                    }
                }
                if ( rowItem.Editing )
                {
                    rowItem.FinishEditing();
                    profilesListViewContainer.DisableScrolling = false;
                }
            }
        }

        ///
        /// Called when the ListView rows selection has changed
        /// </summary >
        /// <param name="sender" ></param >
        /// <param name="e" ></param >
        private void OnProfilesListControllerSelectedRowsChanged( object sender, System.EventArgs e )
        {
            FinishPendingEdit();

            System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = profilesListController.GetSelectedRows();
            if ( selectedRows.Count == 1 )
            {
                CallForwardProfileListData data = selectedRows[0] as CallForwardProfileListData;
                selectedProfile = data.profile;
                PopulateProfileInfo( selectedProfile );

                currentRowData = selectedRows[0] as CallForwardProfileListData;
                currentRowControl = profilesListViewContainer.GetRowControl( selectedRows[0] ) as CallForwardProfileRowItem;

                // the active profile can neither be deleted nor made active again
                if ( selectedProfile.Equals( activeProfile ) )
                {
                    deleteProfileButton.Enabled = false;
                    activeProfileButton.Enabled = false;
                }
                else
                {
                    deleteProfileButton.Enabled = true;
                    activeProfileButton.Enabled = true;
                }
            }
        }

        /// 
        /// The add profile button was pressed. 
        /// </summary>
        private void OnNewProfileButtonClick( object sender, EventArgs e )
        {
            FinishPendingEdit();
            ForwardProfile p = new ForwardProfile();
            //Create unique name. Checks if it's the same as the name being edited by they way indirectly.
            string newPhoneProfile = SyriFen.Library.LocalizationHelper.LoadString( "rs_new_profile", ResourceHelper.GetResourceManager() );
            string tempNewPhoneProfile = newPhoneProfile;
            int incrementCount = 1;
            while ( profiles.GetProfileWithName( tempNewPhoneProfile ) != null || ( currentRowControl != null &&
                                                                                    currentRowControl.PreviousLabel != null &&
                                                                                    currentRowControl.PreviousLabel == tempNewPhoneProfile ) )
            {
                tempNewPhoneProfile = newPhoneProfile + " (" + incrementCount + ")";
                incrementCount++;
            }

			p.Name = tempNewPhoneProfile;

			profiles.Add( p );

			CallForwardProfileListData d = new CallForwardProfileListData( p );
			profilesListController.RowData.Add( d );
			profilesListController.TopRow = System.Math.Max( 0, profilesListController.RowCount - profilesListViewContainer.RowsVisible + 1 );
			profilesListController.Select( d );
			
			this.OnChanged();

			SetRowEditable();
		}

		private void SetRowEditable()
		{
			CallForwardProfileRowItem rowItem = profilesListViewContainer.GetRowControl( currentRowData ) as CallForwardProfileRowItem;
			rowItem.Edit();
		}

		///
		/// The Delete profile button was pressed
		/// </summary>
		private void OnDeleteProfileButtonClick( object sender, EventArgs e )
		{
			FinishPendingEdit();
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = profilesListController.GetSelectedRows();
			if ( selectedRows.Count == 1 )
			{
				CallForwardProfileListData data = selectedRows[0] as CallForwardProfileListData;
				profiles.Remove( data.profile );
				PopulateProfilesList();
			}
			this.OnChanged();
		}

        /// 
        /// The make current profile button was pressed
        /// </summary>
        private void OnActiveProfileButtonClick( object sender, EventArgs e )
        {
            FinishPendingEdit();
            System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = profilesListController.GetSelectedRows();
            if ( selectedRows.Count == 1 )
            {
                int prevSelectedRow = profilesListController.IndexOf( selectedRows[0] );

                CallForwardProfileListData data = selectedRows[0] as CallForwardProfileListData;
                activeProfile = data.profile;
                PopulateProfilesList();

                if ( profilesListController.RowCount > prevSelectedRow )
                {
                    SyriFen.Controls.ListViewControl.IRowData rd = null;
                    profilesListController.GetRowAt( prevSelectedRow, ref rd );
                    profilesListController.Select( rd );
                }

                this.OnChanged();
            }
        }
        #endregion

        #region policylist routines
        /// 
        /// Called when the ListView rows selection has changed
        /// </summary>
		private void OnPoliciesListControllerSelectedRowsChanged( object sender, System.EventArgs e )
		{
			bool t = policiesListController.RowCount > 0;
			EnablePolicyArrowButtons();
            cfChangeButton.Enabled = t;
			cfDeleteButton.Enabled = t;
		}

		/// 
		/// update the enabled state of the policy listview buttons
		/// </summary>
		private void EnablePolicyArrowButtons()
		{
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = policiesListController.GetSelectedRows();
			if ( selectedRows.Count == 1 )
			{
				int index = policiesListController.IndexOf( selectedRows[0] );

				bool t = index == 0;
                cfMoveUpButton.Enabled = !t;

				t = index == policiesListController.RowCount - 1;
                cfMoveDownButton.Enabled = !t;
			}
			else
			{
                cfMoveDownButton.Enabled = false;
                cfMoveUpButton.Enabled = false;
			}
		}

		/// 
		/// The add policy window was closed
		/// </summary>
		private void OnPolicyWindowClosed(object sender, System.EventArgs e)
		{
			Policy policy = null;

			if (policyWindow.DialogResult == DialogResult.OK)
			{
				policy = policyWindow.Policy;
			}

			policyWindow.DestinationsChanged -= new System.EventHandler(this.OnPolicyWindowDestinationsChanged);
			policyWindow.Closed -= new System.EventHandler(this.OnPolicyWindowClosed);
			policyWindow = null;

			if (policy != null)
			{
				if (selectedProfile.Policies.GetPolicyByOrdinal(policy.Ordinal) != null)
				{
					selectedProfile.Policies.Remove(selectedProfile.Policies.GetPolicyByOrdinal(policy.Ordinal));
				}
				selectedProfile.Policies.Add(policy);

				PopulatePoliciesList(selectedProfile.Policies);
				OnChanged();
			}
		}

		///
		/// Called when a new policy has been requested
		/// </summary>
		private void OnNewPolicyButtonClick(object sender, System.EventArgs e)
		{
			Policy policy = new Policy();
		
			// create unique name
			string newPolicy = SyriFen.Library.LocalizationHelper.LoadString("rs_new_policy", ResourceHelper.GetResourceManager());
			string tempNewPolicy = newPolicy;
			int incrementCount = 1;
			while (selectedProfile.Policies.GetPolicyByName(tempNewPolicy) != null)
			{
				tempNewPolicy = newPolicy + " (" + incrementCount + ")";
				incrementCount++;
			}
			policy.Name = tempNewPolicy;

			// Initialize default destination
			policy.Destination = callForwardProfilesService.DefaultDestination;
			policy.Ordinal = selectedProfile.Policies.GetNextOrdinal();

			// Show the policy window through the dialog holder
			policyWindow = new CallForwardPolicyWindow(policy, destinations, selectedProfile.Policies);
			policyWindow.DestinationsChanged += new System.EventHandler(this.OnPolicyWindowDestinationsChanged);
			policyWindow.Closed += new System.EventHandler(this.OnPolicyWindowClosed);
			dialogHolder.Dialog = policyWindow;
			dialogHolder.Dialog.Show();
		}

		///
		/// Called when the change policy button has been clicked
		/// </summary>
		private void OnChangePolicyClick(object sender, System.EventArgs e)
		{
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = policiesListController.GetSelectedRows();
			if (selectedRows.Count == 1)
			{
				CallForwardPolicyListData data = selectedRows[0] as CallForwardPolicyListData;
				policyWindow = new CallForwardPolicyWindow(data.policy, destinations, selectedProfile.Policies);
				policyWindow.DestinationsChanged += new System.EventHandler(this.OnPolicyWindowDestinationsChanged);
				policyWindow.Closed += new System.EventHandler(this.OnPolicyWindowClosed);
				dialogHolder.Dialog = policyWindow;
				dialogHolder.Dialog.Show();
			}
		}

		/// <summary nocode= "true" >
		/// Called when the remove policy button has been clicked
		/// </summary>
		private void OnDeletePolicyClick(object sender, System.EventArgs e)
		{
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = policiesListController.GetSelectedRows();
			if (selectedRows.Count == 1)
			{
				int currentRow = policiesListController.IndexOf( selectedRows[0] );
				CallForwardPolicyListData data = selectedRows[0] as CallForwardPolicyListData;
				selectedProfile.Policies.Remove(data.policy);
				PopulatePoliciesList(selectedProfile.Policies);

				if ( policiesListController.RowCount > currentRow )
				{
					SyriFen.Controls.ListViewControl.IRowData rd = null;
					policiesListController.GetRowAt( currentRow, ref rd );
					policiesListController.Select( rd );
				}
				this.OnChanged();
			}

			cfChangeButton.Enabled = cfDeleteButton.Enabled = ( policiesListController.RowCount > 0 );
		}

		///
		/// Called when the move up policy button has been clicked
		/// </summary>
		private void OnMoveUpPolicyClick(object sender, System.EventArgs e)
		{
			bool focus = cfMoveUpButton.ContainsFocus;
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = policiesListController.GetSelectedRows();
			if (selectedRows.Count == 1)
			{
				int currentRow = policiesListController.IndexOf( selectedRows[0] );
			
				CallForwardPolicyListData data = selectedRows[0] as CallForwardPolicyListData;
				if (data != null)
				{
					int ordinalMoveUp = data.policy.Ordinal - 1;

					Policy p = selectedProfile.Policies.GetPolicyByOrdinal(ordinalMoveUp);
					if (p != null)
					{
						// swap ordinals
						p.Ordinal = data.policy.Ordinal;
						data.policy.Ordinal = ordinalMoveUp;
	
						PopulatePoliciesList(selectedProfile.Policies);

						SyriFen.Controls.ListViewControl.IRowData rd = null;
						policiesListController.GetRowAt( currentRow - 1, ref rd );
						policiesListController.Select( rd );
					}
				}
				this.OnChanged();
				if (focus && cfMoveUpButton.Enabled)
				{
					cfMoveUpButton.Focus();
				}
				else
				{
                    cfChangeButton.Focus();
				}
			}
		}

		///
		/// Called when the move down policy button has been clicked
		/// </summary>
		private void OnMoveDownPolicyClick(object sender, System.EventArgs e)
		{
			bool focus = cfMoveDownButton.ContainsFocus;
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> selectedRows = policiesListController.GetSelectedRows();
			if (selectedRows.Count == 1)
			{
				int currentRow = policiesListController.IndexOf( selectedRows[0] );

				CallForwardPolicyListData data = selectedRows[0] as CallForwardPolicyListData;
				if (data != null)
				{
					int ordinalMoveDown = data.policy.Ordinal + 1;

					Policy p = selectedProfile.Policies.GetPolicyByOrdinal(ordinalMoveDown);
					if (p != null)
					{			
						// swap ordinals
						p.Ordinal = data.policy.Ordinal;
						data.policy.Ordinal = ordinalMoveDown;

						PopulatePoliciesList(selectedProfile.Policies);

						SyriFen.Controls.ListViewControl.IRowData rd = null;
						policiesListController.GetRowAt( currentRow + 1, ref rd );
						policiesListController.Select( rd );
					}
				}
				this.OnChanged();
				if (focus && cfMoveDownButton.Enabled)
				{
					cfMoveDownButton.Focus();
				}
				else
				{
                    cfChangeButton.Focus();
				}
			}
		}
		#endregion

		///
		/// Called when a any destination has been changed
		/// </summary>
		private void OnPolicyWindowDestinationsChanged(object sender, System.EventArgs e)
		{
			PopulateAllDestinationComboBoxes();
			this.OnChanged();
		}

		///
		/// Called when a destination has been changed in the edit destinations dialog.
		/// </summary>
		private void OnEditBoxDestinationChanged( object sender, EventArgs args )
		{
			PopulateAllDestinationComboBoxes();
			this.Refresh();
			this.OnChanged();
		}

		///
		/// Called when a destination has been added in the edit destinations dialog.
		/// </summary>
		private void OnEditBoxDestinationAdded( object sender, EventArgs args )
		{
			PopulateAllDestinationComboBoxes();
			this.Refresh();
			this.OnChanged();
		}

		///
		/// Called when a destination has been deleted in the edit destinations dialog.
		/// </summary>
		private void OnEditBoxDestinationDeleted( object sender, EventArgs args )
		{
			PopulateAllDestinationComboBoxes();
			this.Refresh();
			this.OnChanged();
		}

		///
		/// Called when a edit destination in the list the destinations has been requested
		/// </summary>
		private void OnDestinationComboBoxLastItemSelected(object sender, System.EventArgs e)
		{
			InitializeEditDestinationsDialog();

			if (((SyriFen.Controls.ComboBoxControl)sender).SelectedItem is Destination)
			{
                editDestinationsDialog.SelectedDestination = ((SyriFen.Controls.ComboBoxControl)sender).SelectedItem as Destination;
			}

			SyriFen.Library.DialogActivator.Activate(editDestinationsDialog);
		}

		///
		/// Called when you press a key in the destination combo box
		/// </summary>
		private void OnDestinationBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			OnChanged();
		}

		/// 
		/// Called when the focus leaves a destination combobox.
		/// </summary>
		private void OnDestinationBoxFocusLeave(object sender, System.EventArgs e)
		{
			SyriFen.Controls.ComboBoxControl cb = (SyriFen.Controls.ComboBoxControl)sender;
			string text = cb.Text.Trim();
			if ( cb.FindStringExact( text ) >= 0 )
			{
				cb.SelectedIndex = cb.FindStringExact( text, 0 );
				OnProfileInfoChanged( sender, e );
			}

			bool newTextMatch = ( text.Length != 0 && destinations.GetDestinationByName( text ) == null );

			// no action since it is an item
			if ( cb.SelectedIndex > -1 && !newTextMatch )
			{
				return;
			}
			Destination newDestination;
			if (text.Length > 0 && !SyriFen.Text.PhoneParser.IsValidPhone(text) && callForwardProfilesService.DefaultDestination != null)
			{
				newDestination = callForwardProfilesService.DefaultDestination;
                SyriFen.Controls.MessageHelper.ShowModalMessage("warningeditprofiles", "warninguppercase", "invaliddestination#defaultdestinationusedinstead%%" + text + "%%" + newDestination.Name, string.Empty, ResourceHelper.GetResourceManager() );
				cb.SelectedItem = newDestination;
				cb.Text = cb.SelectedItem.ToString();
			}
			else if (text.Length > 0 && !SyriFen.Text.PhoneParser.IsValidPhone(text))
			{
                SyriFen.Controls.MessageHelper.ShowModalMessage("warningeditprofiles", "warninguppercase", "invaliddestination%%" + text, string.Empty, ResourceHelper.GetResourceManager() );
				cb.Text = "";
			}
			else if (text.Length != 0 )
			{
				if ( newTextMatch )
				{
					newDestination = new Destination( text, text );
					destinations.Add( newDestination );
					destinations.Sort();

					PopulateAllDestinationComboBoxes();

					cb.SelectedItem = newDestination;
					OnProfileInfoChanged( sender, e );
				}
			}
            OnChanged();
		}

		///
		/// Called when a specific function of profile info changes
		/// </summary>
		private void OnProfileInfoChanged(object sender, System.EventArgs e)
		{
			if (selectedProfile == null)
			{
				return;
			}

			// update gui
            if ( afAlwaysForwardCheckBox.Checked )
			{
                afAutoAnswerCheckBox.Enabled = false;
                afDndCheckBox.Enabled = false;
                cfAccordingToPoliciesCheckBox.Enabled = false;
                cfMoveDownButton.Enabled = false;
                cfMoveUpButton.Enabled = false;
                cfNewButton.Enabled = false;
                cfNoAnswerExCheckBox.Enabled = false;
                cfNoAnswerExComboBox.Enabled = false;
                cfNoAnswerInCheckBox.Enabled = false;
                cfNoAnswerInComboBox.Enabled = false;
                cfWhenBusyExCheckBox.Enabled = false;
                cfWhenBusyExComboBox.Enabled = false;
                cfWhenBusyInCheckBox.Enabled = false;
                cfWhenBusyInComboBox.Enabled = false;
                policiesListViewContainer.Enabled = false;
			}
            else if ( afAutoAnswerCheckBox.Checked && multilineDevice )
			{
                afAutoAnswerCheckBox.Enabled = true;
                afDndCheckBox.Enabled = false;
                cfAccordingToPoliciesCheckBox.Enabled = true;
				EnablePolicyArrowButtons();
                cfNewButton.Enabled = true;
                cfNoAnswerExCheckBox.Enabled = true;
                cfNoAnswerExComboBox.Enabled = cfNoAnswerExCheckBox.Checked;
                cfNoAnswerInCheckBox.Enabled = true;
                cfNoAnswerInComboBox.Enabled = cfNoAnswerInCheckBox.Checked;
                cfWhenBusyExCheckBox.Enabled = true;
                cfWhenBusyExComboBox.Enabled = cfWhenBusyExCheckBox.Checked;
                cfWhenBusyInCheckBox.Enabled = true;
                cfWhenBusyInComboBox.Enabled = cfWhenBusyInCheckBox.Checked;
                policiesListViewContainer.Enabled = true;
			}
            else if ( afAutoAnswerCheckBox.Checked )
			{
                afAutoAnswerCheckBox.Enabled = true;
                afDndCheckBox.Enabled = false;
                cfAccordingToPoliciesCheckBox.Enabled = false;
                cfMoveDownButton.Enabled = false;
                cfMoveUpButton.Enabled = false;
                cfNewButton.Enabled = false;
                cfNoAnswerExCheckBox.Enabled = false;
                cfNoAnswerExComboBox.Enabled = false;
                cfNoAnswerInCheckBox.Enabled = false;
                cfNoAnswerInComboBox.Enabled = false;
                cfWhenBusyExCheckBox.Enabled = true;
                cfWhenBusyExComboBox.Enabled = cfWhenBusyExCheckBox.Checked;
                cfWhenBusyInCheckBox.Enabled = true;
                cfWhenBusyInComboBox.Enabled = cfWhenBusyInCheckBox.Checked;
                policiesListViewContainer.Enabled = false;
            }
            else if ( afDndCheckBox.Checked )
            {
                afAutoAnswerCheckBox.Enabled = false;
                afDndCheckBox.Enabled = true;
                cfAccordingToPoliciesCheckBox.Enabled = false;
                cfMoveDownButton.Enabled = false;
                cfMoveUpButton.Enabled = false;
                cfNewButton.Enabled = false;
                cfNoAnswerExCheckBox.Enabled = false;
                cfNoAnswerExComboBox.Enabled = false;
                cfNoAnswerInCheckBox.Enabled = false;
                cfNoAnswerInComboBox.Enabled = false;
                cfWhenBusyExCheckBox.Enabled = true;
                cfWhenBusyExComboBox.Enabled = cfWhenBusyExCheckBox.Checked;
                cfWhenBusyInCheckBox.Enabled = true;
                cfWhenBusyInComboBox.Enabled = cfWhenBusyInCheckBox.Checked;
                policiesListViewContainer.Enabled = false;
            }
			else
			{
                afAutoAnswerCheckBox.Enabled = true;
                afDndCheckBox.Enabled = true;
                cfAccordingToPoliciesCheckBox.Enabled = true;
				EnablePolicyArrowButtons();
                cfNewButton.Enabled = true;
                cfNoAnswerExCheckBox.Enabled = true;
                cfNoAnswerExComboBox.Enabled = cfNoAnswerExCheckBox.Checked;
                cfNoAnswerInCheckBox.Enabled = true;
                cfNoAnswerInComboBox.Enabled = cfNoAnswerInCheckBox.Checked;
                cfWhenBusyExCheckBox.Enabled = true;
                cfWhenBusyExComboBox.Enabled = cfWhenBusyExCheckBox.Checked;
                cfWhenBusyInCheckBox.Enabled = true;
                cfWhenBusyInComboBox.Enabled = cfWhenBusyInCheckBox.Checked;
                policiesListViewContainer.Enabled = true;
			}

			afAlwaysForwardComboBox.Enabled = afAlwaysForwardCheckBox.Enabled && afAlwaysForwardCheckBox.Checked;

			if (populatingProfileInfo)
			{
				return;
			}

			// update model
            selectedProfile.AutoAnswer = afAutoAnswerCheckBox.Checked;
            selectedProfile.DND = afDndCheckBox.Checked;
			
			// always forward
            if ( afAlwaysForwardCheckBox.Checked )
			{
				Destination d = afAlwaysForwardComboBox.SelectedItem as Destination;
				if (d != null)
                    selectedProfile.UnconditionalDestination = d;
			}
			else
			{
                selectedProfile.UnconditionalDestination = callForwardProfilesService.NoDestination;
			}
			// no answer external
            if ( cfNoAnswerExCheckBox.Checked )
			{
				Destination d = cfNoAnswerExComboBox.SelectedItem as Destination;
				if (d != null)
                    selectedProfile.NaExternalDestination = d;
				cfNoAnswerExComboBox.Enabled = cfNoAnswerExCheckBox.Enabled;
			}
			else
			{
                selectedProfile.NaExternalDestination = callForwardProfilesService.NoDestination;
				cfNoAnswerExComboBox.Enabled = false;
			}
			// no answer internal
            if ( cfNoAnswerInCheckBox.Checked )
			{
				Destination d = cfNoAnswerInComboBox.SelectedItem as Destination;
				if (d != null)
                    selectedProfile.NaInternalDestination = d;
				cfNoAnswerInComboBox.Enabled = cfNoAnswerInCheckBox.Enabled;
			}
			else
			{
                selectedProfile.NaInternalDestination = callForwardProfilesService.NoDestination;
				cfNoAnswerInComboBox.Enabled = false;
			}
			// when busy external
            if ( cfWhenBusyExCheckBox.Checked )
			{
				Destination d = cfWhenBusyExComboBox.SelectedItem as Destination;
				if (d != null)
                    selectedProfile.BusyExternalDestination = d;
				cfWhenBusyExComboBox.Enabled = cfWhenBusyExCheckBox.Enabled;
			}
			else
			{
                selectedProfile.BusyExternalDestination = callForwardProfilesService.NoDestination;
				cfWhenBusyExComboBox.Enabled = false;
			}
			// when busy internal
            if ( cfWhenBusyInCheckBox.Checked )
			{
				Destination d = cfWhenBusyInComboBox.SelectedItem as Destination;
				if (d != null)
                    selectedProfile.BusyInternalDestination = d;
				cfWhenBusyInComboBox.Enabled = cfWhenBusyInCheckBox.Enabled;
			}
			else
			{
                selectedProfile.BusyInternalDestination = callForwardProfilesService.NoDestination;
				cfWhenBusyInComboBox.Enabled = false;
			}

			// calc forward state
            if ( afAlwaysForwardCheckBox.Checked )
			{
                selectedProfile.LineForwardInfo.State = SyriFen.Telephony.LineForwardState.Unconditional;
			}
            else if ( cfNoAnswerExCheckBox.Checked || cfNoAnswerInCheckBox.Checked || cfWhenBusyExCheckBox.Checked || cfWhenBusyInCheckBox.Checked )
			{
                selectedProfile.LineForwardInfo.State = SyriFen.Telephony.LineForwardState.Conditional;
			}
			else
			{
                selectedProfile.LineForwardInfo.State = SyriFen.Telephony.LineForwardState.Off;
			}

            selectedProfile.PoliciesActive = cfAccordingToPoliciesCheckBox.Checked;

			//Set disabled behaviour
			SetDisabledBehaviour();

			// call changed
			this.OnChanged();
		}

		#region Offline functionality

		/// 
		/// Called when offlineservice changes
		/// </summary>
		private void OnOfflineServiceChange()
		{
            dialogInnerPanel.Enabled = !offlineService.GetOffline();
		}

		#endregion

		#region Appearence service
		///
		/// Called when an appearance service change has occured
		private void OnAppearanceServiceChange()
		{
			afAlwaysForwardComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			cfNoAnswerExComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			cfNoAnswerInComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			cfWhenBusyExComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			cfWhenBusyInComboBox.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
		}
		#endregion

		/// 
		/// Called when the enabled state of the policieslistview container changes.
		/// </summary>
		private void OnPoliciesListEnabledChanged(object sender, System.EventArgs e)
		{
			if (policiesListViewContainer.Enabled)
			{
				if (policiesListController.GetSelected().Length == 1)
				{
                    cfChangeButton.Enabled = true;
					cfDeleteButton.Enabled = true;
				}
				else
				{
                    cfChangeButton.Enabled = false;
					cfDeleteButton.Enabled = false;
				}
			}
			else
			{
                cfChangeButton.Enabled = false;
				cfDeleteButton.Enabled = false;
			}
		} // -OnPoliciesListEnabledChanged

		/// 
		/// Event handler when there has been a change of the callforward profiles
		/// </summary>
		/// <param name="sender" ></param>
		/// <param name="args" ></param>
		private void OnCallForwardProfilesServiceChanged(object sender, CallForwardProfilesChangedEventArgs args)
		{
			if ( editDestinationsDialog != null )
			{
				editDestinationsDialog.Changed -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationChanged );
				editDestinationsDialog.Added -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationAdded );
				editDestinationsDialog.Deleted -= new CallForwardProfilesEditDestinations.ChangedHandler( this.OnEditBoxDestinationDeleted );
				editDestinationsDialog.Close();
				editDestinationsDialog.Dispose();
				editDestinationsDialog = null;
			}

			if ( policyWindow != null )
			{
                policyWindow.DialogResult = DialogResult.Cancel;
				policyWindow.Close();
				policyWindow = null;
			}

			profiles = callForwardProfilesService.GetProfilesForEditing();
			((SyriFen.Framework.IPropertySheet)this).Load();
            this.OnChanged();
		}

		#region Member variables

        private SyriFen.Controls.FlatLabel label1;
        private SyriFen.Controls.FlatLabel label2;
        private SyriFen.Controls.ControlOutline controlOutline1;
        private SyriFen.Controls.DialogInnerPanel dialogInnerPanel;
        private SyriFen.Controls.ComboBoxControl afAlwaysForwardComboBox;
        private SyriFen.Controls.CheckBoxControl afAlwaysForwardCheckBox;
        private SyriFen.Controls.CheckBoxControl afAutoAnswerCheckBox;
        private SyriFen.Controls.CheckBoxControl afDndCheckBox;
        private SyriFen.Controls.ButtonControl deleteProfileButton;
        private SyriFen.Controls.ButtonControl newProfileButton;
        private SyriFen.Controls.ButtonControl activeProfileButton;
        private SyriFen.Controls.CheckBoxControl cfAccordingToPoliciesCheckBox;
        private SyriFen.Controls.CheckBoxControl cfNoAnswerExCheckBox;
        private SyriFen.Controls.CheckBoxControl cfNoAnswerInCheckBox;
        private SyriFen.Controls.CheckBoxControl cfWhenBusyExCheckBox;
        private SyriFen.Controls.CheckBoxControl cfWhenBusyInCheckBox;
        private SyriFen.Controls.ComboBoxControl cfWhenBusyInComboBox;
        private SyriFen.Controls.ComboBoxControl cfNoAnswerExComboBox;
        private SyriFen.Controls.ComboBoxControl cfNoAnswerInComboBox;
        private SyriFen.Controls.ComboBoxControl cfWhenBusyExComboBox;
        private SyriFen.Controls.ControlOutline controlOutline2;
        private SyriFen.Controls.ArrowButtonControl cfMoveUpButton;
        private SyriFen.Controls.ArrowButtonControl cfMoveDownButton;
        private SyriFen.Controls.ButtonControl cfChangeButton;
        private SyriFen.Controls.ButtonControl cfNewButton;
        private SyriFen.Controls.ButtonControl cfDeleteButton;
        private SyriFen.Framework.DialogHolder dialogHolder;
        private SyriFen.Controls.ListViewControl.ListViewContainer profilesListViewContainer;
        private SyriFen.Controls.ListViewControl.ListViewContainer policiesListViewContainer;
		private readonly string propertySheetName;
		private SyriFen.Framework.OfflineService offlineService;
        private SyriFen.Controls.Services.AppearanceService appearanceService;
		private CallForwardProfilesService callForwardProfilesService;

		private ForwardProfileList profiles;
		private DestinationsList destinations;
		private ForwardProfile selectedProfile;
		private ForwardProfile activeProfile;
        private CallForwardProfileRowItem currentRowControl;
        private SyriFen.Controls.ListViewControl.ArrayListViewController profilesListController;
        private SyriFen.Controls.ListViewControl.ArrayListViewController policiesListController;
		private CallForwardPolicyWindow policyWindow;
		private CallForwardProfilesEditDestinations editDestinationsDialog;
		private bool populatingProfileInfo;
		private bool multilineDevice;

        /// The event holding the subscribers to the changed event.
        private SyriFen.Framework.PropertySheetChangedEventHandler cc;
        /// The cache for the currently edited row data.
        private CallForwardProfileListData currentRowData;
        #endregion
    }
}
