/*
 * Shows a fixed-size dialog that asks for a free-text description and an email address, where the
 * send button closes it with OK and the other button, or Escape, closes it with Cancel. The
 * constructor builds the controls from the form's resources and can replace the detailed message.
 * On load, localized strings overwrite some captions, then the company and product placeholders
 * are replaced throughout the control tree. Callers read Description and Email after the dialog
 * closes.
 */
#region Imports

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

#endregion

namespace SyriFen.ErrorReporting
{
	class UserPromptForm : Form
	{
		private System.Windows.Forms.Panel topPanel;
		private System.Windows.Forms.Label lbllabel1;
		private System.Windows.Forms.TextBox descriptionTextBox;
		private System.Windows.Forms.Label lbllabel2;
		private System.Windows.Forms.Label lbllabel3;
		private System.Windows.Forms.Label lbllabel4;
		private System.Windows.Forms.TextBox emailTextBox;
		private System.Windows.Forms.Button sendButton;
		private System.Windows.Forms.Button dontSendButton;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label detailedMessageLabel;
		private string companyName;
		private string productName;

		#region Constructor

		internal UserPromptForm ( string companyName, string productName, string customDetailedMessage )
		{
			InitializeComponent();
			
			this.companyName = companyName;
			this.productName = productName;

			// A null message keeps the designer text; any supplied message still gets placeholder
			// replacement at load.
			if (customDetailedMessage != null)
			{
				detailedMessageLabel.Text = customDetailedMessage;
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Reads the text box directly, so it reflects whatever the user typed until the form is
		/// disposed.
		/// </summary>
		internal string Description
		{
			get
			{
				return descriptionTextBox.Text;
			}
		}

		internal string Email
		{
			get
			{
				return emailTextBox.Text;
			}
		}

		#endregion
	
		#region Method Overrides

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad (e);

			// Must run before the replacement below, so placeholders inside localized strings are
			// also replaced.
			UpdateText();

			RecursiveControlTextReplacement(this);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Walks the tree depth-first, starting with the form's own title; for example "[Product
		/// Name] error" with productName "Viewer" becomes "Viewer error".
		/// </summary>
		private void RecursiveControlTextReplacement(Control c)
		{
			c.Text = c.Text.Replace("[Company Name]", companyName);
			c.Text = c.Text.Replace("[Product Name]", productName);

			foreach(Control child in c.Controls)
			{
				RecursiveControlTextReplacement(child);
			}
		}

		/// <summary>
		/// This method updates the text on all the user controls from the localized messages
		/// </summary>
		private void UpdateText()
		{
			// Uses a different resource set from the designer's, so these values overwrite the
			// captions set in InitializeComponent.
			ResourceManager rM = new ResourceManager("CoreLibrary.Messages", Assembly.GetExecutingAssembly());

			lbllabel1.Text = rM.GetString("productname");
			lbllabel4.Text = rM.GetString("tellus");
			lbllabel3.Text = rM.GetString("whatyoudo");
			lbllabel2.Text = rM.GetString("emaillable");
			sendButton.Text = rM.GetString("send");
			dontSendButton.Text = rM.GetString("dontsend");
		}
		#endregion
		
		#region Auto-generated Designer Methods

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(UserPromptForm));
			this.topPanel = new System.Windows.Forms.Panel();
			this.lbllabel1 = new System.Windows.Forms.Label();
			this.descriptionTextBox = new System.Windows.Forms.TextBox();
			this.lbllabel2 = new System.Windows.Forms.Label();
			this.emailTextBox = new System.Windows.Forms.TextBox();
			this.sendButton = new System.Windows.Forms.Button();
			this.dontSendButton = new System.Windows.Forms.Button();
			this.lbllabel3 = new System.Windows.Forms.Label();
			this.lbllabel4 = new System.Windows.Forms.Label();
			this.detailedMessageLabel = new System.Windows.Forms.Label();
			this.topPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// topPanel
			// 
			this.topPanel.AccessibleDescription = ((string)(resources.GetObject("topPanel.AccessibleDescription")));
			this.topPanel.AccessibleName = ((string)(resources.GetObject("topPanel.AccessibleName")));
			this.topPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("topPanel.Anchor")));
			this.topPanel.AutoScroll = ((bool)(resources.GetObject("topPanel.AutoScroll")));
			this.topPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("topPanel.AutoScrollMargin")));
			this.topPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("topPanel.AutoScrollMinSize")));
			this.topPanel.BackColor = System.Drawing.SystemColors.ControlLight;
			this.topPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("topPanel.BackgroundImage")));
			this.topPanel.Controls.Add(this.lbllabel1);
			this.topPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("topPanel.Dock")));
			this.topPanel.Enabled = ((bool)(resources.GetObject("topPanel.Enabled")));
			this.topPanel.Font = ((System.Drawing.Font)(resources.GetObject("topPanel.Font")));
			this.topPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("topPanel.ImeMode")));
			this.topPanel.Location = ((System.Drawing.Point)(resources.GetObject("topPanel.Location")));
			this.topPanel.Name = "topPanel";
			this.topPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("topPanel.RightToLeft")));
			this.topPanel.Size = ((System.Drawing.Size)(resources.GetObject("topPanel.Size")));
			this.topPanel.TabIndex = ((int)(resources.GetObject("topPanel.TabIndex")));
			this.topPanel.Text = resources.GetString("topPanel.Text");
			this.topPanel.Visible = ((bool)(resources.GetObject("topPanel.Visible")));
			// 
			// lbllabel1
			// 
			this.lbllabel1.AccessibleDescription = ((string)(resources.GetObject("lbllabel1.AccessibleDescription")));
			this.lbllabel1.AccessibleName = ((string)(resources.GetObject("lbllabel1.AccessibleName")));
			this.lbllabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbllabel1.Anchor")));
			this.lbllabel1.AutoSize = ((bool)(resources.GetObject("lbllabel1.AutoSize")));
			this.lbllabel1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbllabel1.Dock")));
			this.lbllabel1.Enabled = ((bool)(resources.GetObject("lbllabel1.Enabled")));
			this.lbllabel1.Font = ((System.Drawing.Font)(resources.GetObject("lbllabel1.Font")));
			this.lbllabel1.Image = ((System.Drawing.Image)(resources.GetObject("lbllabel1.Image")));
			this.lbllabel1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel1.ImageAlign")));
			this.lbllabel1.ImageIndex = ((int)(resources.GetObject("lbllabel1.ImageIndex")));
			this.lbllabel1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbllabel1.ImeMode")));
			this.lbllabel1.Location = ((System.Drawing.Point)(resources.GetObject("lbllabel1.Location")));
			this.lbllabel1.Name = "lbllabel1";
			this.lbllabel1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbllabel1.RightToLeft")));
			this.lbllabel1.Size = ((System.Drawing.Size)(resources.GetObject("lbllabel1.Size")));
			this.lbllabel1.TabIndex = ((int)(resources.GetObject("lbllabel1.TabIndex")));
			this.lbllabel1.Text = resources.GetString("lbllabel1.Text");
			this.lbllabel1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel1.TextAlign")));
			this.lbllabel1.Visible = ((bool)(resources.GetObject("lbllabel1.Visible")));
			// 
			// descriptionTextBox
			// 
			this.descriptionTextBox.AccessibleDescription = ((string)(resources.GetObject("descriptionTextBox.AccessibleDescription")));
			this.descriptionTextBox.AccessibleName = ((string)(resources.GetObject("descriptionTextBox.AccessibleName")));
			this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("descriptionTextBox.Anchor")));
			this.descriptionTextBox.AutoSize = ((bool)(resources.GetObject("descriptionTextBox.AutoSize")));
			this.descriptionTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("descriptionTextBox.BackgroundImage")));
			this.descriptionTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("descriptionTextBox.Dock")));
			this.descriptionTextBox.Enabled = ((bool)(resources.GetObject("descriptionTextBox.Enabled")));
			this.descriptionTextBox.Font = ((System.Drawing.Font)(resources.GetObject("descriptionTextBox.Font")));
			this.descriptionTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("descriptionTextBox.ImeMode")));
			this.descriptionTextBox.Location = ((System.Drawing.Point)(resources.GetObject("descriptionTextBox.Location")));
			this.descriptionTextBox.MaxLength = ((int)(resources.GetObject("descriptionTextBox.MaxLength")));
			this.descriptionTextBox.Multiline = ((bool)(resources.GetObject("descriptionTextBox.Multiline")));
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.descriptionTextBox.PasswordChar = ((char)(resources.GetObject("descriptionTextBox.PasswordChar")));
			this.descriptionTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("descriptionTextBox.RightToLeft")));
			this.descriptionTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("descriptionTextBox.ScrollBars")));
			this.descriptionTextBox.Size = ((System.Drawing.Size)(resources.GetObject("descriptionTextBox.Size")));
			this.descriptionTextBox.TabIndex = ((int)(resources.GetObject("descriptionTextBox.TabIndex")));
			this.descriptionTextBox.Text = resources.GetString("descriptionTextBox.Text");
			this.descriptionTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("descriptionTextBox.TextAlign")));
			this.descriptionTextBox.Visible = ((bool)(resources.GetObject("descriptionTextBox.Visible")));
			this.descriptionTextBox.WordWrap = ((bool)(resources.GetObject("descriptionTextBox.WordWrap")));
			// 
			// lbllabel2
			// 
			this.lbllabel2.AccessibleDescription = ((string)(resources.GetObject("lbllabel2.AccessibleDescription")));
			this.lbllabel2.AccessibleName = ((string)(resources.GetObject("lbllabel2.AccessibleName")));
			this.lbllabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbllabel2.Anchor")));
			this.lbllabel2.AutoSize = ((bool)(resources.GetObject("lbllabel2.AutoSize")));
			this.lbllabel2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbllabel2.Dock")));
			this.lbllabel2.Enabled = ((bool)(resources.GetObject("lbllabel2.Enabled")));
			this.lbllabel2.Font = ((System.Drawing.Font)(resources.GetObject("lbllabel2.Font")));
			this.lbllabel2.Image = ((System.Drawing.Image)(resources.GetObject("lbllabel2.Image")));
			this.lbllabel2.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel2.ImageAlign")));
			this.lbllabel2.ImageIndex = ((int)(resources.GetObject("lbllabel2.ImageIndex")));
			this.lbllabel2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbllabel2.ImeMode")));
			this.lbllabel2.Location = ((System.Drawing.Point)(resources.GetObject("lbllabel2.Location")));
			this.lbllabel2.Name = "lbllabel2";
			this.lbllabel2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbllabel2.RightToLeft")));
			this.lbllabel2.Size = ((System.Drawing.Size)(resources.GetObject("lbllabel2.Size")));
			this.lbllabel2.TabIndex = ((int)(resources.GetObject("lbllabel2.TabIndex")));
			this.lbllabel2.Text = resources.GetString("lbllabel2.Text");
			this.lbllabel2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel2.TextAlign")));
			this.lbllabel2.Visible = ((bool)(resources.GetObject("lbllabel2.Visible")));
			// 
			// emailTextBox
			// 
			this.emailTextBox.AccessibleDescription = ((string)(resources.GetObject("emailTextBox.AccessibleDescription")));
			this.emailTextBox.AccessibleName = ((string)(resources.GetObject("emailTextBox.AccessibleName")));
			this.emailTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("emailTextBox.Anchor")));
			this.emailTextBox.AutoSize = ((bool)(resources.GetObject("emailTextBox.AutoSize")));
			this.emailTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("emailTextBox.BackgroundImage")));
			this.emailTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("emailTextBox.Dock")));
			this.emailTextBox.Enabled = ((bool)(resources.GetObject("emailTextBox.Enabled")));
			this.emailTextBox.Font = ((System.Drawing.Font)(resources.GetObject("emailTextBox.Font")));
			this.emailTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("emailTextBox.ImeMode")));
			this.emailTextBox.Location = ((System.Drawing.Point)(resources.GetObject("emailTextBox.Location")));
			this.emailTextBox.MaxLength = ((int)(resources.GetObject("emailTextBox.MaxLength")));
			this.emailTextBox.Multiline = ((bool)(resources.GetObject("emailTextBox.Multiline")));
			this.emailTextBox.Name = "emailTextBox";
			this.emailTextBox.PasswordChar = ((char)(resources.GetObject("emailTextBox.PasswordChar")));
			this.emailTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("emailTextBox.RightToLeft")));
			this.emailTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("emailTextBox.ScrollBars")));
			this.emailTextBox.Size = ((System.Drawing.Size)(resources.GetObject("emailTextBox.Size")));
			this.emailTextBox.TabIndex = ((int)(resources.GetObject("emailTextBox.TabIndex")));
			this.emailTextBox.Text = resources.GetString("emailTextBox.Text");
			this.emailTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("emailTextBox.TextAlign")));
			this.emailTextBox.Visible = ((bool)(resources.GetObject("emailTextBox.Visible")));
			this.emailTextBox.WordWrap = ((bool)(resources.GetObject("emailTextBox.WordWrap")));
			// 
			// sendButton
			// 
			this.sendButton.AccessibleDescription = ((string)(resources.GetObject("sendButton.AccessibleDescription")));
			this.sendButton.AccessibleName = ((string)(resources.GetObject("sendButton.AccessibleName")));
			this.sendButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("sendButton.Anchor")));
			this.sendButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("sendButton.BackgroundImage")));
			this.sendButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.sendButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("sendButton.Dock")));
			this.sendButton.Enabled = ((bool)(resources.GetObject("sendButton.Enabled")));
			this.sendButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("sendButton.FlatStyle")));
			this.sendButton.Font = ((System.Drawing.Font)(resources.GetObject("sendButton.Font")));
			this.sendButton.Image = ((System.Drawing.Image)(resources.GetObject("sendButton.Image")));
			this.sendButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("sendButton.ImageAlign")));
			this.sendButton.ImageIndex = ((int)(resources.GetObject("sendButton.ImageIndex")));
			this.sendButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("sendButton.ImeMode")));
			this.sendButton.Location = ((System.Drawing.Point)(resources.GetObject("sendButton.Location")));
			this.sendButton.Name = "sendButton";
			this.sendButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("sendButton.RightToLeft")));
			this.sendButton.Size = ((System.Drawing.Size)(resources.GetObject("sendButton.Size")));
			this.sendButton.TabIndex = ((int)(resources.GetObject("sendButton.TabIndex")));
			this.sendButton.Text = resources.GetString("sendButton.Text");
			this.sendButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("sendButton.TextAlign")));
			this.sendButton.Visible = ((bool)(resources.GetObject("sendButton.Visible")));
			// 
			// dontSendButton
			// 
			this.dontSendButton.AccessibleDescription = ((string)(resources.GetObject("dontSendButton.AccessibleDescription")));
			this.dontSendButton.AccessibleName = ((string)(resources.GetObject("dontSendButton.AccessibleName")));
			this.dontSendButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("dontSendButton.Anchor")));
			this.dontSendButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("dontSendButton.BackgroundImage")));
			this.dontSendButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.dontSendButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("dontSendButton.Dock")));
			this.dontSendButton.Enabled = ((bool)(resources.GetObject("dontSendButton.Enabled")));
			this.dontSendButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("dontSendButton.FlatStyle")));
			this.dontSendButton.Font = ((System.Drawing.Font)(resources.GetObject("dontSendButton.Font")));
			this.dontSendButton.Image = ((System.Drawing.Image)(resources.GetObject("dontSendButton.Image")));
			this.dontSendButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("dontSendButton.ImageAlign")));
			this.dontSendButton.ImageIndex = ((int)(resources.GetObject("dontSendButton.ImageIndex")));
			this.dontSendButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("dontSendButton.ImeMode")));
			this.dontSendButton.Location = ((System.Drawing.Point)(resources.GetObject("dontSendButton.Location")));
			this.dontSendButton.Name = "dontSendButton";
			this.dontSendButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("dontSendButton.RightToLeft")));
			this.dontSendButton.Size = ((System.Drawing.Size)(resources.GetObject("dontSendButton.Size")));
			this.dontSendButton.TabIndex = ((int)(resources.GetObject("dontSendButton.TabIndex")));
			this.dontSendButton.Text = resources.GetString("dontSendButton.Text");
			this.dontSendButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("dontSendButton.TextAlign")));
			this.dontSendButton.Visible = ((bool)(resources.GetObject("dontSendButton.Visible")));
			// 
			// lbllabel3
			// 
			this.lbllabel3.AccessibleDescription = ((string)(resources.GetObject("lbllabel3.AccessibleDescription")));
			this.lbllabel3.AccessibleName = ((string)(resources.GetObject("lbllabel3.AccessibleName")));
			this.lbllabel3.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbllabel3.Anchor")));
			this.lbllabel3.AutoSize = ((bool)(resources.GetObject("lbllabel3.AutoSize")));
			this.lbllabel3.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbllabel3.Dock")));
			this.lbllabel3.Enabled = ((bool)(resources.GetObject("lbllabel3.Enabled")));
			this.lbllabel3.Font = ((System.Drawing.Font)(resources.GetObject("lbllabel3.Font")));
			this.lbllabel3.Image = ((System.Drawing.Image)(resources.GetObject("lbllabel3.Image")));
			this.lbllabel3.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel3.ImageAlign")));
			this.lbllabel3.ImageIndex = ((int)(resources.GetObject("lbllabel3.ImageIndex")));
			this.lbllabel3.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbllabel3.ImeMode")));
			this.lbllabel3.Location = ((System.Drawing.Point)(resources.GetObject("lbllabel3.Location")));
			this.lbllabel3.Name = "lbllabel3";
			this.lbllabel3.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbllabel3.RightToLeft")));
			this.lbllabel3.Size = ((System.Drawing.Size)(resources.GetObject("lbllabel3.Size")));
			this.lbllabel3.TabIndex = ((int)(resources.GetObject("lbllabel3.TabIndex")));
			this.lbllabel3.Text = resources.GetString("lbllabel3.Text");
			this.lbllabel3.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel3.TextAlign")));
			this.lbllabel3.Visible = ((bool)(resources.GetObject("lbllabel3.Visible")));
			// 
			// lbllabel4
			// 
			this.lbllabel4.AccessibleDescription = ((string)(resources.GetObject("lbllabel4.AccessibleDescription")));
			this.lbllabel4.AccessibleName = ((string)(resources.GetObject("lbllabel4.AccessibleName")));
			this.lbllabel4.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbllabel4.Anchor")));
			this.lbllabel4.AutoSize = ((bool)(resources.GetObject("lbllabel4.AutoSize")));
			this.lbllabel4.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbllabel4.Dock")));
			this.lbllabel4.Enabled = ((bool)(resources.GetObject("lbllabel4.Enabled")));
			this.lbllabel4.Font = ((System.Drawing.Font)(resources.GetObject("lbllabel4.Font")));
			this.lbllabel4.Image = ((System.Drawing.Image)(resources.GetObject("lbllabel4.Image")));
			this.lbllabel4.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel4.ImageAlign")));
			this.lbllabel4.ImageIndex = ((int)(resources.GetObject("lbllabel4.ImageIndex")));
			this.lbllabel4.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbllabel4.ImeMode")));
			this.lbllabel4.Location = ((System.Drawing.Point)(resources.GetObject("lbllabel4.Location")));
			this.lbllabel4.Name = "lbllabel4";
			this.lbllabel4.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbllabel4.RightToLeft")));
			this.lbllabel4.Size = ((System.Drawing.Size)(resources.GetObject("lbllabel4.Size")));
			this.lbllabel4.TabIndex = ((int)(resources.GetObject("lbllabel4.TabIndex")));
			this.lbllabel4.Text = resources.GetString("lbllabel4.Text");
			this.lbllabel4.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbllabel4.TextAlign")));
			this.lbllabel4.Visible = ((bool)(resources.GetObject("lbllabel4.Visible")));
			// 
			// detailedMessageLabel
			// 
			this.detailedMessageLabel.AccessibleDescription = ((string)(resources.GetObject("detailedMessageLabel.AccessibleDescription")));
			this.detailedMessageLabel.AccessibleName = ((string)(resources.GetObject("detailedMessageLabel.AccessibleName")));
			this.detailedMessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("detailedMessageLabel.Anchor")));
			this.detailedMessageLabel.AutoSize = ((bool)(resources.GetObject("detailedMessageLabel.AutoSize")));
			this.detailedMessageLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("detailedMessageLabel.Dock")));
			this.detailedMessageLabel.Enabled = ((bool)(resources.GetObject("detailedMessageLabel.Enabled")));
			this.detailedMessageLabel.Font = ((System.Drawing.Font)(resources.GetObject("detailedMessageLabel.Font")));
			this.detailedMessageLabel.Image = ((System.Drawing.Image)(resources.GetObject("detailedMessageLabel.Image")));
			this.detailedMessageLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("detailedMessageLabel.ImageAlign")));
			this.detailedMessageLabel.ImageIndex = ((int)(resources.GetObject("detailedMessageLabel.ImageIndex")));
			this.detailedMessageLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("detailedMessageLabel.ImeMode")));
			this.detailedMessageLabel.Location = ((System.Drawing.Point)(resources.GetObject("detailedMessageLabel.Location")));
			this.detailedMessageLabel.Name = "detailedMessageLabel";
			this.detailedMessageLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("detailedMessageLabel.RightToLeft")));
			this.detailedMessageLabel.Size = ((System.Drawing.Size)(resources.GetObject("detailedMessageLabel.Size")));
			this.detailedMessageLabel.TabIndex = ((int)(resources.GetObject("detailedMessageLabel.TabIndex")));
			this.detailedMessageLabel.Text = resources.GetString("detailedMessageLabel.Text");
			this.detailedMessageLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("detailedMessageLabel.TextAlign")));
			this.detailedMessageLabel.Visible = ((bool)(resources.GetObject("detailedMessageLabel.Visible")));
			// 
			// UserPromptForm
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.dontSendButton;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.Add(this.detailedMessageLabel);
			this.Controls.Add(this.lbllabel4);
			this.Controls.Add(this.lbllabel3);
			this.Controls.Add(this.dontSendButton);
			this.Controls.Add(this.sendButton);
			this.Controls.Add(this.emailTextBox);
			this.Controls.Add(this.descriptionTextBox);
			this.Controls.Add(this.lbllabel2);
			this.Controls.Add(this.topPanel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "UserPromptForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.topPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
