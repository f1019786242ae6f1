/*
 * Shows a borderless dialog with ten checkboxes, grouped into contact name, corporate and personal
 * panels, that choose which contact fields feed search indexing. The caller assigns KMSettings
 * before the form loads. OnLoad copies its flags into the checkboxes, and OnUpdate copies them
 * back only when OK is clicked. OK and Cancel both end in FireClosing, which passes the clicked
 * button's DialogResult to the callback given to the constructor. A disposed flag, set first in
 * Dispose, makes most handlers return at once after the controls are released. The form also
 * listens to the shared AppColors.Changed event and repaints itself when it fires.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Search.KMSearch;
using SyriFen.Search;
using System.Runtime.Remoting.Messaging;

namespace SyriFen.KMUserInterface.PropertySheet
{
	/// <summary>
	/// Dialog for choosing the contact fields used for search indexing.
	/// </summary>
	public class KMPropertySheetIndexCriteria : Form
	{
		ProcessIndexCriteriaResult call_back;

		/// <summary>
		/// Public so the caller can set it between construction and display and read the updated
		/// flags from it once the callback reports OK.
		/// </summary>
		public KMIndexSettings KMSettings;

		/// <summary>
		/// Checked at the start of OnUpdate, OnClose, both title bar handlers, the colour handler
		/// and OnHelpRequested.
		/// </summary>
		bool disposed;

		#region Constructor and destructor
		/// <summary>
		/// call_back receives OK or Cancel once the user decides; the form keeps the reference
		/// until disposed.
		/// </summary>
		public KMPropertySheetIndexCriteria(ProcessIndexCriteriaResult call_back)
		{
			this.call_back = call_back;
			// With UserPaint, AllPaintingInWmPaint and Opaque the background is not erased
			// separately, and double buffering removes flicker when the themed controls repaint.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			disposed = false;

			// The handler must be removed in Dispose, otherwise the shared AppColors event keeps
			// this form alive and calls it after disposal.
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			// These two handlers switch the side bar between its dimmed and normal look, and both
			// are unhooked in Dispose.
			Activated += new EventHandler(OnKMPropertySheetIndexCriteriaActivated);
			Deactivate += new EventHandler(OnKMPropertySheetIndexCriteriaDeactivate);
		}

		protected override void Dispose(bool disposing)
		{
			// Set before the child controls are released so any handler still queued sees the flag
			// and returns early.
			disposed = true;
			// When disposing is false, only the flag is set here and the controls and event hooks
			// are left untouched.
			if(disposing)
			{
				// Dropping the callback stops the form from holding on to the caller's delegate
				// target after it closes.
				call_back = null;
				// Each control is disposed and its field set to null, so a second call to Dispose
				// skips it and does not dispose it twice.
				if(dialogBackgroundControl != null)
				{dialogBackgroundControl.Dispose();dialogBackgroundControl = null;}
				if(gradientPanel != null)
				{gradientPanel.Dispose();gradientPanel = null;}
				if(sideBarControl != null)
				{sideBarControl.Dispose();sideBarControl = null;}
				if(titlebarControl != null)
				{titlebarControl.Dispose();titlebarControl = null;}
				if(dialogInnerPanel1 != null)
				{dialogInnerPanel1.Dispose();dialogInnerPanel1 = null;}
				if(dialogInnerPanel2 != null)
				{dialogInnerPanel2.Dispose();dialogInnerPanel2 = null;}
				if(dialogInnerPanel3 != null)
				{dialogInnerPanel3.Dispose();dialogInnerPanel3 = null;}
				if(controlBackground1 != null)
				{controlBackground1.Dispose();controlBackground1 = null;}
				if(checkboxFirstName != null)
				{checkboxFirstName.Dispose();checkboxFirstName = null;}
				if(checkBoxLastName != null)
				{checkBoxLastName.Dispose();checkBoxLastName = null;}
				if(buttonCancel != null)
				{buttonCancel.Dispose();buttonCancel = null;}
				if(buttonOK != null)
				{buttonOK.Dispose();buttonOK = null;}
 
				if(labelContactName != null)
				{labelContactName.Dispose();labelContactName = null;}
				if(checkBoxFirstNameLastName != null)
				{checkBoxFirstNameLastName.Dispose();checkBoxFirstNameLastName = null;}
				if(checkBoxLastNameFirstName != null)
				{checkBoxLastNameFirstName.Dispose();checkBoxLastNameFirstName = null;}
				if(labelCorporateInformation != null)
				{labelCorporateInformation.Dispose();labelCorporateInformation = null;}
				if(labelPersonalInformation != null)
				{labelPersonalInformation.Dispose();labelPersonalInformation = null;}
				if(checkBoxEmailAddress != null)
				{checkBoxEmailAddress.Dispose();checkBoxEmailAddress = null;}
				if(checkBoxPhoneNumber != null)
				{checkBoxPhoneNumber.Dispose();checkBoxPhoneNumber = null;}
				if(checkBoxCompanyName != null)
				{checkBoxCompanyName.Dispose();checkBoxCompanyName = null;}
				if(checkBoxMSNID != null)
				{checkBoxMSNID.Dispose();checkBoxMSNID = null;}
				if(checkBoxPersonalPhoneNumber != null)
				{checkBoxPersonalPhoneNumber.Dispose();checkBoxPersonalPhoneNumber = null;}
				if(checkBoxPersonalEmailAddress != null)
				{checkBoxPersonalEmailAddress.Dispose();checkBoxPersonalEmailAddress = null;}
				if(labelMessage != null)
				{labelMessage.Dispose();labelMessage = null;}

				// A new delegate over the same target and method compares equal, so this removes
				// the one added in the constructor.
				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
				Activated -= new EventHandler(OnKMPropertySheetIndexCriteriaActivated);
				Deactivate -= new EventHandler(OnKMPropertySheetIndexCriteriaDeactivate);
			}
			base.Dispose (disposing);
		}
		#endregion

		#region UI Declarations

		SideBarControl sideBarControl;
		GradientPanel gradientPanel;
		ControlBackground controlBackground1;
		ButtonControl buttonCancel;
		ButtonControl buttonOK;		
		DialogBackgroundControl dialogBackgroundControl;
		DialogInnerPanel dialogInnerPanel3;
		DialogInnerPanel dialogInnerPanel2;
		DialogInnerPanel dialogInnerPanel1;
		FlatLabel labelPersonalInformation;
		CheckBoxControl checkBoxMSNID;
		CheckBoxControl checkBoxPersonalPhoneNumber;
		CheckBoxControl checkBoxPersonalEmailAddress;
		FlatLabel labelCorporateInformation;
		CheckBoxControl checkBoxEmailAddress;
		CheckBoxControl checkBoxPhoneNumber;
		CheckBoxControl checkBoxCompanyName;
		FlatLabel labelContactName;
		CheckBoxControl checkBoxLastNameFirstName;
		CheckBoxControl checkBoxFirstNameLastName;
		CheckBoxControl checkBoxLastName;
		CheckBoxControl checkboxFirstName;
		FlatLabel labelMessage;
		TitlebarControl titlebarControl;
		#endregion

		#region Helper Methods

		/// <summary>
		/// Builds the control tree: the side bar and a gradient panel that holds the title bar, the
		/// three checkbox panels with the message label, and the OK/Cancel strip. Most sizes,
		/// positions and captions come from the form's resources through ApplyResources, so the
		/// checkbox texts are in the resource file, not in code. Layout is suspended while controls
		/// are nested and resumed at the end, so the tree is laid out once.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KMPropertySheetIndexCriteria));
			this.sideBarControl = new SyriFen.Controls.SideBarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.buttonCancel = new SyriFen.Controls.ButtonControl();
			this.buttonOK = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel3 = new SyriFen.Controls.DialogInnerPanel();
			this.labelPersonalInformation = new SyriFen.Controls.FlatLabel();
			this.checkBoxMSNID = new SyriFen.Controls.CheckBoxControl();
			this.checkBoxPersonalPhoneNumber = new SyriFen.Controls.CheckBoxControl();
			this.checkBoxPersonalEmailAddress = new SyriFen.Controls.CheckBoxControl();
			this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
			this.labelCorporateInformation = new SyriFen.Controls.FlatLabel();
			this.checkBoxEmailAddress = new SyriFen.Controls.CheckBoxControl();
			this.checkBoxPhoneNumber = new SyriFen.Controls.CheckBoxControl();
			this.checkBoxCompanyName = new SyriFen.Controls.CheckBoxControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.labelContactName = new SyriFen.Controls.FlatLabel();
			this.checkBoxLastNameFirstName = new SyriFen.Controls.CheckBoxControl();
			this.checkBoxFirstNameLastName = new SyriFen.Controls.CheckBoxControl();
			this.checkBoxLastName = new SyriFen.Controls.CheckBoxControl();
			this.checkboxFirstName = new SyriFen.Controls.CheckBoxControl();
			this.labelMessage = new SyriFen.Controls.FlatLabel();
			this.titlebarControl = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackgroundControl.SuspendLayout();
			this.dialogInnerPanel3.SuspendLayout();
			this.dialogInnerPanel2.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl
			// 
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
			this.sideBarControl.UserMovable = true;
			this.sideBarControl.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarMinimizeClicked);
			this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarClose);
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.controlBackground1);
			this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
			this.gradientPanel.Controls.Add(this.titlebarControl);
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
			this.controlBackground1.Controls.Add(this.buttonCancel);
			this.controlBackground1.Controls.Add(this.buttonOK);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.SystemColors.Control;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = null;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.OnClose);
			// 
			// buttonOK
			// 
			this.buttonOK.BackColor = System.Drawing.SystemColors.Control;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Image = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.OnUpdate);
			// 
			// dialogBackgroundControl
			// 
			resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
			this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel3);
			this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel2);
			this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl.Controls.Add(this.labelMessage);
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			// 
			// dialogInnerPanel3
			// 
			this.dialogInnerPanel3.Controls.Add(this.labelPersonalInformation);
			this.dialogInnerPanel3.Controls.Add(this.checkBoxMSNID);
			this.dialogInnerPanel3.Controls.Add(this.checkBoxPersonalPhoneNumber);
			this.dialogInnerPanel3.Controls.Add(this.checkBoxPersonalEmailAddress);
			this.dialogInnerPanel3.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel3, "dialogInnerPanel3");
			this.dialogInnerPanel3.Name = "dialogInnerPanel3";
			// 
			// labelPersonalInformation
			// 
			resources.ApplyResources(this.labelPersonalInformation, "labelPersonalInformation");
			this.labelPersonalInformation.Name = "labelPersonalInformation";
			// 
			// checkBoxMSNID
			// 
			resources.ApplyResources(this.checkBoxMSNID, "checkBoxMSNID");
			this.checkBoxMSNID.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxMSNID.Name = "checkBoxMSNID";
			// 
			// checkBoxPersonalPhoneNumber
			// 
			resources.ApplyResources(this.checkBoxPersonalPhoneNumber, "checkBoxPersonalPhoneNumber");
			this.checkBoxPersonalPhoneNumber.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxPersonalPhoneNumber.Name = "checkBoxPersonalPhoneNumber";
			// 
			// checkBoxPersonalEmailAddress
			// 
			resources.ApplyResources(this.checkBoxPersonalEmailAddress, "checkBoxPersonalEmailAddress");
			this.checkBoxPersonalEmailAddress.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxPersonalEmailAddress.Name = "checkBoxPersonalEmailAddress";
			// 
			// dialogInnerPanel2
			// 
			this.dialogInnerPanel2.Controls.Add(this.labelCorporateInformation);
			this.dialogInnerPanel2.Controls.Add(this.checkBoxEmailAddress);
			this.dialogInnerPanel2.Controls.Add(this.checkBoxPhoneNumber);
			this.dialogInnerPanel2.Controls.Add(this.checkBoxCompanyName);
			this.dialogInnerPanel2.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// labelCorporateInformation
			// 
			resources.ApplyResources(this.labelCorporateInformation, "labelCorporateInformation");
			this.labelCorporateInformation.Name = "labelCorporateInformation";
			// 
			// checkBoxEmailAddress
			// 
			resources.ApplyResources(this.checkBoxEmailAddress, "checkBoxEmailAddress");
			this.checkBoxEmailAddress.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxEmailAddress.Name = "checkBoxEmailAddress";
			// 
			// checkBoxPhoneNumber
			// 
			resources.ApplyResources(this.checkBoxPhoneNumber, "checkBoxPhoneNumber");
			this.checkBoxPhoneNumber.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxPhoneNumber.Name = "checkBoxPhoneNumber";
			// 
			// checkBoxCompanyName
			// 
			resources.ApplyResources(this.checkBoxCompanyName, "checkBoxCompanyName");
			this.checkBoxCompanyName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxCompanyName.Name = "checkBoxCompanyName";
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.labelContactName);
			this.dialogInnerPanel1.Controls.Add(this.checkBoxLastNameFirstName);
			this.dialogInnerPanel1.Controls.Add(this.checkBoxFirstNameLastName);
			this.dialogInnerPanel1.Controls.Add(this.checkBoxLastName);
			this.dialogInnerPanel1.Controls.Add(this.checkboxFirstName);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// labelContactName
			// 
			resources.ApplyResources(this.labelContactName, "labelContactName");
			this.labelContactName.Name = "labelContactName";
			// 
			// checkBoxLastNameFirstName
			// 
			resources.ApplyResources(this.checkBoxLastNameFirstName, "checkBoxLastNameFirstName");
			this.checkBoxLastNameFirstName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxLastNameFirstName.Name = "checkBoxLastNameFirstName";
			// 
			// checkBoxFirstNameLastName
			// 
			resources.ApplyResources(this.checkBoxFirstNameLastName, "checkBoxFirstNameLastName");
			this.checkBoxFirstNameLastName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxFirstNameLastName.Name = "checkBoxFirstNameLastName";
			// 
			// checkBoxLastName
			// 
			resources.ApplyResources(this.checkBoxLastName, "checkBoxLastName");
			this.checkBoxLastName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxLastName.Name = "checkBoxLastName";
			// 
			// checkboxFirstName
			// 
			resources.ApplyResources(this.checkboxFirstName, "checkboxFirstName");
			this.checkboxFirstName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkboxFirstName.Name = "checkboxFirstName";
			// 
			// labelMessage
			// 
			resources.ApplyResources(this.labelMessage, "labelMessage");
			this.labelMessage.Name = "labelMessage";
			// 
			// titlebarControl
			// 
			this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			// 
			// KMPropertySheetIndexCriteria
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBarControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "KMPropertySheetIndexCriteria";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.OnLoad);
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackgroundControl.ResumeLayout(false);
			this.dialogInnerPanel3.ResumeLayout(false);
			this.dialogInnerPanel2.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// call_back is null after Dispose; every caller checks the disposed flag first so this is
		/// not reached then.
		/// </summary>
		void FireClosing(System.Windows.Forms.DialogResult res)
		{
			call_back(res);
		}

		void OnUpdate(object sender, System.EventArgs e)
		{
			// After disposal the checkboxes are null, so reading them here would throw.
			if(disposed) return;

			// KMSettings must be assigned by the caller before the OK click; the settings are only
			// written back on OK, never on Cancel or close.
			KMSettings.IndexOnFirstName = checkboxFirstName.Checked;
			KMSettings.IndexOnLastName = checkBoxLastName.Checked;
			KMSettings.IndexOnFirstNameLastName = checkBoxFirstNameLastName.Checked;
			KMSettings.IndexOnLastNameFirstName = checkBoxLastNameFirstName.Checked;
			KMSettings.IndexOnEmailAddress = checkBoxEmailAddress.Checked;
			KMSettings.IndexOnPhoneNumber = checkBoxPhoneNumber.Checked;
			KMSettings.IndexOnCompanyName = checkBoxCompanyName.Checked;

			// These three come from the personal information panel; the four above them are the
			// name checkboxes and the three after those are the corporate ones.
			KMSettings.IndexOnMSNID = checkBoxMSNID.Checked;
			KMSettings.IndexOnPersonalPhoneNumber = checkBoxPersonalPhoneNumber.Checked;
			KMSettings.IndexOnPersonalEmailAddress = checkBoxPersonalEmailAddress.Checked;

			// The caller learns the outcome only through this callback, not from ShowDialog alone.
			FireClosing(buttonOK.DialogResult);
		}		

		/// <summary>
		/// Bound to the Cancel button's Click and reused by OnTitleBarClose; it reports Cancel and
		/// leaves KMSettings exactly as OnLoad read it.
		/// </summary>
		void OnClose(object sender, System.EventArgs e)
		{
			if(disposed) return;
			FireClosing(buttonCancel.DialogResult);
		}

		/// <summary>
		/// Sets the window state directly because the form has no border and shows no system
		/// minimize box.
		/// </summary>
		void OnTitleBarMinimizeClicked()
		{
			if(disposed) return;
			WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// The close button on the side bar is treated as Cancel, so the settings stay as loaded.
		/// </summary>
		void OnTitleBarClose()
		{
			if(disposed) return;
			OnClose(this,EventArgs.Empty);
		}

		[OneWay]
		void OnStockPaintObjectsChanged()
		{
			if(disposed)return;
			// Invalidate(true) also invalidates every child control, so the panels, buttons and
			// checkboxes all repaint with the changed colours.
			Invalidate(true);
		}


		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if(disposed) return;

			// Help is shown through a registered action service; if none is registered the request
			// falls through to the base handler alone.
			Framework.ActionListService service =(SyriFen.Framework.ActionListService)
				SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);
			if(service!=null)
				service.ExecuteAction("ShowHelp",this,new object[]{"IndexCriteria.html"});
			
			// The base call runs after the help action, so any handler on the HelpRequested event
			// is still raised.
			base.OnHelpRequested(hevent);
		}
		#endregion

		/// <summary>
		/// The side bar is drawn dimmed while another window has focus and restored when this one
		/// is activated again.
		/// </summary>
		private void OnKMPropertySheetIndexCriteriaActivated(object sender, EventArgs e)
		{
			sideBarControl.Dimmed = false;		
		}

		private void OnKMPropertySheetIndexCriteriaDeactivate(object sender, EventArgs e)
		{
			sideBarControl.Dimmed = true;	
		}

		/// <summary>
		/// KMSettings must be set before the form loads, as each checkbox is filled from it here.
		/// The ten fields match those written back in OnUpdate and must be kept in step with them.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			checkboxFirstName.Checked = KMSettings.IndexOnFirstName;
			checkBoxLastName.Checked = KMSettings.IndexOnLastName;
			checkBoxFirstNameLastName.Checked = KMSettings.IndexOnFirstNameLastName;
			checkBoxLastNameFirstName.Checked = KMSettings.IndexOnLastNameFirstName;
			checkBoxEmailAddress.Checked = KMSettings.IndexOnEmailAddress;
			checkBoxPhoneNumber.Checked = KMSettings.IndexOnPhoneNumber;
			checkBoxCompanyName.Checked = KMSettings.IndexOnCompanyName;
			
			// Load runs before the form is first shown, so the user sees the stored choices from
			// the start and never a default state.
			checkBoxMSNID.Checked = KMSettings.IndexOnMSNID;
			checkBoxPersonalPhoneNumber.Checked = KMSettings.IndexOnPersonalPhoneNumber;
			checkBoxPersonalEmailAddress.Checked = KMSettings.IndexOnPersonalEmailAddress;
		}

	}
}
