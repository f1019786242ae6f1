/*
 * Shows and edits the teleworker settings and drives retrieval of a certificate through
 * SslTunnelService. Reset reads the stored settings from StoreService and keeps them as a
 * snapshot, then works on a clone that the text box and check box handlers update. Dirty compares
 * the snapshot with the clone. Save, RetrieveCertificate and RetrieveCertUponSave write the clone
 * back and take a new snapshot. Tunnel events and each retrieval step post their status text into
 * one wrapping label. The host must call Initialize, then Load, which calls Reset, and must call
 * SetDialogHolder before any validation or prompt runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

using SyriFen.Library;

using SyriFen.Text;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using System.Resources;
using System.Runtime.Remoting.Messaging;

namespace SyriFen.YA3
{
	/// <summary>
	/// Every message box is shown by assigning it to the dialog holder, so validation or a prompt
	/// throws if SetDialogHolder has not been called.
	/// </summary>
	public class TeleworkerPropertySheet : System.Windows.Forms.UserControl, IPropertySheet, IDialogHolderClient
	{
		private readonly IContainer components = null;
		private bool disposed;
		private DialogInnerPanel dialogInnerPanel;
		private DialogHolder theDialogHolder;
		/// <summary>
		/// Snapshot of what is stored; it is replaced only after the settings are written to
		/// StoreService.
		/// </summary>
		private TeleworkerSettings originalSettings;
		/// <summary>
		/// Working copy that the UI handlers edit; Dirty is true whenever CompareTo between it and
		/// the snapshot is nonzero.
		/// </summary>
		private TeleworkerSettings modifiedSettings;
		readonly private string name;
		private ResourceManager rm;
		private SslTunnelService tunnelSrv;
		/// <summary>
		/// Set while the go-offline question raised by Save is open; QueryClose refuses to close
		/// until OnGoingOfflineUponSaveCallback clears it.
		/// </summary>
		private bool isAsking = false;
		private bool queryClose = false;
		/// <summary>
		/// Set to true only after the user confirms a renewal, then passed as force so
		/// RetrieveCertificate writes the settings and regenerates the config even when nothing
		/// changed.
		/// </summary>
		private bool forceRenew = false;
		private FlatLabel label;
		private CheckBoxControl twEnableTeleworkerCheckBox;
		private EllipsisLabel ellipsisLabel1;
		private EllipsisLabel ellipsisLabel2;
		private TextBoxControl twDirectoryNumberTextBox;
		private TextBoxControl twGatewayIPTextBox;
		private EllipsisLabel ellipsisLabel3;
		private TextBoxControl twYAServerPortTextBox;
		private EllipsisLabel ellipsisLabel4;
		private TextBoxControl twTelephonyServerPortTextBox;
		private EllipsisLabel ellipsisLabel5;
		private TextBoxControl twPresenceServerPortTextBox;
		private EllipsisLabel ellipsisLabel6;
		private EllipsisLabel ellipsisLabel7;
		private EllipsisLabel ellipsisLabel8;
		private FlatLabel ellipsisLabel9;
		private EllipsisLabel ellipsisLabel10;
		private EllipsisLabel ellipsisLabel11;
		private EllipsisLabel ellipsisLabel12;
		private EllipsisLabel ellipsisLabel13;
		private EllipsisLabel ellipsisLabel14;
		private EllipsisLabel ellipsisLabel15;
		private EllipsisLabel ellipsisLabel16;
		private ButtonControl twRetreiveButton;
		private TextBoxControl twCollabServerPortTextBox;

		/// <summary>
		/// At runtime the controls are built by Initialize, not here, so every control field stays
		/// null until Initialize runs.
		/// </summary>
		public TeleworkerPropertySheet(string name)
		{
			if ( DesignMode )
			{
				InitializeComponent();
			}
			this.name = name;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
            {
                // Set before anything else so that tunnel events and color callbacks arriving
                // during or after teardown return early.
                disposed = true;
				if ( disposing )
				{
					Gfx.DoDispose( this.components );
					AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

					// tunnelSrv is assigned only in Load, so it is null if the sheet was never
					// loaded.
					if (tunnelSrv != null)
						tunnelSrv.OnTunnelEvent -= new TunnelEventHandler(OnTunnelEvent);
				}
			}
			finally
			{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TeleworkerPropertySheet));
			this.dialogInnerPanel = new SyriFen.Controls.DialogInnerPanel();
			this.ellipsisLabel16 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel15 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel14 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel13 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel12 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel11 = new SyriFen.Controls.EllipsisLabel();
			this.twCollabServerPortTextBox = new SyriFen.Controls.TextBoxControl();
			this.ellipsisLabel10 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel9 = new SyriFen.Controls.FlatLabel();
			this.twRetreiveButton = new SyriFen.Controls.ButtonControl();
			this.ellipsisLabel6 = new SyriFen.Controls.EllipsisLabel();
			this.twPresenceServerPortTextBox = new SyriFen.Controls.TextBoxControl();
			this.twTelephonyServerPortTextBox = new SyriFen.Controls.TextBoxControl();
			this.ellipsisLabel5 = new SyriFen.Controls.EllipsisLabel();
			this.twYAServerPortTextBox = new SyriFen.Controls.TextBoxControl();
			this.ellipsisLabel4 = new SyriFen.Controls.EllipsisLabel();
			this.twGatewayIPTextBox = new SyriFen.Controls.TextBoxControl();
			this.ellipsisLabel3 = new SyriFen.Controls.EllipsisLabel();
			this.twDirectoryNumberTextBox = new SyriFen.Controls.TextBoxControl();
			this.ellipsisLabel2 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel1 = new SyriFen.Controls.EllipsisLabel();
			this.twEnableTeleworkerCheckBox = new SyriFen.Controls.CheckBoxControl();
			this.label = new SyriFen.Controls.FlatLabel();
			this.ellipsisLabel8 = new SyriFen.Controls.EllipsisLabel();
			this.ellipsisLabel7 = new SyriFen.Controls.EllipsisLabel();
			this.dialogInnerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// dialogInnerPanel
			// 
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel16);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel15);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel14);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel13);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel12);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel11);
			this.dialogInnerPanel.Controls.Add(this.twCollabServerPortTextBox);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel10);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel9);
			this.dialogInnerPanel.Controls.Add(this.twRetreiveButton);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel6);
			this.dialogInnerPanel.Controls.Add(this.twPresenceServerPortTextBox);
			this.dialogInnerPanel.Controls.Add(this.twTelephonyServerPortTextBox);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel5);
			this.dialogInnerPanel.Controls.Add(this.twYAServerPortTextBox);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel4);
			this.dialogInnerPanel.Controls.Add(this.twGatewayIPTextBox);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel3);
			this.dialogInnerPanel.Controls.Add(this.twDirectoryNumberTextBox);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel2);
			this.dialogInnerPanel.Controls.Add(this.ellipsisLabel1);
			this.dialogInnerPanel.Controls.Add(this.twEnableTeleworkerCheckBox);
			this.dialogInnerPanel.Controls.Add(this.label);
			this.dialogInnerPanel.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel, "dialogInnerPanel");
			this.dialogInnerPanel.Name = "dialogInnerPanel";
			// 
			// ellipsisLabel16
			// 
			resources.ApplyResources(this.ellipsisLabel16, "ellipsisLabel16");
			this.ellipsisLabel16.Name = "ellipsisLabel16";
			this.ellipsisLabel16.WordWrap = false;
			// 
			// ellipsisLabel15
			// 
			resources.ApplyResources(this.ellipsisLabel15, "ellipsisLabel15");
			this.ellipsisLabel15.Name = "ellipsisLabel15";
			this.ellipsisLabel15.WordWrap = false;
			// 
			// ellipsisLabel14
			// 
			resources.ApplyResources(this.ellipsisLabel14, "ellipsisLabel14");
			this.ellipsisLabel14.Name = "ellipsisLabel14";
			this.ellipsisLabel14.WordWrap = false;
			// 
			// ellipsisLabel13
			// 
			resources.ApplyResources(this.ellipsisLabel13, "ellipsisLabel13");
			this.ellipsisLabel13.Name = "ellipsisLabel13";
			this.ellipsisLabel13.WordWrap = false;
			// 
			// ellipsisLabel12
			// 
			resources.ApplyResources(this.ellipsisLabel12, "ellipsisLabel12");
			this.ellipsisLabel12.Name = "ellipsisLabel12";
			this.ellipsisLabel12.WordWrap = false;
			// 
			// ellipsisLabel11
			// 
			resources.ApplyResources(this.ellipsisLabel11, "ellipsisLabel11");
			this.ellipsisLabel11.Name = "ellipsisLabel11";
			this.ellipsisLabel11.WordWrap = false;
			// 
			// twCollabServerPortTextBox
			// 
			resources.ApplyResources(this.twCollabServerPortTextBox, "twCollabServerPortTextBox");
			this.twCollabServerPortTextBox.Name = "twCollabServerPortTextBox";
			this.twCollabServerPortTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// ellipsisLabel10
			// 
			resources.ApplyResources(this.ellipsisLabel10, "ellipsisLabel10");
			this.ellipsisLabel10.Name = "ellipsisLabel10";
			this.ellipsisLabel10.WordWrap = false;
			// 
			// ellipsisLabel9
			// 
			resources.ApplyResources(this.ellipsisLabel9, "ellipsisLabel9");
			this.ellipsisLabel9.Name = "ellipsisLabel9";
			this.ellipsisLabel9.WordWrap = true;
			// 
			// twRetreiveButton
			// 
			this.twRetreiveButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.twRetreiveButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.twRetreiveButton.Image = null;
			resources.ApplyResources(this.twRetreiveButton, "twRetreiveButton");
			this.twRetreiveButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.twRetreiveButton.Name = "twRetreiveButton";
			this.twRetreiveButton.Click += new System.EventHandler(this.OnRetrieveCertificateClick);
			// 
			// ellipsisLabel6
			// 
			resources.ApplyResources(this.ellipsisLabel6, "ellipsisLabel6");
			this.ellipsisLabel6.Name = "ellipsisLabel6";
			this.ellipsisLabel6.WordWrap = false;
			// 
			// twPresenceServerPortTextBox
			// 
			resources.ApplyResources(this.twPresenceServerPortTextBox, "twPresenceServerPortTextBox");
			this.twPresenceServerPortTextBox.Name = "twPresenceServerPortTextBox";
			this.twPresenceServerPortTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// twTelephonyServerPortTextBox
			// 
			resources.ApplyResources(this.twTelephonyServerPortTextBox, "twTelephonyServerPortTextBox");
			this.twTelephonyServerPortTextBox.Name = "twTelephonyServerPortTextBox";
			this.twTelephonyServerPortTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// ellipsisLabel5
			// 
			resources.ApplyResources(this.ellipsisLabel5, "ellipsisLabel5");
			this.ellipsisLabel5.Name = "ellipsisLabel5";
			this.ellipsisLabel5.WordWrap = false;
			// 
			// twYAServerPortTextBox
			// 
			resources.ApplyResources(this.twYAServerPortTextBox, "twYAServerPortTextBox");
			this.twYAServerPortTextBox.Name = "twYAServerPortTextBox";
			this.twYAServerPortTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// ellipsisLabel4
			// 
			resources.ApplyResources(this.ellipsisLabel4, "ellipsisLabel4");
			this.ellipsisLabel4.Name = "ellipsisLabel4";
			this.ellipsisLabel4.WordWrap = false;
			// 
			// twGatewayIPTextBox
			// 
			resources.ApplyResources(this.twGatewayIPTextBox, "twGatewayIPTextBox");
			this.twGatewayIPTextBox.Name = "twGatewayIPTextBox";
			this.twGatewayIPTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// ellipsisLabel3
			// 
			resources.ApplyResources(this.ellipsisLabel3, "ellipsisLabel3");
			this.ellipsisLabel3.Name = "ellipsisLabel3";
			this.ellipsisLabel3.WordWrap = false;
			// 
			// twDirectoryNumberTextBox
			// 
			resources.ApplyResources(this.twDirectoryNumberTextBox, "twDirectoryNumberTextBox");
			this.twDirectoryNumberTextBox.Name = "twDirectoryNumberTextBox";
			this.twDirectoryNumberTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// ellipsisLabel2
			// 
			resources.ApplyResources(this.ellipsisLabel2, "ellipsisLabel2");
			this.ellipsisLabel2.Name = "ellipsisLabel2";
			this.ellipsisLabel2.WordWrap = false;
			// 
			// ellipsisLabel1
			// 
			resources.ApplyResources(this.ellipsisLabel1, "ellipsisLabel1");
			this.ellipsisLabel1.Name = "ellipsisLabel1";
			this.ellipsisLabel1.WordWrap = false;
			// 
			// twEnableTeleworkerCheckBox
			// 
			this.twEnableTeleworkerCheckBox.Color = null;
			this.twEnableTeleworkerCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.twEnableTeleworkerCheckBox, "twEnableTeleworkerCheckBox");
			this.twEnableTeleworkerCheckBox.Name = "twEnableTeleworkerCheckBox";
			this.twEnableTeleworkerCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			this.label.WordWrap = true;
			// 
			// ellipsisLabel8
			// 
			resources.ApplyResources(this.ellipsisLabel8, "ellipsisLabel8");
			this.ellipsisLabel8.Name = "ellipsisLabel8";
			this.ellipsisLabel8.WordWrap = false;
			// 
			// ellipsisLabel7
			// 
			resources.ApplyResources(this.ellipsisLabel7, "ellipsisLabel7");
			this.ellipsisLabel7.Name = "ellipsisLabel7";
			this.ellipsisLabel7.WordWrap = false;
			// 
			// TeleworkerPropertySheet
			// 
			this.Controls.Add(this.dialogInnerPanel);
			this.Name = "TeleworkerPropertySheet";
			resources.ApplyResources(this, "$this");
			this.dialogInnerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region IPropertySheet Members
		[field: NonSerialized()]
		public event PropertySheetChangedEventHandler Changed;

		public void Initialize()
		{
			InitializeComponent();
			rm = ResourceHelper.GetResourceManager();
			// The matching unsubscribe is in Dispose.
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			OnStockPaintObjectsChanged();
		}

		System.Windows.Forms.Panel IPropertySheet.Content
		{
			get
			{
				return this.dialogInnerPanel;
			}
		}

		string IPropertySheet.SortName
		{
			get
			{
				return "Teleworker";
			}
		}

		bool IPropertySheet.Dirty
		{
			get
			{
				// Both settings objects exist only after Reset, so this needs Load or Reset first.
				return (this.originalSettings.CompareTo(this.modifiedSettings) != 0);
			}
		}

		string IPropertySheet.Name
		{
			get
			{
				return name;
			}
		}

		void IPropertySheet.Reset()
		{
			// A missing entry, or one of another type, falls back to default settings.
			this.originalSettings = StoreService.Instance["TeleworkerSettings"] as TeleworkerSettings;
			if (this.originalSettings == null)
			{
				this.originalSettings = new TeleworkerSettings();
			}
			// The clone has to exist before the controls are filled, because setting Checked and
			// Text can raise the change handlers, which write into modifiedSettings and raise
			// Changed.
			this.modifiedSettings = this.originalSettings.Clone() as TeleworkerSettings;

			this.twEnableTeleworkerCheckBox.Checked = originalSettings.Enabled;
			this.twDirectoryNumberTextBox.Text = originalSettings.DN ?? string.Empty;
			this.twGatewayIPTextBox.Text = originalSettings.GatewayIP ?? string.Empty;
            this.twYAServerPortTextBox.Text = originalSettings.YAServerPort ?? string.Empty;
            this.twTelephonyServerPortTextBox.Text = originalSettings.TelephonyServerPort ?? string.Empty;
            this.twPresenceServerPortTextBox.Text = originalSettings.PresenceServerPort ?? string.Empty;
            this.twCollabServerPortTextBox.Text = originalSettings.CollabServerPort ?? string.Empty;

			// Status priority: a retrieval in progress, then a ready certificate, then the last
			// tunnel error, then not ready.
			if (tunnelSrv.Retrieving)
			{
                DisplayStatus("rs_queryingtunnelstatus");
			}
			else if (tunnelSrv.IsCertificateReady)
			{
                DisplayStatus("rs_certisready");
			}
			else if (tunnelSrv.LastError != null && tunnelSrv.LastError.Length > 0)
			{
				// The error text goes through the same LoadString lookup that DisplayStatus
				// applies to resource ids.
				DisplayStatus(tunnelSrv.LastError);
			}
			else
			{
                DisplayStatus("rs_certisnotready");
			}

			// Enables the fields according to modifiedSettings.Enabled, which the check box
			// handler has already synced.
			EnableDisableControls();
		}

		void IPropertySheet.Load()
		{
			this.tunnelSrv = SslTunnelService.Instance;
			// Load must run before Reset, because Reset reads tunnelSrv.
			this.tunnelSrv.OnTunnelEvent += new TunnelEventHandler(OnTunnelEvent);

			rm = ResourceHelper.GetResourceManager();
			((IPropertySheet)this).Reset();
		}

		bool IPropertySheet.Validate()
		{
			// Unchanged settings pass, and so do changed ones when teleworker is disabled; fields
			// are checked only when it is enabled.
			if (!((IPropertySheet)this).Dirty)
			{
				return true;
			}

			// If Teleworker is enabled, validate all the telephony fields
			if (twEnableTeleworkerCheckBox.Checked)
			{
				if (!ValidateSettings())
				{
					// Notify the users that there are some invalid parameters
					return false;
				}
			}

			return true;
		}

		void IPropertySheet.Save()
		{
			if (!((IPropertySheet)this).Dirty)
			{
				return;
			}
			// If the settings didn't change, the only difference is the check in the enable check box.
			// We have to check that this was the case (If the number of changes is more than zero, we're done).
			if (originalSettings.CompareTo(modifiedSettings) < 0)
			{
				StoreService.Instance["TeleworkerSettings"] = modifiedSettings;
				StoreService.Instance.Save();

				originalSettings = modifiedSettings.Clone() as TeleworkerSettings;
			}
			else
			{
				// In teleworker mode while online, the user is first asked to go offline, and
				// isAsking blocks closing until the answer comes. If the user declines, nothing is
				// saved on this path.
				if (AppSettingsService.Instance.RunInTeleworkerMode && !OfflineService.Instance.GetOffline())
				{
					this.theDialogHolder.Dialog = MessageHelper.AskUser("warninglowercase",
						"warninglowercase",
						"rs_goofflinetoretirevecert",
						string.Empty,
						string.Empty,
						new MessageBoxForm.MessageBoxFormCallback(OnGoingOfflineUponSaveCallback),
						null,
						rm);

					this.isAsking = true;
				}
				else
				{
					// Passing true also shows the notice that retrieval started automatically.
					RetrieveCertUponSave(true);
				}
			}
		}

		bool IPropertySheet.QueryClose()
		{
			// Don't allow the settings window to close if the client is
			// currently asking the user to confirm something.
			if (isAsking)
			{
				return false;
			}
			return true;
		}

		#endregion // IPropertySheet Members


		#region IDialogHolderClient Members

		void IDialogHolderClient.SetDialogHolder(DialogHolder dialogHolder)
		{
			this.theDialogHolder = dialogHolder;
		}

		#endregion


		#region Button events
		[OneWay]
		void OnStockPaintObjectsChanged()
		{
			// Apart from the disposed check, this handler does nothing.
			if (disposed) return;
		}

		void FireEvent()
		{
			// Raised after each edit, so the host can re-read Dirty.
			PropertySheetChangedEventArgs e = new PropertySheetChangedEventArgs();
			if (Changed != null)
			{
				Changed(this, e);
			}
		}

		#endregion

		#region Settings
		/// <summary>
		/// Determines whether or not a given string is valid as a DN (telephone number or vm box number).
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		static private bool IsValidDN(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			// The input is trimmed, then must be 1 to 8 characters from the bracketed class. For
			// example " 55#1 " becomes "55#1" and passes, while "123456789" has nine characters
			// and fails.
			return Regex.IsMatch(s.Trim(), @"^[0-9|*|#]{1,8}$");
		}

		/// <summary>
		/// Checks the DN, gateway IP, then the four ports in that order. It stops at the first
		/// failure, focuses that field and shows its error. It reads modifiedSettings, which
		/// OnTextChanged keeps in step with the boxes.
		/// </summary>
		private bool ValidateSettings()
		{
			if (!IsValidDN(modifiedSettings.DN))
			{
				this.twDirectoryNumberTextBox.Focus();
                theDialogHolder.Dialog = MessageHelper.ShowMessage("erroruppercase", "erroruppercase", "rs_twinvaliddn", string.Empty, rm);
				return false;
			}
			if (!AddressValidator.IsValidIP(modifiedSettings.GatewayIP))
			{
				this.twGatewayIPTextBox.Focus();
				theDialogHolder.Dialog = MessageHelper.ShowMessage("erroruppercase", "erroruppercase", "rs_twinvalidip", string.Empty, rm);
				return false;
			}
			if (!StringTools.IsValidPort(modifiedSettings.YAServerPort))
			{
				this.twYAServerPortTextBox.Focus();
				theDialogHolder.Dialog = MessageHelper.ShowMessage("erroruppercase", "erroruppercase", "rs_twinvalidysaport", string.Empty, rm);
				return false;
			}
			if (!StringTools.IsValidPort(modifiedSettings.TelephonyServerPort))
			{
				this.twTelephonyServerPortTextBox.Focus();
                theDialogHolder.Dialog = MessageHelper.ShowMessage("erroruppercase", "erroruppercase", "rs_twinvalidtsport", string.Empty, rm);
				return false;
			}
			if (!StringTools.IsValidPort(modifiedSettings.PresenceServerPort))
			{
				this.twPresenceServerPortTextBox.Focus();
                theDialogHolder.Dialog = MessageHelper.ShowMessage("erroruppercase", "erroruppercase", "rs_twinvalidyapsport", string.Empty, rm);
				return false;
			}
			if (!StringTools.IsValidPort(modifiedSettings.CollabServerPort))
			{
				this.twCollabServerPortTextBox.Focus();
                theDialogHolder.Dialog = MessageHelper.ShowMessage("erroruppercase", "erroruppercase", "rs_twinvalidyacsport", string.Empty, rm);
				return false;
			}

			return true;
		}

		void OnRetrieveCertificateClick(object sender, EventArgs e)
		{
			forceRenew = false;
			// Invalid fields stop the click before any prompt or tunnel work.
			if (!ValidateSettings())
			{
				return;
			}
			
			// If a certificate already exists, the user must confirm a renewal;
			// OnRenewCertCallback continues the flow.
			if (tunnelSrv.IsCertificateReady)
			{
				this.theDialogHolder.Dialog = MessageHelper.AskUser("warninglowercase",
						"warninglowercase",
						"rs_renewcert",
						string.Empty,
						string.Empty,
						new MessageBoxForm.MessageBoxFormCallback(OnRenewCertCallback),
						null,
						rm);
				return;
			}

			// In teleworker mode the user must agree to go offline; OnGoingOfflineCallback then
			// stops the tunnels and retrieves.
			if (AppSettingsService.Instance.RunInTeleworkerMode)
			{
				this.theDialogHolder.Dialog = MessageHelper.AskUser("warninglowercase",
						"warninglowercase",
						"rs_goofflinetoretirevecert",
						string.Empty,
						string.Empty,
						new MessageBoxForm.MessageBoxFormCallback(OnGoingOfflineCallback),
						null,
						rm);
			}
			else
			{
				RetrieveCertificate(false, false);
			}
		}

		/// <summary>
		/// Cancels any pending request and resets the status. When the settings changed, or force
		/// is set, it persists them, raises Changed, passes them to the tunnel and regenerates the
		/// config file, and it aborts if that fails. It then starts retrieval at once, or after an
		/// info prompt when prompt is true.
		/// </summary>
		private void RetrieveCertificate(bool prompt, bool force)
		{
			forceRenew = false;
			this.tunnelSrv.CancelCertificateRequest();
			DisplayStatus("rs_certisnotready");

			if (((IPropertySheet)this).Dirty || force)
			{
				StoreService.Instance["TeleworkerSettings"] = modifiedSettings;
				StoreService.Instance.Save();
				originalSettings = modifiedSettings.Clone() as TeleworkerSettings;
				FireEvent();

				this.tunnelSrv.Settings = originalSettings;
				if (!this.tunnelSrv.GenerateConfigFile())
				{
					DisplayStatus("rs_failedtogeneratecfgfile");
					return;
				}
			}
			if (prompt)
			{
				theDialogHolder.Dialog = MessageHelper.AskUser("infolowercase",
					"infolowercase",
					"rs_startretrievecert",
					string.Empty,
					string.Empty,
					new MessageBoxForm.MessageBoxFormCallback(OnStartRetrieveCertCallback),
					null,
					rm);
			}
			else
			{
				StartRetrieving();
			}
		}

		private void StartRetrieving()
		{
			string error = string.Empty;
			// (Re)Start Proxy tunnel
			if (!tunnelSrv.InitTunnel(ref error))
			{
				// In case the user finished Configuration recenly, retry
				if (!tunnelSrv.GenerateConfigFile())
				{
					DisplayStatus("rs_failedtogeneratecfgfile");
					return;
				}
				if (!tunnelSrv.InitTunnel(ref error))
				{
					DisplayStatus(error);
					return;
				}
			}
			// Shows the current state before the request; later progress arrives through
			// OnTunnelEvent.
			DisplayStatus((tunnelSrv.IsCertificateReady ? "rs_certisready" : "rs_certisnotready"));
			tunnelSrv.RetrieveCertificate();
		}

		private void DisplayStatus(string msgid)
		{
			this.ellipsisLabel9.Text = LocalizationHelper.LoadString(msgid, rm);
			// Forces an immediate repaint so the status shows while the synchronous tunnel work
			// continues.
			this.ellipsisLabel9.Update();
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			TextBoxControl target = sender as TextBoxControl;
			if (target == null)
			{
				return;
			}
			string name = target.Name;
			string text = target.Text;

			// Fields are matched by control Name, so these strings must equal the names set in
			// InitializeComponent. A box that matches none still raises Changed.
			if (name == "twDirectoryNumberTextBox")
			{
				modifiedSettings.DN = text;
			}
			else if (name == "twGatewayIPTextBox")
			{
				modifiedSettings.GatewayIP = text;
			}
			else if (name == "twYAServerPortTextBox")
			{
				modifiedSettings.YAServerPort = text;
			}
			else if (name == "twTelephonyServerPortTextBox")
			{
				modifiedSettings.TelephonyServerPort = text;
			}
			else if (name == "twPresenceServerPortTextBox")
			{
				modifiedSettings.PresenceServerPort = text;
			}
			else if (name == "twCollabServerPortTextBox")
			{
				modifiedSettings.CollabServerPort = text;
			}

			FireEvent();
		}

		void OnTunnelEvent(object sender, TunnelEventArgs args)
		{
			if (disposed)
			{
				// Events can arrive after disposal because unsubscribing happens inside Dispose.
				return;
			}
            DisplayStatus(args.Message);
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			CheckBoxControl control = sender as CheckBoxControl;
			if (control == null)
			{
				return;
			}

			// Stores the flag before EnableDisableControls, which reads it from modifiedSettings.
			modifiedSettings.Enabled = control.Checked;
			EnableDisableControls();
			FireEvent();
		}

		/// <summary>
		/// ellipsisLabel1, ellipsisLabel7, ellipsisLabel8 and label are not touched, so they stay
		/// enabled in both states.
		/// </summary>
		private void EnableDisableControls()
		{
			if (modifiedSettings.Enabled)
			{
				this.twCollabServerPortTextBox.Enabled = true;
				this.twDirectoryNumberTextBox.Enabled = true;
				this.twGatewayIPTextBox.Enabled = true;
				this.twPresenceServerPortTextBox.Enabled = true;
				this.twTelephonyServerPortTextBox.Enabled = true;
				this.twYAServerPortTextBox.Enabled = true;
				this.twRetreiveButton.Enabled = true;
				this.ellipsisLabel2.Enabled = true;
				this.ellipsisLabel3.Enabled = true;
				this.ellipsisLabel4.Enabled = true;
				this.ellipsisLabel5.Enabled = true;
				this.ellipsisLabel6.Enabled = true;
				this.ellipsisLabel9.Enabled = true;
				this.ellipsisLabel10.Enabled = true;
				this.ellipsisLabel11.Enabled = true;
				this.ellipsisLabel12.Enabled = true;
				this.ellipsisLabel13.Enabled = true;
				this.ellipsisLabel14.Enabled = true;
				this.ellipsisLabel15.Enabled = true;
				this.ellipsisLabel16.Enabled = true;
			}
			else
			{
				this.twCollabServerPortTextBox.Enabled = false;
				this.twDirectoryNumberTextBox.Enabled = false;
				this.twGatewayIPTextBox.Enabled = false;
				this.twPresenceServerPortTextBox.Enabled = false;
				this.twTelephonyServerPortTextBox.Enabled = false;
				this.twYAServerPortTextBox.Enabled = false;
				this.twRetreiveButton.Enabled = false;
				this.ellipsisLabel2.Enabled = false;
				this.ellipsisLabel3.Enabled = false;
				this.ellipsisLabel4.Enabled = false;
				this.ellipsisLabel5.Enabled = false;
				this.ellipsisLabel6.Enabled = false;
				this.ellipsisLabel9.Enabled = false;
				this.ellipsisLabel10.Enabled = false;
				this.ellipsisLabel11.Enabled = false;
				this.ellipsisLabel12.Enabled = false;
				this.ellipsisLabel13.Enabled = false;
				this.ellipsisLabel14.Enabled = false;
				this.ellipsisLabel15.Enabled = false;
				this.ellipsisLabel16.Enabled = false;
			}
		}
		#endregion

		#region OnClicked Events

		private void OnGoingOfflineCallback(DialogResult result, MessageBoxForm mb, object args)
		{
			// The box is closed before the result is checked, so it closes on both OK and cancel.
			mb.Close();
			if (result != DialogResult.OK)
			{
				return;
			}
			// Tunnels are stopped after going offline, so the certificate request starts from a
			// fresh tunnel in StartRetrieving.
			OfflineService.Instance.SetOffline(this, true, false, 4);
			tunnelSrv.StopTunnels();

			// Retrieves without a prompt and carries forceRenew, so a confirmed renewal still
			// rewrites the settings.
			RetrieveCertificate(false, forceRenew);
		}

		private void OnRenewCertCallback(DialogResult result, MessageBoxForm mb, object args)
		{
			mb.Close();
			if (result != DialogResult.OK)
			{
				return;
			}

			// Set before either branch, so both the direct path and the go-offline path force the
			// settings to be written.
			forceRenew = true;
			if (AppSettingsService.Instance.RunInTeleworkerMode && !OfflineService.Instance.GetOffline())
			{
				this.theDialogHolder.Dialog = MessageHelper.AskUser("warninglowercase",
						"warninglowercase",
						"rs_goofflinetoretirevecert",
						"",
						"",
						new MessageBoxForm.MessageBoxFormCallback(OnGoingOfflineCallback),
						null,
						rm);
			}
			else
			{
				tunnelSrv.StopTunnels();
				RetrieveCertificate(false, forceRenew);
			}
		}

		private void OnStartRetrieveCertCallback(DialogResult result, MessageBoxForm mb, object args)
		{
			mb.Close();
			if (result != DialogResult.OK)
			{
				return;
			}
			// Runs only when the user confirmed; the settings were already persisted by
			// RetrieveCertificate.
			this.StartRetrieving();
		}
		#endregion

		#region Configure-> User Exited

		private void RetrieveCertUponSave(bool prompt)
		{
			// Persists unconditionally, even when the only difference is the enable state.
			StoreService.Instance["TeleworkerSettings"] = modifiedSettings;
			StoreService.Instance.Save();
			originalSettings = modifiedSettings.Clone() as TeleworkerSettings;

			this.tunnelSrv.CancelCertificateRequest();
			this.tunnelSrv.Settings = originalSettings;
			// The result of GenerateConfigFile is not checked here. StartRetrieving regenerates
			// the config if the tunnel fails to start.
			this.tunnelSrv.GenerateConfigFile();

			// Proceed with Cert retrieve without asking
			this.StartRetrieving();
			if (prompt)
			{
				MessageHelper.ShowMessage("infolowercase", "infolowercase", "rs_autostartretrievecert", "", rm, 15000);
			}
		}

		/// <summary>
		/// This callback is called whenever the user confirm of deny
		/// going offline in the message box displayed after he
		/// saves the Teleworker settings
		/// </summary>
		/// <param name="result"></param>
		/// <param name="mb"></param>
		/// <param name="args"></param>
		private void OnGoingOfflineUponSaveCallback(DialogResult result, MessageBoxForm mb, object args)
		{
			mb.Close();
			// Cleared whatever the answer, so closing is allowed again.
			this.isAsking = false;
			if (result == DialogResult.OK)
			{
				OfflineService.Instance.SetOffline(this, true, false, 4);
				tunnelSrv.StopTunnels();
				RetrieveCertUponSave(false);
			}
			// When set, the window is closed through the action service once the question has been
			// answered.
			if (queryClose)
			{
				queryClose = false;
				ActionListService.Instance.ExecuteAction("CloseConfigurationWindow", this);
			}
		}

		#endregion
	}
}
