/*
 * Shows one imported contact beside a numbered list of existing contacts and lets the user add it,
 * merge it into the chosen one, replace the chosen one, skip it, or cancel. The constructor fills
 * the combo box and selects merge by default. The OK handler raises one of the public delegates,
 * picked by the checked radio button. Cancel and the title-bar close raise SkipImports. Every exit
 * goes through ReleaseResourcesAndClose, whose Dispose raises OperationComplete, so a subscriber
 * for each delegate the user can trigger, and for OperationComplete, must be attached before the
 * dialog is shown.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Search;
using SyriFen.Contacts;
using static SyriFen.YA3.ContactImportCheckerService.ContactImportChecker;
using SyriFen.YA3.Shutters.ContactShutter;

namespace SyriFen.YA3.ContactImportCheckerService
{
	public class ImportDialog : Form
	{
		#region YA 3 stuff
		public SideBarControl sideBarControl1;
		public GradientPanel gradientPanel1;
		public TitlebarControl titlebarControl1;
		public DialogBackgroundControl dialogBackgroundControl1;
		public ControlBackground controlBackground1;
		public ButtonControl okButton;
		public ContactImportChecker.ShowAgainDelegate showAgain;

		private System.ComponentModel.IContainer components = null;

		public SyriFen.Contacts.IContact contact = null;
		protected bool userButtonClicked;

		public ContactImportChecker.MergeContactDelegate MergeContact;
		public ContactImportChecker.AddContactDelegate AddContact;
		public ContactImportChecker.ReplaceContactDelegate ReplaceContact;
		public ContactImportChecker.SkipImportsDelegate SkipImports;
		public ContactImportChecker.OperationCompleteDelegate OperationComplete;

		public int existingContactCount = 0;

		public SyriFen.Contacts.IContact importedContact;

		
		private SyriFen.Controls.ButtonControl button1;
		private SyriFen.Controls.ButtonControl button2;
		public SyriFen.Controls.ComboBoxControl comboBoxControl1;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private SyriFen.Controls.RadioButtonControl ReplaceContactRadioButton;
		private SyriFen.Controls.RadioButtonControl MergeContactRadioButton;
		private SyriFen.Controls.RadioButtonControl AddContactRadioButton;
		public SyriFen.Controls.ButtonControl skipButton;
		public SyriFen.Controls.ButtonControl cancelButton;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Same list the combo box was filled from; GetComboBoxSelectedContact reads it by the
		/// combo's SelectedIndex, so the two orders must line up.
		/// </summary>
		public ArrayList existingContacts;
		private string tooltip;
		private ContactInformationWindow importInfoWindow;
		private ContactInformationWindow existingInfoWindow;

		public ImportDialog()
		{
			DoGenericConstruction();
		}

		public ImportDialog( ArrayList existingContacts, SyriFen.Contacts.IContact import, bool multiple ) 
		{
			this.DoGenericConstruction();		

			this.existingContactCount = existingContacts.Count;		
			importedContact = import;
			this.existingContacts = existingContacts;

			label2.Text = import.FirstName+" "+import.LastName;

			// Walks the list from last to first, so the labels count down: with 3 contacts it
			// inserts element 2 as "3. …", then element 1 as "2. …", then element 0 as "1. …".
			for (int i = 0; i < existingContactCount; i++) 
			{				
				IContact contactItem = (IContact)existingContacts[existingContactCount - (i + 1)];
				this.comboBoxControl1.InsertItemIntoDropdownList(string.Format("{0}. {1} {2}",(existingContactCount-i),contactItem.FirstName,contactItem.LastName));
			}	
			
			// Assumes at least one existing contact, since index 0 is selected unconditionally.
			this.comboBoxControl1.SelectedIndex = 0;
			this.MergeContactRadioButton.Checked = true;

			if( multiple )
			{
				// Widens the button strip to three button widths plus 8 pixels so the otherwise
				// hidden skip button fits beside OK and Cancel.
				this.controlBackground1.Width = 3 * this.okButton.Width + 8;
				this.controlBackground1.Location = new Point( 157, 268 );
				this.skipButton.Visible = true;
			}
		}

		/// <summary>
		/// Shared by both constructors; InitializeComponent must run first because every following
		/// line touches controls it creates.
		/// </summary>
		public void DoGenericConstruction() 
		{
			InitializeComponent();
			
			this.Icon = App.AppIcon;

			// AppColors.Changed is static, so this handler keeps the form reachable until Dispose
			// removes it.
			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			this.comboBoxControl1.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;

			// Both detail windows exist from the start because each detail button reads the other
			// window's Location, even before that window has been shown.
			this.importInfoWindow = new ContactInformationWindow();
			this.existingInfoWindow = new ContactInformationWindow();
			this.tooltip = LocalizationHelper.LoadString("confirmimportdialoginfotooltip", ResourceHelper.GetResourceManager());
			this.toolTip1.SetToolTip(button1,tooltip);
			this.toolTip1.SetToolTip(button2,tooltip);
		}

		protected void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportDialog));
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.ReplaceContactRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.MergeContactRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.AddContactRadioButton = new SyriFen.Controls.RadioButtonControl();
			this.label4 = new SyriFen.Controls.FlatLabel();
			this.label3 = new SyriFen.Controls.FlatLabel();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.button2 = new SyriFen.Controls.ButtonControl();
			this.button1 = new SyriFen.Controls.ButtonControl();
			this.comboBoxControl1 = new SyriFen.Controls.ComboBoxControl();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.skipButton = new SyriFen.Controls.ButtonControl();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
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
			this.sideBarControl1.Resizable = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.dialogBackgroundControl1,
																						 this.titlebarControl1,
																						 this.controlBackground1});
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
			this.dialogBackgroundControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																								   this.ReplaceContactRadioButton,
																								   this.MergeContactRadioButton,
																								   this.AddContactRadioButton,
																								   this.label4,
																								   this.label3,
																								   this.label2,
																								   this.label1,
																								   this.button2,
																								   this.button1,
																								   this.comboBoxControl1});
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";

			// 
			// ReplaceContactRadioButton
			// 
			this.ReplaceContactRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.ReplaceContactRadioButton, "ReplaceContactRadioButton");
			this.ReplaceContactRadioButton.Name = "ReplaceContactRadioButton";
			this.ReplaceContactRadioButton.TabStop = true;
			// 
			// MergeContactRadioButton
			// 
			this.MergeContactRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.MergeContactRadioButton, "MergeContactRadioButton");
			this.MergeContactRadioButton.Name = "MergeContactRadioButton";
			this.MergeContactRadioButton.TabStop = true;
			// 
			// AddContactRadioButton
			// 
			this.AddContactRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.AddContactRadioButton, "AddContactRadioButton");
			this.AddContactRadioButton.Name = "AddContactRadioButton";
			this.AddContactRadioButton.TabStop = true;

			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.Transparent;
			this.button2.DialogResult = System.Windows.Forms.DialogResult.None;
			this.button2.Image = null;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.button2.Name = "button2";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Transparent;
			this.button1.DialogResult = System.Windows.Forms.DialogResult.None;
			this.button1.Image = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// comboBoxControl1
			// 
			this.comboBoxControl1.Border = true;
			this.comboBoxControl1.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.comboBoxControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxControl1.DropDownWidth = 160;
			this.comboBoxControl1.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.comboBoxControl1, "comboBoxControl1");
			this.comboBoxControl1.MaxTextLength = 32767;
			this.comboBoxControl1.Name = "comboBoxControl1";
			this.comboBoxControl1.SelectionStart = 0;
			this.comboBoxControl1.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.comboBoxControl1.TextAlignment = StringAlignment.Near;

			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			// 
			// controlBackground1
			// 
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.skipButton,
																							 this.cancelButton,
																							 this.okButton});
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.Name = "controlBackground1";
			// 
			// skipButton
			// 
			resources.ApplyResources(this.skipButton, "skipButton");
			this.skipButton.BackColor = System.Drawing.Color.Transparent;
			this.skipButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.skipButton.Image = null;
			this.skipButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.skipButton.Name = "skipButton";
			this.skipButton.Click += new System.EventHandler(this.skipButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Image = null;
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Image = null;
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// ImportDialog
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gradientPanel1,
																		  this.sideBarControl1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "ImportDialog";
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		private void OnStockPaintObjectsChanged() 
		{
			if (this.IsDisposed)
				return;

			// Re-reads the shared colour, and Invalidate(true) repaints the child controls as well
			// as the form.
			this.comboBoxControl1.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			Invalidate(true);
		}
		
		protected override void Dispose( bool disposing )
		{
			// The IsDisposed check makes a second Dispose(true) skip this block, so
			// OperationComplete is not raised again.
			if( disposing && !this.IsDisposed )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// Removing a new delegate instance works because delegates compare equal by target
				// and method.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

				if(this.importInfoWindow != null && !importInfoWindow.IsDisposed)
					this.importInfoWindow.Dispose();

				if(this.existingInfoWindow != null && !existingInfoWindow.IsDisposed)
					this.existingInfoWindow.Dispose();

				// Raised on every path that disposes the dialog, after the detail windows are
				// closed.
				this.OperationComplete();
			}
			base.Dispose( disposing );
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if(IsDisposed)
				return;
			

			//bring help up in answers
			ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			// When no ActionListService is registered, the event stays unhandled and falls through
			// to the default Form help handling.
			if (actionListService != null)
			{
				actionListService.ExecuteAction("ShowHelp", this, new object[]{"ImportPIM.html"});
				hevent.Handled = true;
			}

			if (!hevent.Handled)
				base.OnHelpRequested (hevent);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams params1 = base.CreateParams;
				params1.Style |= 0x000A0000;
				params1.Style &= ~0x00010000;
				return params1;
			}
		}

		/// <summary>
		/// These pairs only add or remove handlers on the public delegate fields; the same fields
		/// can also be assigned directly.
		/// </summary>
		public void SubscribeToAddContact( AddContactDelegate eventHandler )
		{
			AddContact += eventHandler;
		}

		public void UnsubscribeFromAddContact( AddContactDelegate eventHandler )
		{
			AddContact -= eventHandler;
		}

		public void SubscribeToMergeContact( MergeContactDelegate eventHandler )
		{
			MergeContact += eventHandler;
		}

		public void UnsubscribeFromMergeContact( MergeContactDelegate eventHandler )
		{
			MergeContact -= eventHandler;
		}

		public void SubscribeToReplaceContact( ReplaceContactDelegate eventHandler )
		{
			ReplaceContact += eventHandler;
		}

		public void UnsubscribeFromReplaceContact( ReplaceContactDelegate eventHandler )
		{
			ReplaceContact -= eventHandler;
		}
		public void SubscribeToSkipImports(SkipImportsDelegate eventHandler)
		{
			SkipImports += eventHandler;
		}

		public void UnsubscribeFromSkipImports(SkipImportsDelegate eventHandler)
		{
			SkipImports -= eventHandler;
		}

		public void SubscribeToOperationComplete( OperationCompleteDelegate completeDelegate)
		{
			OperationComplete += completeDelegate;
		}

		public IContact GetComboBoxSelectedContact()
		{
			return (IContact)existingContacts[comboBoxControl1.SelectedIndex];
		}

		/// <summary>
		/// infoWindow is passed by ref so a closed window can be replaced and the new instance
		/// stored back into the caller's field.
		/// </summary>
		private static void viewContactInformation( IContact contact, ref ContactInformationWindow infoWindow, Point otherWindowLocation )
		{
			if( infoWindow == null || infoWindow.IsDisposed )
				infoWindow = new ContactInformationWindow();

			infoWindow.SetContactAndViewType(contact, ViewType.Personal);
			infoWindow.EditMode = true;
			// Every window opens at (200, 220); it moves only when the other window sits at
			// exactly that point.
			Point initialLocation = new Point( 200, 220 );
			infoWindow.Location = initialLocation;
			if( infoWindow.Location == otherWindowLocation )
			{
				int newX, newY;
				int delta = 105;
				// Each axis moves back 105 unless that would reach 0 or less, in which case it
				// moves forward: (200, 220) becomes (95, 115).
				newX = infoWindow.Location.X - delta <= 0 ? infoWindow.Location.X + delta : infoWindow.Location.X - delta;
				newY = infoWindow.Location.Y - delta <= 0 ? infoWindow.Location.Y + delta : infoWindow.Location.Y - delta;
				infoWindow.Location = new Point(newX, newY);
			}

			infoWindow.Show();
			infoWindow.Activate();
		}
		#endregion


		/// <summary>
		/// The title-bar close counts as Cancel, so it also raises SkipImports.
		/// </summary>
		protected virtual void OnCloseButtonClick()
		{
			this.cancelButton_Click( null, null );
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.SkipImports();
			this.ReleaseResourcesAndClose();		
		}

		private void skipButton_Click(object sender, System.EventArgs e)
		{
			// Closes without raising any of the import delegates.
			this.ReleaseResourcesAndClose();		
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Add passes only the imported contact; merge and replace also pass the existing
			// contact selected in the combo box.
			if(AddContactRadioButton.Checked)
			{	
				this.AddContact( importedContact );						
			}
			else
			{
				IContact contact = this.GetComboBoxSelectedContact();
				if(MergeContactRadioButton.Checked)
				{
					this.MergeContact( importedContact, contact );				
				}
				else if(ReplaceContactRadioButton.Checked)
				{			
					this.ReplaceContact( importedContact, contact, false );				
				}
			}
			// Runs even when no radio button is checked, so the dialog still closes.
			this.ReleaseResourcesAndClose();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Passes the other window's position so the two detail windows do not open on top of
			// each other.
			viewContactInformation( importedContact, ref importInfoWindow, this.existingInfoWindow.Location );
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			IContact contact = this.GetComboBoxSelectedContact();
			viewContactInformation( contact, ref existingInfoWindow, this.importInfoWindow.Location );
		}

		/// <summary>
		/// Closing ends the modal loop first, so the windows it disabled are enabled again; Dispose(true)
		/// then closes the detail windows and raises OperationComplete.
		/// </summary>
		private void ReleaseResourcesAndClose()
		{
			this.Close();

			base.Dispose();
		}
	}
}
