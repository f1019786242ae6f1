/*
 * Collects a phone number for call forwarding on a form shown above the toolbar. The base form
 * reports text changes through InputChanged, which enables OK only while PhoneParser accepts the
 * current text. Enter in the input box or an OK click passes the text to the base DoCall. Cancel
 * or Escape passes it to DoCancel.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	using SyriFen.Controls;
	using SyriFen.Library;
	using SyriFen.Text;

	// class ForwardPhoneEntryForm.  This class displays a form on top of
	// the toolbar that is used to get information from the user.
	public class ForwardPhoneEntryForm : PhoneEntryBaseForm
	{
		private System.ComponentModel.IContainer components = null;
		private SyriFen.Controls.ButtonControl cancelButton;
		private SyriFen.Controls.ButtonControl okButton;
		private SyriFen.Controls.ControlBackground controlBackground1;
		
		#region +++ public ForwardPhoneEntryForm ()
		/// <summary>
		/// Initializes a new instance of the <see cref="ForwardPhoneEntryForm"/> class.
		/// </summary>
		public ForwardPhoneEntryForm()
		{
			InitializeComponent();
			// The AcceptButton and the CancelButton are buttons on the form
			// that respond to the enter key and the escape key.
			Icon = SyriFen.Framework.App.AppIcon;
			// The OK button's DialogResult is None, so accepting with Enter or a click does not
			// set the form's DialogResult by itself; the result comes only from OnOkButtonClick
			// calling DoCall.
			this.AcceptButton = this.okButton;
			// The cancel button carries DialogResult.Cancel, so Escape or a click also sets the
			// form's DialogResult besides running OnCancelButtonClick.
			this.CancelButton = this.cancelButton;
			// Add the derived button controls, if any, to the button group.
			this.AddControlButtons(ref this.controlBackground1);
			// Set the HelpString property.
			// This is the name of the file or URI to display when the user
			// presses the help key.
			this.HelpString = "CallForward.html";
		}
		#endregion +++

		#region +++ protected override void Dispose(bool disposing)
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose; the base class is
			// disposed on both paths.
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion +++

		#region +++ Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForwardPhoneEntryForm));
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.controlBackground1);
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
            this.gradientPanel.Controls.SetChildIndex(this.controlBackground1, 0);
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Image = null;
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Image = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// ForwardPhoneEntryForm
			// 
			resources.ApplyResources(this, "$this");
			this.KeyPreview = false;
			this.Name = "ForwardPhoneEntryForm";
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region +++ protected override void InputChanged()
		protected override void InputChanged()
		{
			// Validity is recomputed on every change, so clearing or editing the text can disable
			// OK again; the base handler runs after the button state is already current.
			this.okButton.Enabled = PhoneParser.IsValidPhone(this.InputText);
			base.InputChanged ();
		}
		#endregion +++

		#region +++ protected override void OnInputTextBoxKeyDownEventHandler (object sender, global::System.Windows.Forms.KeyEventArgs e)
		protected override void OnInputTextBoxKeyDownEventHandler (object sender, KeyEventArgs e)
		{
			// This override does not call the base key handler, so all base key handling in the
			// input box is replaced. Only Return acts, and only while the last validation passed;
			// invalid text is ignored rather than reported.
			if (e.KeyCode == Keys.Return && this.okButton.Enabled)
			{
				base.DoCall (this, new PhoneEntryClosedEventArgs (this.InputText));
			}
		}
		#endregion +++

		#region +++ private void OnOkButtonClick(object sender, EventArgs e)
		private void OnOkButtonClick(object sender, EventArgs e)
		{
			base.DoCall (this, new PhoneEntryClosedEventArgs (this.InputText));
		}
		#endregion +++

		#region +++ private void OnCancelButtonClick (object sender, EventArgs e)
		private void OnCancelButtonClick (object sender, EventArgs e)
		{
			// The current text is passed even on cancel, so handlers can see what was typed.
			base.DoCancel (this, new PhoneEntryClosedEventArgs (this.InputText));
		}
		#endregion +++
	}
}
