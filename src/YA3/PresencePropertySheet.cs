/*
 * Hosts an editor for presence settings: four stored advisory messages with radio buttons that
 * pick the active one, the calendar advisory or no message; an idle timeout; and a received-files
 * folder. Initialize must run before anything else, because it looks up the offline,
 * advisory-message and app-settings services, subscribes to their change events, and builds the
 * label and radio lists that every later handler indexes into. Load copies service state into
 * local fields and controls. User edits update those fields and raise Changed. Dirty compares the
 * fields with the services, Validate checks the minutes and the folder, and Save writes everything
 * back. Dispose unsubscribes from every service and closes any open folder browser.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using SyriFen.Application;
using App = SyriFen.Framework.App;
using Environment = System.Environment;
using IPropertySheetManager = SyriFen.Framework.IPropertySheetManager;
using PropertySheetChangedEventArgs = SyriFen.Framework.PropertySheetChangedEventArgs;
using SyriFen.Framework;
using IPropertySheet = SyriFen.Framework.IPropertySheet;
using IDialogHolderClient = SyriFen.Framework.IDialogHolderClient;
using DialogHolder = SyriFen.Framework.DialogHolder;
using PropertySheetChangedEventHandler = SyriFen.Framework.PropertySheetChangedEventHandler;
using static SyriFen.Framework.App;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3
{
	/// <summary>
	/// Besides IPropertySheet, it takes a DialogHolder through IDialogHolderClient, so that it
	/// never stacks a second error box or folder browser over one already shown.
	/// </summary>
	public class PresencePropertySheet : System.Windows.Forms.UserControl, IPropertySheet, IDialogHolderClient
	{
		#region Private Vars
		/// <summary>
		/// Standard Win32 message number, posted to an open folder-browser window when the sheet is
		/// disposed.
		/// </summary>
		private const int WM_QUIT = 0x0012;
		private System.ComponentModel.Container components = null;
		private DialogInnerPanel dialogInnerPanel;
		private FlatLabel label;
		private FlatLabel label2;
		private DialogHolder theDialogHolder;
		private ControlOutline controlOutline;
		private FlatLabel labelNoMessage;
		private FlatLabel labelOutlookAdvisory;
		private EditLabelControl editLabelControl1;
		private EditLabelControl editLabelControl2;
		private EditLabelControl editLabelControl3;
		private EditLabelControl editLabelControl4;
		private RadioButtonControl radioButtonControlNoMessage;
		private RadioButtonControl radioButtonControlOutllokAdvisory;
		private RadioButtonControl radioButtonControl1;
		private RadioButtonControl radioButtonControl2;
		private RadioButtonControl radioButtonControl3;
		private RadioButtonControl radioButtonControl4;
		private FlatLabel labelGridline1;
		private FlatLabel labelGridline2;
		private FlatLabel labelGridline3;
		private FlatLabel labelGridline4;
		private FlatLabel labelGridline5;
		private DialogInnerPanel dialogInnerPanelRadioHolder;
		/// <summary>
		/// Set first in Dispose; every event handler checks it and returns, because service and
		/// control events can still arrive during teardown.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Null until Load runs GetAdvisoryFromService; only ReadInEditLabelText guards against
		/// null.
		/// </summary>
		private AdvisoryMessageHolder advisoryHolder = null;
		private readonly string name;
		/// <summary>
		/// Indexes 0 to 3 line up with AdvisoryMessages indexes 0 to 3, and with the first four
		/// entries of radioButtons.
		/// </summary>
		private List<EditLabelControl> editLabels;
		/// <summary>
		/// The order set in Initialize is the index convention: 0 to 3 are the messages, Count-2 is
		/// the calendar advisory and Count-1 is no message.
		/// </summary>
		private List<RadioButtonControl> radioButtons;
		private AdvisoryMessageService advisoryMessageService = null;
		/// <summary>
		/// Starts false so that text set while populating labels does not raise Changed;
		/// GetAdvisoryFromService leaves it true after the first load.
		/// </summary>
		private bool editing = false;
		/// <summary>
		/// Maps each EditLabelControl to its radio button, so the shared edit handlers can find the
		/// partner of the sender.
		/// </summary>
		private readonly Hashtable labelRadioMatching = new Hashtable();
		private OfflineService offlineService = null;
		private AppSettingsService appSettingsService = null;
		/// <summary>
		/// Holds -1 when the text box does not parse as an integer; Validate accepts only 1 to 99.
		/// </summary>
		private Int32 minutesToIdle;
		private TextBoxControl textBoxMinutesToIdle;
		private CheckBoxControl checkBoxUseIdle;
		private FlatLabel label3;
		private ControlOutline controlOutlineForDirButton;
		private ButtonControl buttonFolderChooser;
		private SyriFen.Controls.SafeFolderBrowser.SafeFolderBrowser folderBrowserDialog1;
		private SyriFen.Controls.TextBoxControl textBoxDirectory;
		private FlatLabel labelUseIdleLineTwo;
		private FlatLabel labelMinutes;
		/// <summary>
		/// Mirrors the check box; Dirty compares it with the service.
		/// </summary>
		bool idleEnabled;
		#endregion

		#region Constructors
		/// <summary>
		/// Only builds the controls and stores the name that IPropertySheet.Name returns; no
		/// service is touched until Initialize.
		/// </summary>
		public PresencePropertySheet(string name)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.disposed = false;
			this.name = name;
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Handler removal with new delegate instances works because delegates compare by target
		/// and method. base.Dispose sits in finally, so it still runs if any unsubscribe throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				disposed = true;
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
						components = null;
					}

					if (advisoryMessageService != null)
					{
						advisoryMessageService.Changed -= new AdvisoryMessageService.AdvisoryMessageChangedEventHandler(OnAdvisoryMessageServiceChanged);
						advisoryMessageService = null;
					}
					if (appSettingsService != null)
					{
						appSettingsService.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);
						appSettingsService = null;
					}
					if (offlineService != null)
					{
						offlineService.Change -= new OfflineService.OfflineChanged(OnOfflineServiceChanged);
						offlineService = null;
					}
					AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
					if (dialogInnerPanel != null)
					{
						dialogInnerPanel.Dispose();
						dialogInnerPanel = null;
					}
					// need to close the folder browser dialog explicitly
					CloseFolderBrowserDialog();

				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void CloseFolderBrowserDialog()
		{
			if (folderBrowserDialog1 != null)
			{
				// Looks for a top-level window of the standard dialog class whose title is the
				// localized browse caption; a zero handle means no browser is currently showing.
				IntPtr hdlg = Win32Utility.FindWindow("#32770", LocalizationHelper.LoadString("rs_browse_for_folder", ResourceHelper.GetResourceManager()));
				if (hdlg != IntPtr.Zero)
				{
					Win32Utility.PostMessage(hdlg, WM_QUIT, 0, 0);
				}
				folderBrowserDialog1.Dispose();
				folderBrowserDialog1 = null;
			}
		}

		#endregion

		#region Designer Generated Methods
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresencePropertySheet));
			this.dialogInnerPanel = new SyriFen.Controls.DialogInnerPanel();
			this.textBoxMinutesToIdle = new SyriFen.Controls.TextBoxControl();
			this.labelUseIdleLineTwo = new SyriFen.Controls.FlatLabel();
			this.controlOutlineForDirButton = new SyriFen.Controls.ControlOutline();
			this.buttonFolderChooser = new SyriFen.Controls.ButtonControl();
			this.textBoxDirectory = new SyriFen.Controls.TextBoxControl();
			this.label3 = new SyriFen.Controls.FlatLabel();
			this.controlOutline = new SyriFen.Controls.ControlOutline();
			this.labelNoMessage = new SyriFen.Controls.FlatLabel();
			this.labelGridline5 = new SyriFen.Controls.FlatLabel();
			this.labelGridline4 = new SyriFen.Controls.FlatLabel();
			this.labelGridline3 = new SyriFen.Controls.FlatLabel();
			this.labelGridline2 = new SyriFen.Controls.FlatLabel();
			this.labelGridline1 = new SyriFen.Controls.FlatLabel();
			this.editLabelControl4 = new SyriFen.Controls.EditLabelControl();
			this.editLabelControl3 = new SyriFen.Controls.EditLabelControl();
			this.editLabelControl2 = new SyriFen.Controls.EditLabelControl();
			this.editLabelControl1 = new SyriFen.Controls.EditLabelControl();
			this.labelOutlookAdvisory = new SyriFen.Controls.FlatLabel();
			this.dialogInnerPanelRadioHolder = new SyriFen.Controls.DialogInnerPanel();
			this.radioButtonControlNoMessage = new SyriFen.Controls.RadioButtonControl();
			this.radioButtonControlOutllokAdvisory = new SyriFen.Controls.RadioButtonControl();
			this.radioButtonControl1 = new SyriFen.Controls.RadioButtonControl();
			this.radioButtonControl2 = new SyriFen.Controls.RadioButtonControl();
			this.radioButtonControl3 = new SyriFen.Controls.RadioButtonControl();
			this.radioButtonControl4 = new SyriFen.Controls.RadioButtonControl();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.labelMinutes = new SyriFen.Controls.FlatLabel();
			this.checkBoxUseIdle = new SyriFen.Controls.CheckBoxControl();
			this.label = new SyriFen.Controls.FlatLabel();
			this.folderBrowserDialog1 = new SyriFen.Controls.SafeFolderBrowser.SafeFolderBrowser();
			this.dialogInnerPanel.SuspendLayout();
			this.controlOutlineForDirButton.SuspendLayout();
			this.controlOutline.SuspendLayout();
			this.dialogInnerPanelRadioHolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// dialogInnerPanel
			// 
			this.dialogInnerPanel.Controls.Add(this.textBoxMinutesToIdle);
			this.dialogInnerPanel.Controls.Add(this.labelUseIdleLineTwo);
			this.dialogInnerPanel.Controls.Add(this.controlOutlineForDirButton);
			this.dialogInnerPanel.Controls.Add(this.textBoxDirectory);
			this.dialogInnerPanel.Controls.Add(this.label3);
			this.dialogInnerPanel.Controls.Add(this.controlOutline);
			this.dialogInnerPanel.Controls.Add(this.label2);
			this.dialogInnerPanel.Controls.Add(this.labelMinutes);
			this.dialogInnerPanel.Controls.Add(this.checkBoxUseIdle);
			this.dialogInnerPanel.Controls.Add(this.label);
			this.dialogInnerPanel.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel, "dialogInnerPanel");
			this.dialogInnerPanel.Name = "dialogInnerPanel";
			// 
			// textBoxMinutesToIdle
			// 
			resources.ApplyResources(this.textBoxMinutesToIdle, "textBoxMinutesToIdle");
			this.textBoxMinutesToIdle.Name = "textBoxMinutesToIdle";
			this.textBoxMinutesToIdle.TextChanged += new System.EventHandler(this.OnTextBoxMinutesToIdleChanged);
			// 
			// labelUseIdleLineTwo
			// 
			resources.ApplyResources(this.labelUseIdleLineTwo, "labelUseIdleLineTwo");
			this.labelUseIdleLineTwo.Name = "labelUseIdleLineTwo";
			this.labelUseIdleLineTwo.WordWrap = true;
			// 
			// controlOutlineForDirButton
			// 
			this.controlOutlineForDirButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.controlOutlineForDirButton.Controls.Add(this.buttonFolderChooser);
			resources.ApplyResources(this.controlOutlineForDirButton, "controlOutlineForDirButton");
			this.controlOutlineForDirButton.Name = "controlOutlineForDirButton";
			// 
			// buttonFolderChooser
			// 
			this.buttonFolderChooser.BackColor = System.Drawing.Color.Transparent;
			this.buttonFolderChooser.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.buttonFolderChooser, "buttonFolderChooser");
			this.buttonFolderChooser.Image = null;
			this.buttonFolderChooser.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonFolderChooser.Name = "buttonFolderChooser";
			this.buttonFolderChooser.Click += new System.EventHandler(this.buttonFolderChooser_Click);
			// 
			// textBoxDirectory
			// 
			resources.ApplyResources(this.textBoxDirectory, "textBoxDirectory");
			this.textBoxDirectory.Name = "textBoxDirectory";
			this.textBoxDirectory.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.label3.WordWrap = true;
			// 
			// controlOutline
			// 
			this.controlOutline.BackColor = System.Drawing.Color.Transparent;
			this.controlOutline.Controls.Add(this.labelNoMessage);
			this.controlOutline.Controls.Add(this.labelGridline5);
			this.controlOutline.Controls.Add(this.labelGridline4);
			this.controlOutline.Controls.Add(this.labelGridline3);
			this.controlOutline.Controls.Add(this.labelGridline2);
			this.controlOutline.Controls.Add(this.labelGridline1);
			this.controlOutline.Controls.Add(this.editLabelControl4);
			this.controlOutline.Controls.Add(this.editLabelControl3);
			this.controlOutline.Controls.Add(this.editLabelControl2);
			this.controlOutline.Controls.Add(this.editLabelControl1);
			this.controlOutline.Controls.Add(this.labelOutlookAdvisory);
			this.controlOutline.Controls.Add(this.dialogInnerPanelRadioHolder);
			resources.ApplyResources(this.controlOutline, "controlOutline");
			this.controlOutline.Name = "controlOutline";
			// 
			// labelNoMessage
			// 
			this.labelNoMessage.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			resources.ApplyResources(this.labelNoMessage, "labelNoMessage");
			this.labelNoMessage.Name = "labelNoMessage";
			this.labelNoMessage.WordWrap = true;
			// 
			// labelGridline5
			// 
			this.labelGridline5.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
			resources.ApplyResources(this.labelGridline5, "labelGridline5");
			this.labelGridline5.Name = "labelGridline5";
			this.labelGridline5.WordWrap = true;
			// 
			// labelGridline4
			// 
			this.labelGridline4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
			resources.ApplyResources(this.labelGridline4, "labelGridline4");
			this.labelGridline4.Name = "labelGridline4";
			this.labelGridline4.WordWrap = true;
			// 
			// labelGridline3
			// 
			this.labelGridline3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
			resources.ApplyResources(this.labelGridline3, "labelGridline3");
			this.labelGridline3.Name = "labelGridline3";
			this.labelGridline3.WordWrap = true;
			// 
			// labelGridline2
			// 
			this.labelGridline2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
			resources.ApplyResources(this.labelGridline2, "labelGridline2");
			this.labelGridline2.Name = "labelGridline2";
			this.labelGridline2.WordWrap = true;
			// 
			// labelGridline1
			// 
			this.labelGridline1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
			resources.ApplyResources(this.labelGridline1, "labelGridline1");
			this.labelGridline1.Name = "labelGridline1";
			this.labelGridline1.WordWrap = true;
			// 
			// editLabelControl4
			// 
			this.editLabelControl4.AutoHideEmptyEdit = true;
			this.editLabelControl4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.editLabelControl4.EditLabel = true;
			this.editLabelControl4.EditOnDoubleClick = false;
			this.editLabelControl4.EmptyLabel = "";
			this.editLabelControl4.GrayPaint = true;
			resources.ApplyResources(this.editLabelControl4, "editLabelControl4");
			this.editLabelControl4.MaxLength = 128;
			this.editLabelControl4.Multiline = false;
			this.editLabelControl4.Name = "editLabelControl4";
			this.editLabelControl4.SelectBeforeEdit = false;
			this.editLabelControl4.TabStop = false;
			this.editLabelControl4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.editLabelControl4.StartedEditing += new System.EventHandler(this.OnEditLabelStartedEditing);
			this.editLabelControl4.FinishedEditing += new System.EventHandler(this.OnEditLabelFinishedEditing);
			// 
			// editLabelControl3
			// 
			this.editLabelControl3.AutoHideEmptyEdit = true;
			this.editLabelControl3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.editLabelControl3.EditLabel = true;
			this.editLabelControl3.EditOnDoubleClick = false;
			this.editLabelControl3.EmptyLabel = "";
			this.editLabelControl3.GrayPaint = true;
			resources.ApplyResources(this.editLabelControl3, "editLabelControl3");
			this.editLabelControl3.MaxLength = 128;
			this.editLabelControl3.Multiline = false;
			this.editLabelControl3.Name = "editLabelControl3";
			this.editLabelControl3.SelectBeforeEdit = false;
			this.editLabelControl3.TabStop = false;
			this.editLabelControl3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.editLabelControl3.StartedEditing += new System.EventHandler(this.OnEditLabelStartedEditing);
			this.editLabelControl3.FinishedEditing += new System.EventHandler(this.OnEditLabelFinishedEditing);
			// 
			// editLabelControl2
			// 
			this.editLabelControl2.AutoHideEmptyEdit = true;
			this.editLabelControl2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.editLabelControl2.EditLabel = true;
			this.editLabelControl2.EditOnDoubleClick = false;
			this.editLabelControl2.EmptyLabel = "";
			this.editLabelControl2.GrayPaint = true;
			resources.ApplyResources(this.editLabelControl2, "editLabelControl2");
			this.editLabelControl2.MaxLength = 128;
			this.editLabelControl2.Multiline = false;
			this.editLabelControl2.Name = "editLabelControl2";
			this.editLabelControl2.SelectBeforeEdit = false;
			this.editLabelControl2.TabStop = false;
			this.editLabelControl2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.editLabelControl2.StartedEditing += new System.EventHandler(this.OnEditLabelStartedEditing);
			this.editLabelControl2.FinishedEditing += new System.EventHandler(this.OnEditLabelFinishedEditing);
			// 
			// editLabelControl1
			// 
			this.editLabelControl1.AutoHideEmptyEdit = true;
			this.editLabelControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.editLabelControl1.EditLabel = true;
			this.editLabelControl1.EditOnDoubleClick = false;
			this.editLabelControl1.EmptyLabel = "";
			this.editLabelControl1.GrayPaint = true;
			resources.ApplyResources(this.editLabelControl1, "editLabelControl1");
			this.editLabelControl1.MaxLength = 128;
			this.editLabelControl1.Multiline = false;
			this.editLabelControl1.Name = "editLabelControl1";
			this.editLabelControl1.SelectBeforeEdit = false;
			this.editLabelControl1.TabStop = false;
			this.editLabelControl1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.editLabelControl1.StartedEditing += new System.EventHandler(this.OnEditLabelStartedEditing);
			this.editLabelControl1.FinishedEditing += new System.EventHandler(this.OnEditLabelFinishedEditing);
			// 
			// labelOutlookAdvisory
			// 
			this.labelOutlookAdvisory.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			resources.ApplyResources(this.labelOutlookAdvisory, "labelOutlookAdvisory");
			this.labelOutlookAdvisory.Name = "labelOutlookAdvisory";
			this.labelOutlookAdvisory.WordWrap = true;
			// 
			// dialogInnerPanelRadioHolder
			// 
			this.dialogInnerPanelRadioHolder.Controls.Add(this.radioButtonControlNoMessage);
			this.dialogInnerPanelRadioHolder.Controls.Add(this.radioButtonControlOutllokAdvisory);
			this.dialogInnerPanelRadioHolder.Controls.Add(this.radioButtonControl1);
			this.dialogInnerPanelRadioHolder.Controls.Add(this.radioButtonControl2);
			this.dialogInnerPanelRadioHolder.Controls.Add(this.radioButtonControl3);
			this.dialogInnerPanelRadioHolder.Controls.Add(this.radioButtonControl4);
			this.dialogInnerPanelRadioHolder.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanelRadioHolder, "dialogInnerPanelRadioHolder");
			this.dialogInnerPanelRadioHolder.Name = "dialogInnerPanelRadioHolder";
			// 
			// radioButtonControlNoMessage
			// 
			this.radioButtonControlNoMessage.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.radioButtonControlNoMessage, "radioButtonControlNoMessage");
			this.radioButtonControlNoMessage.Name = "radioButtonControlNoMessage";
			this.radioButtonControlNoMessage.Click += new System.EventHandler(this.OnRadioButtonClicked);
			// 
			// radioButtonControlOutllokAdvisory
			// 
			this.radioButtonControlOutllokAdvisory.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.radioButtonControlOutllokAdvisory, "radioButtonControlOutllokAdvisory");
			this.radioButtonControlOutllokAdvisory.Name = "radioButtonControlOutllokAdvisory";
			this.radioButtonControlOutllokAdvisory.Click += new System.EventHandler(this.OnRadioButtonClicked);
			// 
			// radioButtonControl1
			// 
			resources.ApplyResources(this.radioButtonControl1, "radioButtonControl1");
			this.radioButtonControl1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.radioButtonControl1.Name = "radioButtonControl1";
			this.radioButtonControl1.Click += new System.EventHandler(this.OnRadioButtonClicked);
			// 
			// radioButtonControl2
			// 
			resources.ApplyResources(this.radioButtonControl2, "radioButtonControl2");
			this.radioButtonControl2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.radioButtonControl2.Name = "radioButtonControl2";
			this.radioButtonControl2.Click += new System.EventHandler(this.OnRadioButtonClicked);
			// 
			// radioButtonControl3
			// 
			resources.ApplyResources(this.radioButtonControl3, "radioButtonControl3");
			this.radioButtonControl3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.radioButtonControl3.Name = "radioButtonControl3";
			this.radioButtonControl3.Click += new System.EventHandler(this.OnRadioButtonClicked);
			// 
			// radioButtonControl4
			// 
			resources.ApplyResources(this.radioButtonControl4, "radioButtonControl4");
			this.radioButtonControl4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.radioButtonControl4.Name = "radioButtonControl4";
			this.radioButtonControl4.Click += new System.EventHandler(this.OnRadioButtonClicked);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.WordWrap = true;
			// 
			// labelMinutes
			// 
			resources.ApplyResources(this.labelMinutes, "labelMinutes");
			this.labelMinutes.Name = "labelMinutes";
			this.labelMinutes.WordWrap = true;
			// 
			// checkBoxUseIdle
			// 
			this.checkBoxUseIdle.Color = null;
			this.checkBoxUseIdle.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.checkBoxUseIdle, "checkBoxUseIdle");
			this.checkBoxUseIdle.Name = "checkBoxUseIdle";
			this.checkBoxUseIdle.CheckedChanged += new System.EventHandler(this.OnCheckBoxUseIdleChanged);
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			this.label.WordWrap = true;
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.DirectoryPath = "";
			// 
			// PresencePropertySheet
			// 
			this.Controls.Add(this.dialogInnerPanel);
			resources.ApplyResources(this, "$this");
			this.Name = "PresencePropertySheet";
			this.dialogInnerPanel.ResumeLayout(false);
			this.controlOutlineForDirButton.ResumeLayout(false);
			this.controlOutline.ResumeLayout(false);
			this.dialogInnerPanelRadioHolder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Private Methods
		/// <summary>
		/// Builds fresh args on each call and does nothing when no one has subscribed.
		/// </summary>
		private void FireEvent()
		{
			PropertySheetChangedEventArgs args = new PropertySheetChangedEventArgs();
			if (Changed != null)
			{
				Changed(this, args);
			}
		}
		
		/// <summary>
		/// Commits pending in-place edits, then replaces the holder with the service copy. It
		/// clears editing while labels are repopulated, so the four TextChanged events raise
		/// nothing, and then raises Changed once.
		/// </summary>
		private void GetAdvisoryFromService()
		{
			this.FinishEditing();
			advisoryHolder = advisoryMessageService.GetAdvisoryInfo();
			this.editing = false;
			this.UpdateMessageDisplay();
			this.editing = true;

			FireEvent();
		}
		
		/// <summary>
		/// Copies message i into label i and enables radio i only when that message is not empty,
		/// so AdvisoryMessages needs at least four entries. The selection then follows Type, and
		/// for text advisories it follows the position of ActiveMessage. IndexOf returns the first
		/// match, so with messages "Lunch","Lunch","","" and ActiveMessage "Lunch" the first radio
		/// is checked.
		/// </summary>
		private void UpdateMessageDisplay()
		{
			int i;
			for (i = 0; i < editLabels.Count; i++)
			{
				editLabels[i].Text = advisoryHolder.AdvisoryMessages[i];
				if (advisoryHolder.AdvisoryMessages[i].Length > 0)
				{
					radioButtons[i].Enabled = true;
				}
				else
				{
					radioButtons[i].Enabled = false;
				}
			}
			if(advisoryHolder.Type == AdvisoryType.NoAdvisory)
			{
				radioButtons[radioButtons.Count - 1].Checked = true;
			}
			else if (advisoryHolder.Type == AdvisoryType.OutlookCalendar)
			{
				radioButtons[radioButtons.Count - 2].Checked = true;
			}
			else
			{
				int activeMessage = advisoryHolder.AdvisoryMessages.IndexOf(advisoryHolder.ActiveMessage);
				radioButtons[activeMessage].Checked = true;
			}	
		}
		
		/// <summary>
		/// Ends any in-place edit, so each label's Text holds its committed value.
		/// </summary>
		private void FinishEditing()
		{
			foreach (EditLabelControl editLabel in editLabels)
			{
				editLabel.FinishEditing();
			}
		}
		
		/// <summary>
		/// Save runs ReadInEditLabelText(true) first, so the holder already carries the trimmed
		/// label texts when it reaches the service.
		/// </summary>
		private void SaveAdvisoryMessagesToService()
		{
			this.FinishEditing();
			advisoryMessageService.SetAdvisory(advisoryHolder);
		}

		/// <summary>
		/// Returns -1 for empty, non-numeric or overflowing text; for example "abc" gives -1, which
		/// CheckMinutesToIdleValue later rejects.
		/// </summary>
		private int GetMinutesToIdleBoxValue()
		{
			int minutes = -1;
			try
			{
				minutes = Int32.Parse(textBoxMinutesToIdle.Text);
			}
			catch
			{
				//do nothing
			}
			return (minutes);
		}

		/// <summary>
		/// When the value is out of range, it shows an error only if the holder has no dialog,
		/// resets the value to 5 and returns false. Because the field is set before the text, the
		/// resulting TextChanged sees no difference and raises nothing. Valid values are rewritten
		/// in plain form, so "07" becomes "7".
		/// </summary>
		private bool CheckMinutesToIdleValue()
		{
			// Spec says values between 1 and 99 are okay...
			if (minutesToIdle < 1 || minutesToIdle > 99)
			{
				if (theDialogHolder.Dialog == null)
				{
					MessageBoxForm box = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "badminutestoidlevalue", null, ResourceHelper.GetResourceManager());
					theDialogHolder.Dialog = box;
				}
				minutesToIdle = 5;
				this.textBoxMinutesToIdle.Text = minutesToIdle.ToString();
				return false;
			}
			this.textBoxMinutesToIdle.Text = minutesToIdle.ToString();
			return true;
		}

		/// <summary>
		/// Copies label text into the holder, and writes the stored text back to the label only
		/// when it changed. Example: "  Lunch " with trimming gives "Lunch" in both places. If that
		/// slot's radio is checked, ActiveMessage follows the new text so the holder stays
		/// consistent. Dirty passes false so that text is not trimmed while the user is still
		/// typing.
		/// </summary>
		private void ReadInEditLabelText(bool trimming)
		{
			if (this.advisoryHolder == null)
			{
				return;
			}

			for (int i=0; i < this.editLabels.Count; i++)
			{
				string newText = editLabels[i].Text;
				newText = newText ?? string.Empty;
				if (trimming)
				{
					newText = newText.Trim();
				}
				if (newText != this.advisoryHolder.AdvisoryMessages[i])
				{
					this.advisoryHolder.AdvisoryMessages[i] = newText;
					this.editLabels[i].Text = newText;
					if (this.radioButtons[i].Checked)
					{
						this.advisoryHolder.ActiveMessage = newText;
					}
				}
			}
		}

		/// <summary>
		/// Since we have variable text in the check box label, need to adjust button/labels
		/// to match.
		/// </summary>
		private void InitUseIdleControlPositions()
		{
			// An empty second line means the check box text fits on one row. The check box, text
			// box and minutes label are then moved to one Y value and chained left to right, each
			// 3 pixels after the previous one. The check box width is its measured text plus 20.
			if (labelUseIdleLineTwo.Text.Length == 0)
			{
				int yLocation = 194;
				// Need to adjust Y positions to align in one row
				this.checkBoxUseIdle.Location = new Point(checkBoxUseIdle.Location.X, yLocation);
				this.textBoxMinutesToIdle.Location = new Point(textBoxMinutesToIdle.Location.X, yLocation);
				this.labelMinutes.Location = new Point(labelMinutes.Location.X, yLocation);
				this.labelUseIdleLineTwo.Width = 0;
				// Need to adjust positions of controls based on length of text in the label
				using (Graphics g = this.CreateGraphics())
				{
					this.checkBoxUseIdle.Width = StringTools.MeasureAccurateStringWidth(g, this.checkBoxUseIdle.Text, this.checkBoxUseIdle.Font)+20;
					this.textBoxMinutesToIdle.Left = this.checkBoxUseIdle.Right + 3;
					this.labelMinutes.Left = this.textBoxMinutesToIdle.Right + 3;
				}
			}
			else
			{
				using (Graphics g = this.CreateGraphics())
				{
					// With a second line, the text box follows that label's measured width plus 7,
					// and the minutes label follows the text box.
					this.labelUseIdleLineTwo.Width = StringTools.MeasureAccurateStringWidth(g, this.labelUseIdleLineTwo.Text, this.labelUseIdleLineTwo.Font) + 7;
					this.textBoxMinutesToIdle.Left = this.labelUseIdleLineTwo.Right - 1;
					this.labelMinutes.Left = this.textBoxMinutesToIdle.Right + 3;
				}
			}
		}

		#endregion

		#region Private Event Handling
		void OnAdvisoryMessageServiceChanged(object sender, AdvisoryMessageChangedEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			// Reloads only when the service differs from the local holder, because
			// GetAdvisoryFromService discards unsaved edits.
			if (!advisoryMessageService.SameAsService(advisoryHolder))
			{
				this.GetAdvisoryFromService();
			}
		}

		private void OnCheckBoxUseIdleChanged(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			// Load sets idleEnabled before it sets Checked, so loading does not raise Changed.
			if (checkBoxUseIdle.Checked != this.idleEnabled)
			{
				this.idleEnabled = checkBoxUseIdle.Checked;
				this.FireEvent();
			}
			this.EnableDisableControls();
		}

		private void EnableDisableControls()
		{
			if (idleEnabled)
			{
				this.textBoxMinutesToIdle.Enabled = true;
			}
			else
			{
				this.textBoxMinutesToIdle.Enabled = false;
			}
		}

		private void OnTextBoxMinutesToIdleChanged(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			int value;
			value = GetMinutesToIdleBoxValue();
			// Load sets minutesToIdle before the text, so loading does not raise Changed here
			// either.
			if (this.minutesToIdle != value)
			{
				this.minutesToIdle = value;
				this.FireEvent();
			}
		}

		private void buttonFolderChooser_Click(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			// While the holder shows a dialog, a click only brings that dialog to the front.
			if (theDialogHolder.ShowingDialog)
			{
				theDialogHolder.Dialog.Activate();
				return;
			}

			try
			{
				// A 1x1 form, placed at the bottom edge of the primary screen and hidden from the
				// taskbar, is put in the holder. This makes ShowingDialog true while the browser
				// is open, and Validate and the minutes check will not stack an error box over it.
				theDialogHolder.Dialog = new Form();
				theDialogHolder.Dialog.StartPosition = FormStartPosition.Manual;
				theDialogHolder.Dialog.Size = new System.Drawing.Size(1, 1);
				theDialogHolder.Dialog.Location = new Point(Screen.PrimaryScreen.Bounds.Width - theDialogHolder.Dialog.Width - 2, Screen.PrimaryScreen.Bounds.Height);
				theDialogHolder.Dialog.ShowInTaskbar = false;
				theDialogHolder.Dialog.Show();
				IPropertySheetManager propertySheetManager = (IPropertySheetManager)App.PropertySheetManagerRegistry.Lookup("ConfigurationWindowPropertySheetManager");
				// The browser is owned by the configuration window manager's Owner; only OK copies
				// the chosen path into the box.
				if (folderBrowserDialog1.ShowDialog(propertySheetManager.Owner) == DialogResult.OK)
				{
					this.textBoxDirectory.Text = folderBrowserDialog1.DirectoryPath;
				}
			
				theDialogHolder.Dialog.Close();

				Form parent = buttonFolderChooser.FindForm();
				if (parent != null)
				{
					parent.Activate();
				}
			}
			catch
			{
				Log.LogWarning("PresencePropertySheet", "Exception caught in buttonFolderChooser_Click");
			}
			// Raises Changed even after a cancel or an exception; Dirty still decides against the
			// service values.
			this.FireEvent();
		}

		private void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			// Overwrites any unsaved folder edit with the service value.
			this.textBoxDirectory.Text = appSettingsService.ReceivedFilesDirectory;
		}

		private void OnRadioButtonClicked(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			// Positions 0 to 3 pick a stored message, 4 the calendar advisory and 5 no message.
			// Choosing a message sets ActiveMessage, which also makes Type TextBased.
			int index = this.radioButtons.IndexOf(sender as RadioButtonControl);
			if (index == radioButtons.Count - 1)
			{
				advisoryHolder.Type = AdvisoryType.NoAdvisory;
			}
			else if (index == radioButtons.Count - 2)
			{
				advisoryHolder.Type = AdvisoryType.OutlookCalendar;
			}
			else
			{
				// Takes the text already in the holder, so typing in that label counts only once
				// ReadInEditLabelText has run.
				advisoryHolder.ActiveMessage = advisoryHolder.AdvisoryMessages[index];
			}
			this.FireEvent();
		}

		/// <summary>
		/// Enables the partner radio as soon as editing starts, so a slot being filled can be
		/// chosen. The argument is null when the sender is not in labelRadioMatching.
		/// </summary>
		private static void EditLabelStartedEditing(Control radioButton)
		{
			if (radioButton == null)
			{
				return;
			}
			radioButton.Enabled = true;
		}

		/// <summary>
		/// After every label is trimmed into the holder, text equal to the localized "noadvisory"
		/// string is treated as empty. An empty slot's radio is disabled, and if it was checked,
		/// the no-message radio is checked in its place.
		/// </summary>
		private void EditLabelFinishedEditing(Control editLabel, RadioButton radioButton)
		{
			if (editLabel == null || radioButton == null)
			{
				return;
			}
			ReadInEditLabelText(true);
			if (editLabel.Text == LocalizationHelper.LoadString("noadvisory", ResourceHelper.GetResourceManager()))
			{
				editLabel.Text = String.Empty;
			}
			if (editLabel.Text.Length == 0)
			{
				radioButton.Enabled = false;
				if (radioButton.Checked)
				{
					radioButtonControlNoMessage.Checked = true;
				}
			}
		}

		private void OnEditLabelStartedEditing(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			EditLabelStartedEditing(this.labelRadioMatching[sender] as RadioButtonControl);
		}

		private void OnEditLabelFinishedEditing(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			this.EditLabelFinishedEditing(sender as EditLabelControl, this.labelRadioMatching[sender] as RadioButtonControl);
			// Moves focus to the checked radio so the edit label gives up focus.
			foreach (RadioButtonControl radioButton in this.radioButtons)
			{
				if (radioButton.Checked)
				{
					radioButton.Focus();
					break;
				}
			}
		}

		private void OnEditLabelControlTextChanged(object sender, EventArgs e)
		{
			if (disposed)
			{
				return;
			}
			// Stays silent until the first GetAdvisoryFromService has finished populating the
			// labels.
			if (editing)
			{
				this.FireEvent();
			}
		}

		private void OnStockPaintObjectsChanged()
		{
			if (disposed)
			{
				return;
			}
			this.SetBackColors();
		}

		/// <summary>
		/// Replaces the designer's fixed colors: message rows and the folder-button outline take
		/// FlatControl, and the gridlines take FlatArea.
		/// </summary>
		private void SetBackColors()
		{
			this.labelNoMessage.BackColor = AppColors.FlatControl.Basis.Color;
			this.labelOutlookAdvisory.BackColor = AppColors.FlatControl.Basis.Color;
			this.editLabelControl1.BackColor = AppColors.FlatControl.Basis.Color;
			this.editLabelControl2.BackColor = AppColors.FlatControl.Basis.Color;
			this.editLabelControl3.BackColor = AppColors.FlatControl.Basis.Color;
			this.editLabelControl4.BackColor = AppColors.FlatControl.Basis.Color;
			this.controlOutlineForDirButton.BackColor = AppColors.FlatControl.Basis.Color;
			this.labelGridline1.BackColor = AppColors.FlatArea.Basis.Color;
			this.labelGridline2.BackColor = AppColors.FlatArea.Basis.Color;
			this.labelGridline3.BackColor = AppColors.FlatArea.Basis.Color;
			this.labelGridline4.BackColor = AppColors.FlatArea.Basis.Color;
			this.labelGridline5.BackColor = AppColors.FlatArea.Basis.Color;
		}

		private void OnOfflineServiceChanged()
		{
			// Offline disables the entire content panel; Dirty also reports false while offline.
			if (offlineService.GetOffline())
			{
				this.dialogInnerPanel.Enabled = false;
			}
			else
			{
				this.dialogInnerPanel.Enabled = true;
			}
		}
		#endregion

		#region IPropertySheet Implementation
		public event PropertySheetChangedEventHandler Changed;

		/// <summary>
		/// Must precede Load, because UpdateMessageDisplay and the handlers use the lists and map
		/// built here. The offline state is applied at once rather than waiting for a change event.
		/// </summary>
		public void Initialize()
		{
			this.SetBackColors();
			this.editLabelControl1.TextChanged += new EventHandler(this.OnEditLabelControlTextChanged);
			this.editLabelControl2.TextChanged += new EventHandler(this.OnEditLabelControlTextChanged);
			this.editLabelControl3.TextChanged += new EventHandler(this.OnEditLabelControlTextChanged);
			this.editLabelControl4.TextChanged += new EventHandler(this.OnEditLabelControlTextChanged);
			AppColors.Changed+=new MethodInvoker(OnStockPaintObjectsChanged);

			this.InitUseIdleControlPositions();
			
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			offlineService.Change += new OfflineService.OfflineChanged(OnOfflineServiceChanged);
			dialogInnerPanel.Enabled = !offlineService.GetOffline();

			advisoryMessageService = (AdvisoryMessageService)App.ServiceRegistry.Lookup(typeof(AdvisoryMessageService).FullName);
			advisoryMessageService.Changed += new AdvisoryMessageService.AdvisoryMessageChangedEventHandler(OnAdvisoryMessageServiceChanged);

			int maxAdvisoryMessageLength = advisoryMessageService.MaxMessageLength;
			// The service maximum replaces the designer's 128-character limit.
			editLabelControl1.MaxLength = maxAdvisoryMessageLength;
			editLabelControl2.MaxLength = maxAdvisoryMessageLength;
			editLabelControl3.MaxLength = maxAdvisoryMessageLength;
			editLabelControl4.MaxLength = maxAdvisoryMessageLength;

			editLabels = new List<EditLabelControl>(4);
			editLabels.Add(this.editLabelControl1);
			editLabels.Add(this.editLabelControl2);
			editLabels.Add(this.editLabelControl3);
			editLabels.Add(this.editLabelControl4);
			
			radioButtons = new List<RadioButtonControl>(6);
			radioButtons.Add(this.radioButtonControl1);
			radioButtons.Add(this.radioButtonControl2);
			radioButtons.Add(this.radioButtonControl3);
			radioButtons.Add(this.radioButtonControl4);
			radioButtons.Add(this.radioButtonControlOutllokAdvisory);
			radioButtons.Add(this.radioButtonControlNoMessage);

			this.labelRadioMatching[this.editLabelControl1] = this.radioButtonControl1;
			this.labelRadioMatching[this.editLabelControl2] = this.radioButtonControl2;
			this.labelRadioMatching[this.editLabelControl3] = this.radioButtonControl3;
			this.labelRadioMatching[this.editLabelControl4] = this.radioButtonControl4;

			this.appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			this.appSettingsService.Changed +=
				new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);
			this.folderBrowserDialog1.Description = LocalizationHelper.LoadString("receivedfilesbrowsercaption", ResourceHelper.GetResourceManager());
			this.EnableDisableControls();
		}

		Panel IPropertySheet.Content
		{
			// The host shows dialogInnerPanel itself, not this UserControl.
			get { return this.dialogInnerPanel; }
		}

		bool IPropertySheet.QueryClose()
		{
			return true;
		}

		/// <summary>
		/// Reads labels without trimming, then compares each setting with the services. Example:
		/// "abc" in the minutes box makes minutesToIdle -1, which differs from the service, so the
		/// sheet reports dirty and Validate then rejects it.
		/// </summary>
		bool IPropertySheet.Dirty
		{
			get
			{
				if (disposed)
				{
					return false;
				}
				if (offlineService.GetOffline())
				{
					return false;
				}
				this.ReadInEditLabelText(false);
				if(!(advisoryMessageService.SameAsService(advisoryHolder)))
					return true;
				if(idleEnabled != appSettingsService.IdleEnabled)
					return true;
				if(minutesToIdle != appSettingsService.MinutesToIdle)
					return true;
				if(textBoxDirectory.Text != appSettingsService.ReceivedFilesDirectory)
					return true;
				return false;
			}
		}

		string IPropertySheet.Name
		{
			get { return this.name; }
		}

		string IPropertySheet.SortName
		{
			get { return "Presence and Availability"; }
		}

		/// <summary>
		/// Reloads everything from the services, discarding edits, then syncs the text box's
		/// enabled state.
		/// </summary>
		void IPropertySheet.Reset()
		{
			((IPropertySheet)this).Load();
			this.EnableDisableControls();
		}

		/// <summary>
		/// The advisory is loaded first. Each field is set before its control, so the control
		/// events see no change. An empty folder setting defaults to the Personal folder, or to its
		/// "My Received Files" subfolder when that exists and is writable, and it is stored in the
		/// service immediately. If that lookup throws, LocalApplicationData is stored instead.
		/// </summary>
		void IPropertySheet.Load()
		{
			this.GetAdvisoryFromService();
			minutesToIdle = appSettingsService.MinutesToIdle;
			idleEnabled = 	appSettingsService.IdleEnabled;
			this.checkBoxUseIdle.Checked = idleEnabled;
			this.textBoxMinutesToIdle.Text = minutesToIdle.ToString();

			string receivedFilesDirectory = appSettingsService.ReceivedFilesDirectory;
			if(receivedFilesDirectory.Length == 0)
			{
				// try the documents directory,
				// if it fails revert to application data
				try
				{
					receivedFilesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					if (IOTools.LocalDirectoryExistsAndIsWritable(receivedFilesDirectory + @"\My Received Files"))
					{
						receivedFilesDirectory = receivedFilesDirectory + @"\My Received Files";
					}
					appSettingsService.ReceivedFilesDirectory = receivedFilesDirectory;
				}
				catch
				{
					Log.LogWarning("PresencePropertySheet", "Exception caught while loading");
					appSettingsService.ReceivedFilesDirectory =
						Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				}
			}
			textBoxDirectory.Text = appSettingsService.ReceivedFilesDirectory;
			folderBrowserDialog1.DirectoryPath = appSettingsService.ReceivedFilesDirectory;
		}

		bool IPropertySheet.Validate()
		{
			// Checks the minutes first; the folder is checked only when it differs from the
			// service. On failure it shows one error if the holder has no dialog, restores the
			// service value and returns false.
			if (!CheckMinutesToIdleValue())
			{
				return false;
			}
			if (textBoxDirectory.Text != appSettingsService.ReceivedFilesDirectory)
			{
				if (!IOTools.LocalDirectoryExistsAndIsWritable(textBoxDirectory.Text))
				{
					if (theDialogHolder.Dialog == null)
					{
						MessageBoxForm box = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "badreceivedfilesdirectory", null, ResourceHelper.GetResourceManager());
						theDialogHolder.Dialog = box;
					}
					textBoxDirectory.Text = appSettingsService.ReceivedFilesDirectory;
					return false;
				}	
			}			
			return true;
		}

		void IPropertySheet.Save()
		{
			try
			{
				// Trimmed texts are committed before saving. The folder goes to both the settings
				// service and the chat session, and the idle values follow. An exception is logged
				// and shown, but settings written before it stay written.
				this.ReadInEditLabelText(true);
				this.SaveAdvisoryMessagesToService();
				appSettingsService.ReceivedFilesDirectory = this.textBoxDirectory.Text;
				SyriFen.Presence.WiredRedService.ChatSession.ReceivedFilesDir = this.textBoxDirectory.Text;
				this.idleEnabled = checkBoxUseIdle.Checked;
				appSettingsService.MinutesToIdle = minutesToIdle;
				appSettingsService.IdleEnabled = idleEnabled;
			}
			catch (Exception exception)
			{
				Log.LogError("PresencePropertySheet", "Problem saving settings", exception);
				MessageBoxForm box = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "configwinproblemsavingsettings", exception.ToString(), ResourceHelper.GetResourceManager());
				theDialogHolder.Dialog = box;
			}
		}
		#endregion

		#region IDialogHolderClient Implementation

		/// <summary>
		/// Validate, the folder button and the error path in Save all dereference this holder, so
		/// it must be set before any of them run.
		/// </summary>
		void IDialogHolderClient.SetDialogHolder(DialogHolder dialogHolder)
		{
			this.theDialogHolder = dialogHolder;
		}


		#endregion
	}
}
