/*
 * Settings panel for the Act PIM source, with text boxes for user name, password and database file
 * filled from PIMSources.Act.Configuration. originalRecord holds the last applied values and
 * testedRecord holds the values last passed to TryOpenSource. TryOpenSource closes the source
 * found as "act", gives it a fresh PIMConfig and reopens it. ApplySettings reopens only when the
 * boxes differ from testedRecord or the last open failed, pausing ACTPluginHelper listening around
 * the reopen. CancelSettings puts originalRecord back into the boxes and applies it, and a browse
 * button fills the database box from a file dialog.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Data;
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
	/// Summary description for ActConfigurationPanel.
	/// </summary>
	public class ActConfigurationPanel : IPIMConfigurationPanel
	{
		/// <summary>
		/// Added under right-to-left so the panel's window mirrors its layout without passing the
		/// mirroring on to its child windows.
		/// </summary>
		private const int WS_EX_LAYOUTRTL = 0x00400000;
		private const int WS_EX_NOINHERITLAYOUT = 0x00100000;

		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private SyriFen.Controls.TextBoxControl textBoxPassword;
		private SyriFen.Controls.ButtonControl testSettingsButton;
		private System.Windows.Forms.Label label3;
		private SyriFen.Controls.TextBoxControl textBoxUsername;
		private System.Windows.Forms.Label label4;
		private SyriFen.Controls.TextBoxControl textBoxDatabase;
		private SyriFen.Controls.ButtonControl buttonFindDatabase;

		/// <summary>
		/// CancelSettings returns to originalRecord. ApplySettings compares the boxes against
		/// testedRecord.
		/// </summary>
		private Record originalRecord;
		private Record testedRecord;

		private readonly System.Globalization.CultureInfo OSCI;

		private struct Record
		{
			public readonly string UserName;
			public readonly string Password;
			public readonly string FileName;


			public Record(string username, string password, string filename)
			{
				UserName = username;
				Password = password;
				FileName = filename;
			}
		}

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
		/// Starts true so an untouched panel applies without reopening. TryOpenSource sets it false
		/// before it opens and true only after Open returns.
		/// </summary>
		private bool tryOpenSourceSucceed = true;
		public ActConfigurationPanel()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			PIMConfig config = PIMSources.Act.Configuration;

			// With no stored configuration, the boxes keep their designer text and both records
			// stay default with null fields, which ApplySettings then compares against the box
			// text.
			if (config!=null)
			{
				// Each value is read with 'as String', so a Data value that is not a string
				// becomes null instead of throwing.
				originalRecord = 
                    new Record(config["UserName"].Data 
                               as String, config["Password"].Data as String, 
                               config["FileName"].Data as String);
				testedRecord = originalRecord;
				textBoxUsername.Text = originalRecord.UserName;
				textBoxPassword.Text = originalRecord.Password;
				textBoxDatabase.Text = originalRecord.FileName;
			}

			SyriFen.Framework.LanguageService ls = (SyriFen.Framework.LanguageService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.LanguageService).FullName);
			OSCI = ls.GetOSMatchingCultureInfo();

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActConfigurationPanel));
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.textBoxPassword = new SyriFen.Controls.TextBoxControl();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.testSettingsButton = new SyriFen.Controls.ButtonControl();
			this.label3 = new SyriFen.Controls.FlatLabel();
			this.textBoxUsername = new SyriFen.Controls.TextBoxControl();
			this.label4 = new SyriFen.Controls.FlatLabel();
			this.textBoxDatabase = new SyriFen.Controls.TextBoxControl();
			this.buttonFindDatabase = new SyriFen.Controls.ButtonControl();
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
			this.testSettingsButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.testSettingsButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.testSettingsButton.Image = null;
			resources.ApplyResources(this.testSettingsButton, "testSettingsButton");
			this.testSettingsButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.testSettingsButton.Name = "testSettingsButton";
			this.testSettingsButton.Click += new System.EventHandler(this.OnTestSettingsButtonClick);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBoxUsername
			// 
			resources.ApplyResources(this.textBoxUsername, "textBoxUsername");
			this.textBoxUsername.Name = "textBoxUsername";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// textBoxDatabase
			// 
			resources.ApplyResources(this.textBoxDatabase, "textBoxDatabase");
			this.textBoxDatabase.Name = "textBoxDatabase";
			// 
			// buttonFindDatabase
			// 
			this.buttonFindDatabase.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonFindDatabase.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonFindDatabase.Image = null;
			resources.ApplyResources(this.buttonFindDatabase, "buttonFindDatabase");
			this.buttonFindDatabase.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonFindDatabase.Name = "buttonFindDatabase";
			this.buttonFindDatabase.Click += new System.EventHandler(this.OnFindDatabaseButtonClick);
			// 
			// ActConfigurationPanel
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.Controls.Add(this.buttonFindDatabase);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxDatabase);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxUsername);
			this.Controls.Add(this.testSettingsButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.label2);
			this.Name = "ActConfigurationPanel";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}

		private void OnTestSettingsButtonClick(object sender, System.EventArgs e)
		{
			FireTestSettingsEvent();
		}


		public override void ApplySettings()
		{
			// Example: after a successful open, the user edits only the password, so the
			// comparison differs and the source is reopened with listening stopped around it. If
			// TryOpenSource throws, StartListening and the commit of originalRecord are both
			// skipped.
			if(!tryOpenSourceSucceed || 
			   testedRecord.FileName!=textBoxDatabase.Text || 
               testedRecord.Password!=textBoxPassword.Text || 
               testedRecord.UserName!=textBoxUsername.Text)
			{
				ACTPluginHelper.Instance.StopListening();
				
				TryOpenSource();
				
				ACTPluginHelper.Instance.StartListening();
			}
			else if(tryOpenSourceSucceed)
			{
				// Nothing changed and the last open worked, so listening just resumes.
				ACTPluginHelper.Instance.StartListening();
			}
			
			// Commits the values last passed to TryOpenSource, which are the box values after a
			// reopen.
			originalRecord = testedRecord;
		}


		public override void CancelSettings()
		{
			// Any exception from reapplying the restored values is discarded, so cancelling never
			// throws.
			try
			{
				// Reset the original status
				textBoxDatabase.Text = originalRecord.FileName;
				textBoxPassword.Text = originalRecord.Password;
				textBoxUsername.Text = originalRecord.UserName;


				ApplySettings();

			}
			catch
			{}
		}

		public override void TryOpenSource()
		{
			try
			{
				// Recorded before the attempt, so a failed open still leaves these values in
				// testedRecord. The false flag set next is what makes the next ApplySettings
				// retry.
				testedRecord = new Record(textBoxUsername.Text, textBoxPassword.Text,
					textBoxDatabase.Text);

				tryOpenSourceSucceed = false;
				// Close the source if it has been open
				PIMViewSource viewSource = PIMViewSource.Find("act");

				// The close is waited on synchronously before the configuration is replaced.
				IAsyncResult asyncResult = viewSource.BeginClose(null, null);
				viewSource.EndClose(asyncResult);


				// Update the Act info

				PIMConfig config = new PIMConfig();
				config["UserName"].Data = testedRecord.UserName;
				config["Password"].Data = testedRecord.Password;
				config["FileName"].Data = testedRecord.FileName;


				viewSource.Configuration = config;

				viewSource.Open();
				tryOpenSourceSucceed = true;
			}
			catch ( Exception e )
			{
				// Logs only the message, then rethrows the same exception to the caller.
				Application.Log.LogError("ActConfigurationPanel",e.Message);
				throw;
			}
		}

		private void OnFindDatabaseButtonClick(object sender, System.EventArgs e)
		{
			// When the key exists, reads a value whose name is a localized resource string and
			// uses it as the dialog's starting folder. Without the key, the folder stays empty.
			using(RegistryKey ACTKey  = Registry.CurrentUser.OpenSubKey("Software\\Symantec\\ACT!",false))
			{
				string curFolder="";
				
				if(ACTKey != null)
				{
	                curFolder=(string) ACTKey.GetValue(SyriFen.Library.LocalizationHelper.LoadString("rs_database_file_type", ResourceHelper.GetResourceManager()));
				}

				// A new dialog is created on each click. The filter has two entries, the localized
				// pad-file pattern and then all files, and FilterIndex 1 picks the first.
				openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
				openFileDialog1.InitialDirectory = curFolder;
	            openFileDialog1.Multiselect = false;

	            System.Resources.ResourceManager rm = ResourceHelper.GetResourceManager();
	            openFileDialog1.Filter = rm.GetString("rs_pad_files", OSCI) + "(*." + rm.GetString("rs_pad", OSCI) + ")|*." + rm.GetString("rs_pad", OSCI) + "|" + rm.GetString("rs_all_files", OSCI) + " (*.*)|*.*"; 
				openFileDialog1.FilterIndex = 1 ;
				openFileDialog1.RestoreDirectory = true;
			}
			
			// Cancelling the dialog leaves the box unchanged. A chosen path only reaches the
			// source through ApplySettings.
			if(openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				textBoxDatabase.Text =  openFileDialog1.FileName;
			}
		}

		public override string WindowText
		{
			get 
			{
                return SyriFen.Library.LocalizationHelper.LoadString("actconfiguration", ResourceHelper.GetResourceManager());
			}
		}

		protected override void OnHelpRequested(HelpEventArgs hevent) 
		{
			// When the action service is found, the ShowHelp action opens this panel's page and
			// the event is marked handled. Otherwise the base handler receives it.
			SyriFen.Framework.ActionListService actionService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);

			if(actionService!=null)
			{
				actionService.ExecuteAction("ShowHelp",this, new object[] { "Act.html" } );
				hevent.Handled = true;
			}
			// If not handled send it back to the form to send it to the parent.
			if(!hevent.Handled)
				base.OnHelpRequested (hevent);
		}

	}
}
