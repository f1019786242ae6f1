/*
 * Shows a dial dialog whose text box is laid over the base form's inputComboBox by copying that
 * control's anchor, dock, location and size. Each text change updates the OK button and copies the
 * text into the base form's InputText. A bare Return in the text box, or an OK click, passes the
 * current text to DoCall. Cancel, the sidebar close and closing without a user button first set
 * the text to empty.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using SyriFen.Controls;

namespace SyriFen.YA3
{
	/// <summary>
	/// Dialog for entering a number to dial. OK or Return reports it through DoCall, and Cancel
	/// reports an empty string through DoCancel.
	/// </summary>
	public class PhoneEntryForm : PhoneEntryBaseForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly IContainer components;
		private ButtonControl cancelButton;
		private ButtonControl okButton;
		private ControlBackground controlBackground1;
		private TextBoxControl textBox;

		public PhoneEntryForm()
		{
			InitializeComponent();
			AcceptButton = okButton;
			CancelButton = cancelButton;
			// Must follow InitializeComponent, which creates controlBackground1 and puts it into
			// gradientPanel.
			AddControlButtons(ref controlBackground1);
		}
		protected override void OnInputTextBoxKeyDownEventHandler(object sender, KeyEventArgs e)
		{
			// Only a bare Return dials. Return with Ctrl, Shift or Alt is ignored.
			if ((e.KeyCode == Keys.Return) && !e.Control && !e.Shift && !e.Alt)
			{
				DoCall(this, new PhoneEntryClosedEventArgs(InputText));
			}

		}		
		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.textBox = new SyriFen.Controls.TextBoxControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.controlBackground1);
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			this.gradientPanel.Controls.SetChildIndex(this.controlBackground1, 0);
			// 
			// controlBackground1
			// 
			this.controlBackground1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Location = new System.Drawing.Point(110, 130);
			this.controlBackground1.Name = "controlBackground1";
			this.controlBackground1.Size = new System.Drawing.Size(157, 28);
			this.controlBackground1.TabIndex = 3;
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.okButton.Enabled = false;
			this.okButton.Image = null;
			this.okButton.Location = new System.Drawing.Point(2, 2);
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(76, 24);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Image = null;
			this.cancelButton.Location = new System.Drawing.Point(79, 2);
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(76, 24);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// textBox
			// 
			this.textBox.AcceptsTab = false;
			this.textBox.Anchor = this.inputComboBox.Anchor;
			this.textBox.Dock = this.inputComboBox.Dock;
			this.textBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox.HideSelection = true;
			this.textBox.Location = this.inputComboBox.Location;
			this.textBox.MaxLength = 32767;
			this.textBox.Multiline = false;
			this.textBox.Name = "textBox";
			this.textBox.PasswordChar = '\0';
			this.textBox.SelectAllOnFirstClick = false;
			this.textBox.Size = this.inputComboBox.Size;
			this.textBox.TabIndex = 1;
			this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.textBox.WordWrap = false;
			this.textBox.TextChanged += new EventHandler(textBox_TextChanged);
			this.textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
			// 
			// PhoneEntryForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(300, 163);
			this.Name = "PhoneEntryForm";
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// The setter writes the text box, which also raises textBox_TextChanged and so updates the
		/// OK button. It then writes the base form's copy, so both stay equal.
		/// </summary>
		public string InputText
		{
			get {return textBox.Text;	}
			set 
			{
				textBox.Text = value; 
				base.InputText = value;	
			}
		}
		private void OnOkButtonClick(object sender, System.EventArgs e)
		{
			DoCall(this, new PhoneEntryClosedEventArgs(InputText));
		}

		private void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			// Cleared first so the cancel event carries an empty string.
			InputText = "";
			DoCancel(this, new PhoneEntryClosedEventArgs(InputText));
		}
		protected override void OnSideBarCloseClick()
		{
			// Cleared before the base close handling runs, so later readers of InputText get an
			// empty string.
			InputText = "";
			base.OnSideBarCloseClick ();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing without using OK or Cancel also leaves empty input for the caller.
			if(!userButtonClicked)
			{
				InputText = "";
			}
			base.OnClosing (e);
		}

		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			// OK is enabled only while the text is non-empty. The designer starts it disabled.
			if(InputText.Length == 0)
			{
				okButton.Enabled = false;
			}
			else
			{
				okButton.Enabled = true;
			}
			// Keeps the base form's copy of the text in step with the text box.
			base.InputText = textBox.Text;
		}

		private void textBox_KeyDown(object sender, KeyEventArgs  e)
		{
			if ((e.KeyCode == Keys.Return) && !e.Control && !e.Shift && !e.Alt)
			{
				DoCall(this, new PhoneEntryClosedEventArgs(InputText));
			}
		}
	}
}
