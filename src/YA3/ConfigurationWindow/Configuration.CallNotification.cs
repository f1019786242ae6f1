/*
 * Edits per-line call notification settings (screen-pop info, ringtone per extension) and two
 * chat-pop and missed-call check boxes, and writes them to AppSettingsService and RingtoneService
 * on Save. Initialize looks up the services and calls OnPhoneLinesChanged, which rebuilds the list
 * view from a cloned working table and a snapshot of it; that rebuild runs again whenever the
 * phone's lines change or Reset is called. List view edits update the working table and the
 * current ringtone map. Dirty compares both against their snapshots and the check-box flags. Save
 * copies only rows marked IsDirty back and re-takes the snapshots.
 */
namespace SyriFen.YA3.ConfigurationWindow
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using SyriFen.Controls;
	using SyriFen.Framework;
	using SyriFen.KMCore;
	using SyriFen.Library;
	using SyriFen.Search.KMSearch;
	using SyriFen.Telephony;
	using RingtoneType = SyriFen.Framework.Ringtone.RingtoneType;

	/// <summary>
	/// Summary description for CallNotificationPropertySheet.
	/// </summary>
	public class CallNotificationPropertySheet: UserControl, IPropertySheet, IDialogHolderClient
	{
		/// <summary>
		/// Ringtone per extension as last read from or written to RingtoneService;
		/// AreRingtonesDirty compares currentAssignedRingtones, which holds the edits shown in the
		/// rows, against it.
		/// </summary>
		private readonly Dictionary<string, Ringtone> storedAssignedRingtones = new Dictionary<string, Ringtone>();
		private readonly Dictionary<string, Ringtone> currentAssignedRingtones = new Dictionary<string, Ringtone>();
		private readonly string name;
		/// <summary>
		/// Each of these three flags flips on every check-box change, so checking and then
		/// unchecking a box leaves it false again.
		/// </summary>
		private bool screenPopDirty;
		private bool chatPopDirty;
		private bool missedCallsDirty;
		private ScreenPopInfoTable screenPopInfoTable;
		/// <summary>
		/// Clone of screenPopInfoTable taken at rebuild and at Save;
		/// CallNotificationSettingsChanged compares edits against it to decide whether a row is
		/// still dirty.
		/// </summary>
		private ScreenPopInfoTable originalScreenPopInfoTable;
		private ScreenPopInfoTable appSettingsScreenPopInfoTable;
		private AppSettingsService appSettings;
		private CallNotificationSettingsListView listView;
		private KMIndex kmService;
		private List<Ringtone> ringtones;
		private CheckBoxControl displayMainExtensionsMissedCallscheckBox;
		private DialogInnerPanel dialogInnerPanel1;
		private FlatLabel label;
		private FlatLabel label1;
		private CheckBoxControl displayChatPopsCheckBox;
		// Required designer variable.
		private readonly System.ComponentModel.Container components;
		private PropertySheetChangedEventHandler cg;
		private DialogHolder theDialogHolder;
		private RingtoneService ringtoneService;

		public CallNotificationPropertySheet(string name)
		{
			InitializeComponent();
			this.name = name;
			screenPopDirty = false;
			chatPopDirty = false;
			missedCallsDirty = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				// Unhook from events
				if (kmService != null)
				{
					// The KMSettingsChanged subscription is made in Load, not Initialize, so
					// kmService being set does not by itself mean the handler is attached.
					kmService.KMSettingsChanged -= OnKMServiceKMSettingsChanged;
				}

				if (ringtoneService != null)
				{
					ringtoneService.RingtonesChanged -= OnRingtoneServiceRingtonesChanged;
				}

				YAApplication.Phone.LinesChanged -= OnPhoneLinesChanged;
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(CallNotificationPropertySheet));
			dialogInnerPanel1 = new DialogInnerPanel();
			this.listView = new CallNotificationSettingsListView();
			this.displayChatPopsCheckBox = new SyriFen.Controls.CheckBoxControl();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.label = new SyriFen.Controls.FlatLabel();
			this.displayMainExtensionsMissedCallscheckBox = new SyriFen.Controls.CheckBoxControl();
			dialogInnerPanel1.SuspendLayout();
			this.SuspendLayout();
			//
			// dialogInnerPanel1
			//      
			dialogInnerPanel1.Controls.Add(this.displayMainExtensionsMissedCallscheckBox);
			dialogInnerPanel1.Controls.Add(this.listView);
			dialogInnerPanel1.Controls.Add(this.displayChatPopsCheckBox);
			dialogInnerPanel1.Controls.Add(this.label1);
			dialogInnerPanel1.Controls.Add(this.label);
			dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(dialogInnerPanel1, "dialogInnerPanel1");
			dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.Name = "listView";
			this.listView.TabStop = false;
			this.listView.CallNotificationSettingsChanged += CallNotificationSettingsChanged;
			//
			// displayChatPopsCheckBox
			//
			this.displayChatPopsCheckBox.Color = null;
			this.displayChatPopsCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.displayChatPopsCheckBox, "displayChatPopsCheckBox");
			this.displayChatPopsCheckBox.Name = "displayChatPopsCheckBox";
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			//
			// label
			//
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			this.label.WordWrap = true;
			//
			// displayMainExtensionsMissedCallscheckBox
			//
			this.displayMainExtensionsMissedCallscheckBox.Color = null;
			this.displayMainExtensionsMissedCallscheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.displayMainExtensionsMissedCallscheckBox, "displayMainExtensionsMissedCallscheckBox");
			this.displayMainExtensionsMissedCallscheckBox.Name = "displayMainExtensionsMissedCallscheckBox";
			// 
			// CallNotificationPropertySheet
			// 
			this.Controls.Add(dialogInnerPanel1);
			this.Name = "CallNotificationPropertySheet";
			resources.ApplyResources(this, "$this");
			dialogInnerPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region IPropertySheet Members
		/// <summary>
		/// Closes the shared Manage Ringtones dialog if it is open, and never blocks closing.
		/// </summary>
		bool IPropertySheet.QueryClose()
		{
			CallNotificationSettingsRowControl.CloseManageRingtonesDialog();
			return true;
		}

		/// <summary>
		/// True if either check box differs from its saved value, any screen-pop row is dirty, or
		/// any extension's ringtone differs from the stored one.
		/// </summary>
		bool IPropertySheet.Dirty
		{
			get
			{
				return screenPopDirty || chatPopDirty || missedCallsDirty || AreRingtonesDirty();
			}
		}

		string IPropertySheet.SortName
		{
			get
			{
				return "Call Notification";
			}
		}

		/// <summary>
		/// Clearing the current ringtones before the rebuild makes OnPhoneLinesChanged refill them
		/// from RingtoneService, which discards unsaved ringtone choices. Setting Checked can raise
		/// the toggle handlers, so the flags are forced back to false afterwards.
		/// </summary>
		void IPropertySheet.Reset()
		{
			displayChatPopsCheckBox.Checked = appSettings.PopupChatWindow;
			displayMainExtensionsMissedCallscheckBox.Checked = appSettings.DisplayOnlyMainExtensionsMissedCalls;
			currentAssignedRingtones.Clear();
			OnPhoneLinesChanged(this, null);
			screenPopDirty = false;
			chatPopDirty = false;
			missedCallsDirty = false;
		}

		bool IPropertySheet.Validate()
		{
			return true;
		}

		System.Windows.Forms.Panel IPropertySheet.Content
		{
			get { return dialogInnerPanel1; }
		}

		void IPropertySheet.Initialize()
		{
			InitializeComponent();
			ringtoneService = (RingtoneService) App.ServiceRegistry.Lookup(typeof (RingtoneService).FullName);
			ringtoneService.RingtonesChanged += OnRingtoneServiceRingtonesChanged;
			YAApplication.Phone.LinesChanged += OnPhoneLinesChanged;
			label.Text = LocalizationHelper.ReplaceProductName(label.Text);
			label1.Text = LocalizationHelper.ReplaceProductName(label1.Text);
			appSettings = (AppSettingsService) App.ServiceRegistry.Lookup(typeof (AppSettingsService).FullName);

			// Each box is given its saved value before its handler is attached, so that first
			// assignment does not toggle a dirty flag.
			displayChatPopsCheckBox.Checked = appSettings.PopupChatWindow;
			displayChatPopsCheckBox.CheckedChanged += OnDisplayChatPopsCheckBoxCheckedChanged;
			displayMainExtensionsMissedCallscheckBox.Checked = appSettings.DisplayOnlyMainExtensionsMissedCalls;
			displayMainExtensionsMissedCallscheckBox.CheckedChanged += OnDisplayMainExtensionsMissedCallscheckBoxCheckedChanged;
			appSettingsScreenPopInfoTable = appSettings.ScreenPopInfoTable;

			// HoldSettings indexes the table by every current line's extension, so any missing
			// lines are added before the rows are built, and written back here when the default
			// extension is new.
			if (!appSettingsScreenPopInfoTable.Contains(appSettings.DefaultExtension))
			{
				AddNewScreenPopSettings(appSettingsScreenPopInfoTable);
				appSettings.ScreenPopInfoTable = appSettingsScreenPopInfoTable;
			}

			ringtones = ringtoneService.GetRingtones();

			var kmEnabled = App.FeatureTable[14].Enabled;

			// With the feature on, the knowledge-management column follows the KM index's
			// EnableKMPopup setting, and OnKMServiceKMSettingsChanged keeps it in step later.
			if (kmEnabled)
			{
				KMService kmCoreService = (KMService) (App.ServiceRegistry.Lookup(typeof (KMService).FullName));
				kmService = kmCoreService.KMIndex;
				CallNotificationSettingsRowControl.SetGlobalKmPopupEnabled(kmService.KMIndexSettings.EnableKMPopup);
				listView.DisplayKnowledgeManagement = kmService.KMIndexSettings.EnableKMPopup;
			}
			else
			{
				listView.DisplayKnowledgeManagement = false;
			}

			OnPhoneLinesChanged(this, null);
		}

		/// <summary>
		/// Adds any new lines to the settings table, clones one row per current line into the
		/// working table, and snapshots it. The list view is then refilled. The stored ringtones
		/// are re-read for every extension, but current ones are kept where they already exist, so
		/// unsaved picks survive a line change.
		/// </summary>
		private void OnPhoneLinesChanged(object sender, LinesChangedEventArgs<MitaiLine> e)
		{
			AddNewScreenPopSettings(appSettingsScreenPopInfoTable);
			screenPopInfoTable = HoldSettings(appSettingsScreenPopInfoTable);
			originalScreenPopInfoTable = screenPopInfoTable.Clone();

			listView.Reset();
			storedAssignedRingtones.Clear();

			foreach (var info in screenPopInfoTable.GetAll())
			{
				if (!storedAssignedRingtones.ContainsKey(info.Extension))
				{
					storedAssignedRingtones.Add(info.Extension, ringtoneService.GetAssociatedRingtone(info.Extension));
					if (!currentAssignedRingtones.ContainsKey(info.Extension))
					{
						currentAssignedRingtones[info.Extension] = ringtoneService.GetAssociatedRingtone(info.Extension);
					}
					// A ringtone that is no longer in the available list is shown as none (null).
					// AreRingtonesDirty treats null the same as a system ringtone.
					if (!ringtones.Contains(currentAssignedRingtones[info.Extension]))
					{
						currentAssignedRingtones[info.Extension] = null;
					}
				}

				var settings = new CallNotificationSettings(info, currentAssignedRingtones[info.Extension]);

				listView.Add(settings, ringtones);
			}
		}
		string IPropertySheet.Name
		{
			get { return name; }
		}

		void IPropertySheet.Load()
		{
			if (kmService != null)
			{
				kmService.KMSettingsChanged += OnKMServiceKMSettingsChanged;
			}
		}

		/// <summary>
		/// Only rows whose IsDirty is set are copied into the settings table, and their flag is
		/// cleared first, so the stored copy is not marked dirty. The whole table is then written
		/// back.
		/// </summary>
		void IPropertySheet.Save()
		{
			appSettings.PopupChatWindow = displayChatPopsCheckBox.Checked;
			appSettings.DisplayOnlyMainExtensionsMissedCalls =
					displayMainExtensionsMissedCallscheckBox.Checked;
			foreach (var info in screenPopInfoTable.GetAll())
			{
				if (info.IsDirty)
				{
					info.IsDirty = false;
					appSettingsScreenPopInfoTable[info.Extension] = info;
				}
			}
			appSettings.ScreenPopInfoTable = appSettingsScreenPopInfoTable;
			SaveRingtones();
			originalScreenPopInfoTable = screenPopInfoTable.Clone();
			screenPopDirty = false;
			chatPopDirty = false;
			missedCallsDirty = false;
			CleanUp();
		}
		#endregion

		#region Events
		public event PropertySheetChangedEventHandler Changed
		{
			// Synchronized accessors lock the instance while a handler is added or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				cg += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				cg -= value;
			}
		}

		#endregion

		#region IDialogHolderClient Members
		void IDialogHolderClient.SetDialogHolder(DialogHolder dialogHolder) { theDialogHolder = dialogHolder; }
		#endregion

		#region Event Handlers
		private void OnDisplayChatPopsCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			chatPopDirty = !chatPopDirty;
			RaiseChanged();
		}
			
		private void OnDisplayMainExtensionsMissedCallscheckBoxCheckedChanged(object sender, EventArgs e)
		{
			missedCallsDirty = !missedCallsDirty;
			RaiseChanged();
		}

		/// <summary>
		/// Whether a row is dirty is judged against the snapshot, not against the previous edit.
		/// Editing a row and then restoring its original values clears IsDirty on the stored entry.
		/// Any other change replaces the entry and marks it dirty. A row the table lacks is added
		/// as dirty.
		/// </summary>
		private void CallNotificationSettingsChanged(object sender, CallNotificationSettingsChangedEventArgs e)
		{
			if (screenPopInfoTable.Contains(e.CallNotificationSettings.ScreenPopInfo))
			{
				if (originalScreenPopInfoTable[e.CallNotificationSettings.ScreenPopInfo.Extension].Equals(e.CallNotificationSettings.ScreenPopInfo))
				{
					screenPopInfoTable[e.CallNotificationSettings.ScreenPopInfo.Extension].IsDirty = false;
				}
				else
				{
					screenPopInfoTable[e.CallNotificationSettings.ScreenPopInfo.Extension] =
						e.CallNotificationSettings.ScreenPopInfo;
					screenPopInfoTable[e.CallNotificationSettings.ScreenPopInfo.Extension].IsDirty = true;
				}
			}
			else
			{
				e.CallNotificationSettings.ScreenPopInfo.IsDirty = true;
				screenPopInfoTable.Add(e.CallNotificationSettings.ScreenPopInfo);
			}

			// The row's ringtone is recorded even when the screen-pop info is unchanged, so a
			// ringtone-only edit still reaches AreRingtonesDirty.
			currentAssignedRingtones[e.CallNotificationSettings.ScreenPopInfo.Extension] = e.
				CallNotificationSettings.AssociatedRingtone;

			// screenPopDirty ends true if any row is dirty and false otherwise. If the table is
			// empty, the loop never runs and the flag keeps its value.
			foreach (var info in screenPopInfoTable.GetAll())
			{
				if (info.IsDirty)
				{
					screenPopDirty = true;
					break;
				}
				screenPopDirty = false;
			}
			RaiseChanged();
		}

		private void OnKMServiceKMSettingsChanged(object sender, EventArgs e)
		{
			CallNotificationSettingsRowControl.SetGlobalKmPopupEnabled(kmService.KMIndexSettings.EnableKMPopup);
			listView.DisplayKnowledgeManagement = kmService.KMIndexSettings.EnableKMPopup;
			listView.UpdateView();
		}
		#endregion

		#region Private Methods
		private void RaiseChanged()
		{
			PropertySheetChangedEventArgs args = new PropertySheetChangedEventArgs();
			if(cg != null)
			{
				cg(this, args);
			}
		}

		/// <summary>
		/// Builds the working table from clones, so list edits do not touch the settings table
		/// until Save. The indexer needs an entry for every line, which AddNewScreenPopSettings
		/// provides. IsSoftphone is recomputed from the current default device on each rebuild.
		/// </summary>
		private ScreenPopInfoTable HoldSettings(ScreenPopInfoTable table)
		{
			var holdTable = new ScreenPopInfoTable();

			var keys = GetDefaultDeviceLines();
			foreach(var key in keys)
			{
				holdTable[key.Extension] = (ScreenPopInfo)table[key.Extension].Clone();
				holdTable[key.Extension].IsSoftphone = DeviceType.SoftPhone == appSettings.DefaultDevice;
			}

			return holdTable;
		}

		/// <summary>
		/// Adds a default ScreenPopInfo only for line extensions the table lacks. Existing entries,
		/// including those of lines no longer present, are left unchanged.
		/// </summary>
		private void AddNewScreenPopSettings(ScreenPopInfoTable table)
		{
			var keys = GetDefaultDeviceLines();
			foreach(var key in keys)
			{
				if (!table.Contains(key.Extension))
				{
					var newInfo = new ScreenPopInfo(key.Extension);
					newInfo.IsSoftphone = DeviceType.SoftPhone == appSettings.DefaultDevice;
					table.Add(newInfo);
				}
			}
		}

		private static IMitaiLine[] GetDefaultDeviceLines()
		{
			return YAApplication.Phone.GetLines();
		}

		private void CleanUp()
		{
			screenPopDirty = false;
			chatPopDirty = false;
			missedCallsDirty = false;
		}

		/// <summary>
		/// Differing counts or a missing key mean dirty. Null and SystemRingtone count as equal, so
		/// stored null against current SystemRingtone is not dirty, but stored null against a
		/// custom ringtone is. Other values are compared with Equals.
		/// </summary>
		private bool AreRingtonesDirty()
		{
			if (storedAssignedRingtones.Count != currentAssignedRingtones.Count)
			{
				return true;
			}

			foreach (var kv in storedAssignedRingtones)
			{
				// check for key equality
				if (!currentAssignedRingtones.ContainsKey(kv.Key))
				{
					return true;
				}

				//check for value equality
				if (kv.Value == null || kv.Value.Type == RingtoneType.SystemRingtone)
				{
					if (currentAssignedRingtones[kv.Key] == null || currentAssignedRingtones[kv.Key].Type == RingtoneType.SystemRingtone)
					{
						continue;
					}
					return true;
				}

				if (!kv.Value.Equals(currentAssignedRingtones[kv.Key]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Refills the existing list instance rather than replacing it, then redraws the rows.
		/// </summary>
		private void OnRingtoneServiceRingtonesChanged(object sender, EventArgs e)
		{
			ringtones.Clear();
			ringtones.AddRange(ringtoneService.GetRingtones());
			listView.UpdateView();
		}

		/// <summary>
		/// A null or system ringtone removes the extension's association, and any other ringtone is
		/// associated. The stored map becomes a copy of the current one, so AreRingtonesDirty
		/// returns false right after.
		/// </summary>
		private void SaveRingtones()
		{
			storedAssignedRingtones.Clear();

			foreach (var kv in currentAssignedRingtones)
			{
				if (kv.Value != null && kv.Value.Type != RingtoneType.SystemRingtone)
				{
					ringtoneService.AssociateRingtone(kv.Key, kv.Value);
				}
				else
				{
					ringtoneService.DisassociateRingtone(kv.Key);
				}

				storedAssignedRingtones.Add(kv.Key, kv.Value);
			}
		}
		#endregion
	}
}
