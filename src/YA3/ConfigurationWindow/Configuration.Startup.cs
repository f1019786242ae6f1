/*
 * Controls whether the application starts with Windows through a shortcut in the user's Startup
 * folder. The shortcut's existence is the setting itself. Initialize builds the shortcut path and
 * reads whether it exists. Save creates or deletes it only when the check box differs from that
 * state. Checking the box raises Changed at once, and Save raises it again after applying a
 * change.
 */
namespace SyriFen.YA3.ConfigurationWindow
{
	using System.ComponentModel;
	using System.IO;
	using System.Windows.Forms;
	using SyriFen.Controls;
	using ResourceHelper = SyriFen.YA3.ResourceHelper; // SyriFen.Controls has an internal ResourceHelper of its own
	using SyriFen.Framework;
	using SyriFen.Library;
	using IWshRuntimeLibrary;

	/// <summary>
	/// Summary description for StartupPropertySheet.
	/// </summary>
	public class StartupPropertySheet : UserControl, IPropertySheet, IDialogHolderClient
	{
		private readonly Container components;
		private CheckBoxControl checkBoxStartUp;
		/// <summary>
		/// Whether the startup shortcut existed at Initialize or after the last Save. Dirty and
		/// Reset compare against it.
		/// </summary>
		private bool defaultYAStart;
		private DialogHolder theDialogHolder;
		private DialogInnerPanel dialogInnerPanel;
		private Label label1;
		private readonly string name;
		private Label label2;
		/// <summary>
		/// Set only by Initialize, so the shortcut methods depend on Initialize having run first.
		/// </summary>
		private string shortcutFile;
		private PropertySheetChangedEventHandler ch;

		private void FireEvent()
		{
			PropertySheetChangedEventArgs args = new PropertySheetChangedEventArgs();
			if (ch != null)
			{
				ch(this, args);
			}
		}

		private bool ApplicationShortCutExists()
		{
			if(System.IO.File.Exists(shortcutFile)) 
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// When run is true, creates the shortcut through the WSH COM shell if it is absent,
		/// starting the executable with -nosplash -tray; creation errors are logged. When run is
		/// false, deletes the shortcut if it exists. Either call does nothing when the file is
		/// already in the requested state.
		/// </summary>
		private void CreateApplicationShortCut(bool run)
		{
			if (run)
			{
				if (!ApplicationShortCutExists())
				{
					var WshShell = new WshShellClass();

					try
					{
						var assembly = System.Reflection.Assembly.GetEntryAssembly();
						var version = assembly.GetName().Version;
						var shortcut = WshShell.CreateShortcut(shortcutFile) as WshShortcut;
						if(shortcut != null)
						{
							shortcut.WindowStyle = 1;
							shortcut.Description = LocalizationHelper.LoadString("rs_shortcut_to_your_assistant", ResourceHelper.GetResourceManager()) + version.Major + "." + version.Minor;
							shortcut.Arguments = " -nosplash -tray";
							shortcut.WorkingDirectory = AssemblyTools.ApplicationPath();
							shortcut.TargetPath = Application.ExecutablePath;
							shortcut.Save();
						}
					}
					catch (System.Exception ex)
					{
						SyriFen.Application.Log.LogException("Configuration Property -- Appearance", ex);
					}
				}
			}
			else
			{
				if (ApplicationShortCutExists())
				{
					try 
					{
						System.IO.File.Delete(shortcutFile);
					}
					catch
					{
						// ignore any error, because if we cannot write to the file or
						// delete the file, well then too bad.
					}
				}
			}
		}

		private void OnStartupCheckBoxCheckedChanged(object sender, System.EventArgs e) { FireEvent();}

		public StartupPropertySheet(string name)
		{
			// This call is required by the Windows.Forms Forms Designer.
			InitializeComponent();

			this.checkBoxStartUp.Text = LocalizationHelper.ReplaceProductName(this.checkBoxStartUp.Text);
			this.label1.Text = LocalizationHelper.ReplaceProductName(this.label1.Text);

			this.name = name;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows.Forms Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartupPropertySheet));
			dialogInnerPanel = new DialogInnerPanel();
			label2 = new FlatLabel();
			checkBoxStartUp = new SyriFen.Controls.CheckBoxControl();
			label1 = new FlatLabel();
			dialogInnerPanel.SuspendLayout();
			SuspendLayout();
			// 
			// dialogInnerPanel
			//
			dialogInnerPanel.Controls.Add(this.label2);
			dialogInnerPanel.Controls.Add(this.checkBoxStartUp);
			dialogInnerPanel.Controls.Add(this.label1);
            dialogInnerPanel.CurveHeight = 5;
			resources.ApplyResources(dialogInnerPanel, "dialogInnerPanel");
			dialogInnerPanel.Name = "dialogInnerPanel";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// checkBoxStartUp
			// 
			this.checkBoxStartUp.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.checkBoxStartUp, "checkBoxStartUp");
			this.checkBoxStartUp.Name = "checkBoxStartUp";
			this.checkBoxStartUp.CheckedChanged += this.OnStartupCheckBoxCheckedChanged;
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			// StartupPropertySheet
			//
			this.Controls.Add(dialogInnerPanel);
			this.Name = "StartupPropertySheet";
			resources.ApplyResources (this, "$this");
			dialogInnerPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		bool IPropertySheet.QueryClose()
		{
			return true;
		}

		bool IPropertySheet.Dirty
		{
			get
			{
				return (checkBoxStartUp.Checked != defaultYAStart);
			}
		}

		void IPropertySheet.Reset()
		{
			checkBoxStartUp.Checked = defaultYAStart;
		}

		bool IPropertySheet.Validate()
		{
			return true;
		}

		System.Windows.Forms.Panel IPropertySheet.Content
		{
			get { return dialogInnerPanel; }
		}

		void IPropertySheet.Initialize()
		{
			var assembly = System.Reflection.Assembly.GetEntryAssembly();
			var version = assembly.GetName().Version;
			
			// The file name carries the entry assembly's major and minor version. For example,
			// version 3.2 gives "Your Assistant 3.2.lnk" in the Startup folder, so a shortcut
			// named for another major.minor version is not detected.
			shortcutFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
			shortcutFile += "\\Your Assistant "
				+ version.Major + "." + version.Minor + ".lnk";

			defaultYAStart =  ApplicationShortCutExists();
			checkBoxStartUp.Checked = defaultYAStart;
		}

		string IPropertySheet.Name
		{
			get { return name; }
		}

		string IPropertySheet.SortName
		{
			get { return "Start Up";}
		}

		void IPropertySheet.Load()
		{
		}

		void IPropertySheet.Save()
		{
			// defaultYAStart is updated before the shortcut call, so Dirty turns false even if
			// creating or deleting the file then fails.
			if (checkBoxStartUp.Checked != defaultYAStart)
			{
				defaultYAStart = checkBoxStartUp.Checked;
				CreateApplicationShortCut(defaultYAStart);
				FireEvent();
			}
		}

		public event PropertySheetChangedEventHandler Changed
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ch += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ch -= value;
			}
		}

		public void SetDialogHolder(DialogHolder dialogHolder)
		{
			theDialogHolder = dialogHolder;
		}
	}
}
