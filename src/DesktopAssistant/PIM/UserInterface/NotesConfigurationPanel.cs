/*
 * Settings panel for the Notes PIM source that edits only a password, read from the source's
 * stored configuration. TryOpenSource copies the box into testedPassword, builds a PIMConfig
 * holding just that password, closes the source found as "lotusnotes", assigns the config and
 * reopens it. ApplySettings reopens only when the box differs from testedPassword or the last open
 * failed, then commits testedPassword as originalPassword. CancelSettings puts originalPassword
 * back and applies it, ignoring any failure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;


using SyriFen.Search;
using SyriFen.Controls.Library;
using SyriFen.Controls;
using SyriFen.Search.Engine;
using SyriFen.PIM;
using SyriFen.Library;

namespace SyriFen.DesktopAssistant.PIM.UserInterface
{
	/// <summary>
	/// Summary description for NotesConfigurationPanel.
	/// </summary>
	public class NotesConfigurationPanel : IPIMConfigurationPanel
	{
		private const int WS_EX_LAYOUTRTL = 0x00400000;
		private const int WS_EX_NOINHERITLAYOUT = 0x00100000;

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private SyriFen.Controls.TextBoxControl textBoxPassword;
		private SyriFen.Controls.ButtonControl testSettingsButton;

		/// <summary>
		/// CancelSettings restores originalPassword. testedPassword is the value last passed to the
		/// source, and ApplySettings compares the box against it.
		/// </summary>
		string originalPassword;
		string testedPassword;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;

				if (!this.DesignMode) // Check that the control is not in the designer
				{
					if (this.RightToLeft == RightToLeft.Yes)
					{
						cp.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
					}
				} // if (!this.DesignMode)
				return cp;
			}
		}

		/// <summary>
		/// Stays true until an open attempt fails. After a failure, the next ApplySettings retries
		/// even if the password is unchanged.
		/// </summary>
		private bool tryOpenSourceSucceed = true;


		public NotesConfigurationPanel()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Load data
			
			PIMConfig config = ((IPIMSource)PIMSources.LotusNotes).Configuration;

			// The configuration is used without a null check, so the source must already have one
			// when the panel is built. A Data value that is not a string gives a null password.
			originalPassword = config["Password"].Data as string;
            testedPassword = originalPassword;
            textBoxPassword.Text = testedPassword;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotesConfigurationPanel));
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.textBoxPassword = new SyriFen.Controls.TextBoxControl();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.testSettingsButton = new SyriFen.Controls.ButtonControl();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBoxPassword
			// 
			resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
			this.textBoxPassword.Name = "textBoxPassword";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// testSettingsButton
			// 
			resources.ApplyResources(this.testSettingsButton, "testSettingsButton");
			this.testSettingsButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.testSettingsButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.testSettingsButton.Image = null;
			this.testSettingsButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.testSettingsButton.Name = "testSettingsButton";
			this.testSettingsButton.Click += new System.EventHandler(this.testSettingsButton_Click);
			// 
			// NotesConfigurationPanel
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.Controls.Add(this.testSettingsButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.label2);
			this.Name = "NotesConfigurationPanel";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}

		private void testSettingsButton_Click(object sender, System.EventArgs e)
		{
			FireTestSettingsEvent();
		}

		public override void ApplySettings()
		{
			// If TryOpenSource throws, the exception leaves here and originalPassword keeps its
			// old value.
			if(!tryOpenSourceSucceed || 
				testedPassword!=textBoxPassword.Text)
			{
				TryOpenSource();
			}

			originalPassword = testedPassword;
		}


		public override void CancelSettings()
		{
		    // Reset the original status
			textBoxPassword.Text = originalPassword;

			try
			{
				ApplySettings();
			}
			catch 
			{ }
			
		}

		public override void TryOpenSource() 
		{
			try
			{
				// Set to failed before any work, so an exception from closing or opening leaves it
				// false.
				tryOpenSourceSucceed = false;
                testedPassword = textBoxPassword.Text;

				// Update the Notes info
				PIMConfig config = new PIMConfig();
				// The new config sets only the Password entry.
				config["Password"].Data = testedPassword;



				// Close the source if it has been open
				PIMViewSource viewSource = PIMViewSource.Find("lotusnotes");

				// The close finishes before the new configuration is assigned and the source is
				// reopened.
				IAsyncResult asyncResult = viewSource.BeginClose(null, null);
				viewSource.EndClose(asyncResult);

				viewSource.Configuration = config;
				viewSource.Open();

				tryOpenSourceSucceed =  true;
			}
			catch(Exception e)
			{
				// Logs only the message, then passes the exception on to the caller.
				Application.Log.LogError("NotesConfigurationPanel",e.Message);
				

				throw e;
			}
			
		}
	
		public override string WindowText
		{
			get 
			{
                return SyriFen.Library.LocalizationHelper.LoadString("notesconfiguration", ResourceHelper.GetResourceManager());
			}
		}

		protected override void OnHelpRequested(HelpEventArgs hevent) 
		{
			SyriFen.Framework.ActionListService actionService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);

			if(actionService!=null)
			{
				// Opens this panel's help page through the ShowHelp action and marks the event
				// handled, so the base handler is skipped.
				actionService.ExecuteAction("ShowHelp",this, new object[] { "Notes.html" } );
				hevent.Handled = true;
			}
			// If not handled send it back to the form to send it to the parent.
			if(!hevent.Handled)
				base.OnHelpRequested (hevent);
		}
	}
}
