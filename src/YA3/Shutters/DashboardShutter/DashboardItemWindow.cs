/*
 * Dialog that sets a dashboard entry's label, picks one of the actions registered with the
 * dashboard service, and takes a target for that action. The constructor fills the combo box from
 * the service and selects the entry's stored action. Each selection change relabels the target
 * field, shows or hides the browse button and clears shown errors. OK trims and checks the label
 * and target against the selected action's target type before writing them back to the item and
 * closing. Cancel and the side bar's close button close without writing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3.Services.DashboardService;
using SyriFen.Text;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	/// <summary>
	/// Dialog that edits the DashboardItem it was given in place. On OK the item's Name, Target and
	/// ActionId are overwritten. On cancel it is left untouched.
	/// </summary>
	public class DashboardItemWindow : Form
	{
		private SideBarControl sideBar;
		private TitlebarControl titleBar;
		private GradientPanel gradientPanel;
		private DialogBackgroundControl dialogBackground;
		private TextBoxControl labelTextBox;

		private readonly AppearanceService appearanceService;

		/// <summary>
		/// Set in Dispose and checked by the OK, cancel and deactivate handlers, which can still
		/// run during teardown.
		/// </summary>
		private bool disposed;

		private ControlBackground controlBackground1;
		private ButtonControl cancelButton;
		private ButtonControl okButton;
		private EllipsisLabel ellipsisLabel1;
		private TextBoxControl targetTextBoxControl;
		private ComboBoxControl actionComboBoxControl;
		private EllipsisLabel targetLabel;
		private EllipsisLabel ellipsisLabel2;
		private ButtonControl browseButtonControl;

		private IContainer components;
		/// <summary>
		/// The instance passed in, which OK writes to directly; Item hands back this same
		/// reference.
		/// </summary>
		private readonly DashboardItem dashboardItem;

		private DialogInnerPanel dialogInnerPanel1;
		private ErrorProvider errorProvider;
		private readonly DashboardService dashboardService;
		/// <summary>
		/// Page name passed to the ShowHelp action. Both constructors assign it, so the
		/// parameterless one's value wins when adding.
		/// </summary>
		private readonly string helpString;
		/// <summary>
		/// Culture matching the operating system, set last in the constructor and used only for the
		/// file dialog's filter strings.
		/// </summary>
		readonly CultureInfo OSCI;
		readonly ResourceManager rm;

		/// <summary>
		/// This runs after the editing constructor below, so these assignments replace its title
		/// and its help page.
		/// </summary>
		public DashboardItemWindow()
			: this(new DashboardItem("", "", ""))
		{
			titleBar.Text = Text = LocalizationHelper.LoadString("dashboard_additem", ResourceHelper.GetResourceManager());

			helpString = "AddingaDashboardAction.html";
		}

		public DashboardItemWindow(DashboardItem item)
		{
			InitializeComponent();
			Icon = App.AppIcon;

			// rm must be set before the combo box is filled. Selecting an item there fires
			// OnActionSelectedIndexChanged, which loads label text through rm.
			rm = ResourceHelper.GetResourceManager();
			appearanceService = (AppearanceService) App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName);

			appearanceService.Change += OnAppearanceServiceChange;

			dashboardItem = item;

			dashboardService = (DashboardService) (App.ServiceRegistry.Lookup(typeof(DashboardService).FullName));
			ICollection<IDashboardAction> actions = dashboardService.GetRegisteredActions();

            labelTextBox.Text = dashboardItem.Name;
            
            // Records whether a match was found. With duplicate Ids every match reselects, so the
            // last one stays selected.
            IDashboardAction selectedAction = null;
			
            foreach(IDashboardAction action in actions)
            {
                DashboardActionItem item2 = new DashboardActionItem(action.Description, action);
                actionComboBoxControl.Items.Add(item2);
                // Matches the stored action by Id. If no registered action matches, the first one
                // is selected instead.
                if (item2.Value.Id == dashboardItem.ActionId)
                {
                    // Fires OnActionSelectedIndexChanged, which sets the target label and shows or
                    // hides the browse button.
                    actionComboBoxControl.SelectedItem = item2 ;
					selectedAction = item2.Value;
                }
            }

			if(null == selectedAction )
                 actionComboBoxControl.SelectedIndex = 0;
	
            // Set after the selection, so the stored target is shown unchanged whichever action
            // ended up selected.
            targetTextBoxControl.Text = dashboardItem.Target;

			helpString = "EditingaDashboardAction.html";

			LanguageService langSvc = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
			OSCI = langSvc.GetOSMatchingCultureInfo();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Set before the base dispose runs, so handlers fired during teardown (such as
			// OnDeactivate) can see it and skip touching disposed controls.
			disposed = true;

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Without this the appearance service would keep calling into this form after it
				// is disposed.
				appearanceService.Change -= OnAppearanceServiceChange;
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardItemWindow));
			this.sideBar = new SyriFen.Controls.SideBarControl();
			this.titleBar = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.dialogBackground = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.ellipsisLabel1 = new SyriFen.Controls.EllipsisLabel();
			this.browseButtonControl = new SyriFen.Controls.ButtonControl();
			this.labelTextBox = new SyriFen.Controls.TextBoxControl();
			this.targetLabel = new SyriFen.Controls.EllipsisLabel();
			this.actionComboBoxControl = new SyriFen.Controls.ComboBoxControl();
			this.ellipsisLabel2 = new SyriFen.Controls.EllipsisLabel();
			this.targetTextBoxControl = new SyriFen.Controls.TextBoxControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.gradientPanel.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackground.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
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
			this.sideBar.HasMinimizeButton = false;
			this.sideBar.MinimizeButton_ToolTip = "";
			this.sideBar.Name = "sideBar";
			this.sideBar.Resizable = false;
			this.sideBar.TabStop = false;
			this.sideBar.UserMovable = true;
			this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// titleBar
			// 
			this.titleBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titleBar, "titleBar");
			this.titleBar.LogoImage = ((System.Drawing.Image)(resources.GetObject("titleBar.LogoImage")));
			this.titleBar.Name = "titleBar";
			this.titleBar.TabStop = false;
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.controlBackground1);
			this.gradientPanel.Controls.Add(this.titleBar);
			this.gradientPanel.Controls.Add(this.dialogBackground);
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Image = null;
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Image = null;
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// dialogBackground
			// 
			resources.ApplyResources(this.dialogBackground, "dialogBackground");
			this.dialogBackground.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackground.Dark = false;
			this.dialogBackground.Name = "dialogBackground";
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.ellipsisLabel1);
			this.dialogInnerPanel1.Controls.Add(this.browseButtonControl);
			this.dialogInnerPanel1.Controls.Add(this.labelTextBox);
			this.dialogInnerPanel1.Controls.Add(this.targetLabel);
			this.dialogInnerPanel1.Controls.Add(this.actionComboBoxControl);
			this.dialogInnerPanel1.Controls.Add(this.ellipsisLabel2);
			this.dialogInnerPanel1.Controls.Add(this.targetTextBoxControl);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// ellipsisLabel1
			// 
			resources.ApplyResources(this.ellipsisLabel1, "ellipsisLabel1");
			this.ellipsisLabel1.Name = "ellipsisLabel1";
			this.ellipsisLabel1.WordWrap = false;
			// 
			// browseButtonControl
			// 
			this.browseButtonControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.browseButtonControl.DialogResult = System.Windows.Forms.DialogResult.None;
			this.browseButtonControl.Image = null;
			resources.ApplyResources(this.browseButtonControl, "browseButtonControl");
			this.browseButtonControl.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.browseButtonControl.Name = "browseButtonControl";
			this.browseButtonControl.Click += new System.EventHandler(this.OnBrowseButtonClick);
			// 
			// labelTextBox
			// 
			resources.ApplyResources(this.labelTextBox, "labelTextBox");
			this.labelTextBox.AllowDrop = true;
			this.labelTextBox.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.labelTextBox.Name = "labelTextBox";
			// 
			// targetLabel
			// 
			resources.ApplyResources(this.targetLabel, "targetLabel");
			this.targetLabel.Name = "targetLabel";
			this.targetLabel.WordWrap = false;
			// 
			// actionComboBoxControl
			// 
			this.actionComboBoxControl.AcceptKeyboardInput = true;
			this.actionComboBoxControl.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.actionComboBoxControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.actionComboBoxControl.DropDownWidth = 208;
			this.actionComboBoxControl.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.actionComboBoxControl, "actionComboBoxControl");
			this.actionComboBoxControl.MaxTextLength = 32767;
			this.actionComboBoxControl.Name = "actionComboBoxControl";
			this.actionComboBoxControl.SelectionStart = 0;
			this.actionComboBoxControl.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.actionComboBoxControl.TextAlignment = System.Drawing.StringAlignment.Near;
			this.actionComboBoxControl.SelectedIndexChanged += new System.EventHandler(this.OnActionSelectedIndexChanged);
			// 
			// ellipsisLabel2
			// 
			resources.ApplyResources(this.ellipsisLabel2, "ellipsisLabel2");
			this.ellipsisLabel2.Name = "ellipsisLabel2";
			this.ellipsisLabel2.WordWrap = false;
			// 
			// targetTextBoxControl
			// 
			resources.ApplyResources(this.targetTextBoxControl, "targetTextBoxControl");
			this.targetTextBoxControl.Name = "targetTextBoxControl";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// DashboardItemWindow
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DashboardItemWindow";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackground.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// In adding mode this is the blank item made by the parameterless constructor, filled in
		/// only if OK succeeded.
		/// </summary>
		public DashboardItem Item
		{
			get
			{
				return dashboardItem;
			}
		}

		/// <summary>
		/// The form has no border, yet still gets the system menu and minimize styles. Maximize is
		/// always cleared.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams p = base.CreateParams;
				// Together the two flags OR to 0x000A0000.
				p.Style |= 0x00080000 | 0x00020000; // WS_SYSMENU | WS_MINIMIZEBOX
				p.Style &= ~0x00010000; // WS_MAXIMIZEBOX
				return p;
			}
		}		

		protected override void OnActivated(EventArgs e)
		{
			// Undoes the dimming applied in OnDeactivate, so the side bar shows whether this
			// window is active.
			sideBar.Dimmed = false;
			base.OnActivated (e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			// Deactivation can arrive while the form is being disposed, after the side bar is
			// already gone.
			if(!disposed)
				sideBar.Dimmed = true;

			base.OnDeactivate(e);
		}

		void OnAppearanceServiceChange()
		{
			// Reapplies the current theme colours to the combo box, and Refresh repaints it with
			// them.
			actionComboBoxControl.ForeColor = AppColors.FlatControl.Text.Color;
			actionComboBoxControl.BackColor = AppColors.FlatControl.Basis.Color;			
			Refresh();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, leaving the dialog open with the
		/// error shown.
		/// </summary>
		void OnOkButtonClick(object sender, EventArgs e)
		{
			if(disposed)
				return;

			// Cleared first so an error from an earlier attempt does not linger after it is
			// corrected.
			errorProvider.Clear();

			// A label of only spaces trims to length zero and is rejected here.
			if(labelTextBox.Text.Trim().Length <= 0)
			{
				errorProvider.SetError(labelTextBox, LocalizationHelper.LoadString("dashboard_labeltooshort", ResourceHelper.GetResourceManager()));
				return;
			}

            if (!ValidTarget())
                return;

            // Reached only after both checks pass, so a failed check never leaves the item half
            // written. Example: "  Home  " is stored as "Home".
            dashboardItem.Name = labelTextBox.Text.Trim();

            dashboardItem.Target = targetTextBoxControl.Text.Trim();

            DashboardActionItem actionItem = actionComboBoxControl.SelectedItem as DashboardActionItem;
            // With no action selected, the item keeps its previous ActionId.
            if (actionItem != null)
                dashboardItem.ActionId = actionItem.Value.Id;

            // Records the outcome for the caller before the window closes.
            DialogResult = DialogResult.OK;
			// Hidden before Close so the window disappears straight away.
			Hide();
			Close();
		}

        /// <summary>
        /// Returns true when no action is selected or its target type is not handled below. Only
        /// the four listed types are checked.
        /// </summary>
        bool ValidTarget()
        {   
				DashboardActionItem actionItem = actionComboBoxControl.SelectedItem as DashboardActionItem;
				// The same trimmed text is written to the item on OK, so the check and the stored
				// value see identical input.
				string target = targetTextBoxControl.Text.Trim(); 
				if (actionItem != null) 
				{
					switch (actionItem.Value.TargetType)
					{
						case TargetType.PhoneNumber:
							// A SIP address passes even when the phone-number check fails.
							if ((target.Length > 0 && PhoneParser.IsValidPhone(target)) || AddressValidator.IsValidSipAddress(target))
								return true;
							errorProvider.SetError(targetTextBoxControl, LocalizationHelper.LoadString("entervalidphone", rm));
							return false;

						case TargetType.WebAddress:
							if (target.Length > 0)
							{
								if( Uri.IsWellFormedUriString(target, UriKind.Absolute) ||
									Uri.IsWellFormedUriString("http://" + target, UriKind.Absolute) )
									return true;
							}
							errorProvider.SetError(targetTextBoxControl, LocalizationHelper.LoadString("entervalidurl", rm));
							return false;

						case TargetType.ProgramPath:
							// File.Exists is false for a folder, so only an existing file passes.
							// The error is attached to the browse button, which the selection
							// handler shows for this type.
							if (target.Length > 0 && File.Exists(target))
								return true;
							else
								errorProvider.SetError(browseButtonControl, LocalizationHelper.LoadString("entervalidprogrampath", rm));

							return false;

						case TargetType.FolderPath:
							// Only an existing directory passes. An existing file path is
							// rejected.
							if (target.Length > 0 && Directory.Exists(target))
								return true;
							else
								errorProvider.SetError(browseButtonControl, LocalizationHelper.LoadString("entervalidfolder", rm));

							return false;
					}
				}
			return true;
		}
		
		/// <summary>
		/// Also reached from the side bar's close button. The item is not touched here.
		/// </summary>
		void OnCancelButtonClick(object sender, EventArgs e)
		{
			if(disposed)
				return;
		
			DialogResult = DialogResult.Cancel;
			Hide();
			Close();
		}		
									
		private void OnCloseButtonClick()
		{
			OnCancelButtonClick(this, EventArgs.Empty);
		}

		void OnActionSelectedIndexChanged(object sender, EventArgs e)
		{
			// Clears errors tied to the previous action's target type. A target type not listed
			// below leaves the label text and browse button as they were.
			errorProvider.Clear();

			DashboardActionItem item = actionComboBoxControl.SelectedItem as DashboardActionItem;
			if (item != null)
			{
				switch (item.Value.TargetType)
				{
					case TargetType.PhoneNumber:
						targetLabel.Text = LocalizationHelper.LoadString("phonenumberfield", rm);
						browseButtonControl.Visible = false;
						break;

					case TargetType.WebAddress:
						targetLabel.Text = LocalizationHelper.LoadString("urlfield", rm);
						browseButtonControl.Visible = false;
						break;

					case TargetType.ProgramPath:
						targetLabel.Text = LocalizationHelper.LoadString("programpathfield", rm);
						browseButtonControl.Visible = true;
						break;

					case TargetType.FolderPath:
						targetLabel.Text = LocalizationHelper.LoadString("folderpathfield", rm);
						browseButtonControl.Visible = true;
						break;
				}
			}

			// Adds a tooltip holding the full text only when the label's text is wider than the
			// label, so a clipped caption can still be read.
			Graphics g = this.CreateGraphics();
			try
			{
				// Example: a caption measured at 140 pixels in a label 120 pixels wide gets the
				// tooltip. One measured at 100 clears any tooltip left from an earlier selection.
				float textWidth = g.MeasureString(targetLabel.Text, targetLabel.Font).Width;
				if (textWidth > targetLabel.Size.Width)
				{
					ToolTips.SetToolTip(targetLabel, targetLabel.Text);
				}
				else
				{
					ToolTips.ClearToolTip(targetLabel);
				}

			}
			finally
			{
				// The Graphics object from CreateGraphics is released even if measuring throws.
				g.Dispose();
			}
		}

		private void OnBrowseButtonClick(object sender, EventArgs e)
		{
			DashboardActionItem item = actionComboBoxControl.SelectedItem as DashboardActionItem;
			if (item == null)
				return;

			// Only the two path types open a picker. For any other type the click does nothing,
			// and dismissing a picker leaves the target text as it was.
			if (item.Value.TargetType == TargetType.ProgramPath)
			{
				OpenFileDialog dlg = new OpenFileDialog();
				// Produces a two-entry filter such as "Executable files (*.EXE)|*.exe|All
				// files|*.*", using OS-culture strings.
				string filter = rm.GetString("executablefiles", OSCI) + " (*.EXE)|*.exe|";
				filter += rm.GetString("rs_all_files", OSCI) + "|*.*";
				dlg.Filter = filter;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					targetTextBoxControl.Text = dlg.FileName;
				}
			}
			else if (item.Value.TargetType == TargetType.FolderPath)
			{
				FolderBrowserDialog dlg = new FolderBrowserDialog();
				dlg.Description = LocalizationHelper.LoadString("dashboard_selectfolder", rm);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					targetTextBoxControl.Text = dlg.SelectedPath;
				}
			}
		}

		void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// If the service is not registered, a help request does nothing.
			ActionListService actionListService = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionListService != null)
			{
				// Opens the help page for the current mode: adding or editing.
				actionListService.ExecuteAction("ShowHelp", this, new object[] {helpString});
			}
		}

        /// <summary>
        /// Combo box entry. ToString supplies the text the combo box shows.
        /// </summary>
        class DashboardActionItem
        {
            /// <summary>
            /// Filled from the action's Description in the constructor.
            /// </summary>
            public readonly string Label;
            public readonly IDashboardAction Value;

            public DashboardActionItem(string label, IDashboardAction value)
            {
                Label = label;
                Value = value;
            }

            public override string ToString()
            {
                return Label;
            }
        }
	}
}
