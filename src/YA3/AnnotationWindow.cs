/*
 * Provides a borderless window tied to one telephone call, with a stopwatch tab, a notes tab and a
 * call-recorder tab. The constructor looks up the call's CallAnnotation, reusing one that already
 * exists. It binds the note text, the stopwatch time, the button states and the status icon to
 * that annotation, then subscribes to call, appearance and offline events, which Dispose later
 * detaches. Telephony handlers first filter by call ID, then change recordingButtonsEnabled or
 * enable and disable whole tab pages, and UpdateRecorderInterface redraws the recorder tab from
 * the annotation's RecordingState. The note is written back and flushed to the call log when the
 * window hides or the call disconnects.
 */
using SyriFen.Application;
using App = SyriFen.Framework.App;
using SyriFen.Telephony;
using SyriFen.YA3;
using SyriFen.Framework;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.Services;
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace SyriFen.YA3
{
	public class AnnotationWindow : Form, IAttachable
	{
		
		/// <summary>
		/// Party count at or above which OnLineConferenced blocks starting a new recording on a
		/// desk phone.
		/// </summary>
		const int ConferencePartiesMax = 7;


		/// <summary>
		/// Set to null in Dispose, after every handler attached to it has been removed.
		/// </summary>
		ICall call;
		/// <summary>
		/// CallID captured at construction; OnLineConnected and CreateRecording use this value,
		/// while the other handlers compare against the call's current CallID.
		/// </summary>
		readonly string origCallId;


		/// <summary>
		/// Fetched from CallAnnotation's store per call, so a window reopened for the same call
		/// sees the earlier note, stopwatch and recording state.
		/// </summary>
		readonly CallAnnotation annotation;

		private SyriFen.Controls.FlatLabel label1;
		private SyriFen.Controls.GradientPanel background;
		private readonly AppearanceService appearanceService;
		private OfflineService offlineService;
		/// <summary>
		/// Set at the start of Dispose; handlers that can still fire afterwards check it and return
		/// early.
		/// </summary>
		bool disposed = false;
		private DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.TabControl tabControl1;
		private TabPage stopwatchPage;
		private FlatLabel stopwatchTimeLabel;
		private FlatLabel stopwatchStatusLabel;
		private PictureBox stopwatchStatusIcon;
		private DialogInnerPanel dialogInnerPanel2;
		private SyriFen.Controls.ButtonControl stopwatchResetButton;
		private SyriFen.Controls.ButtonControl stopwatchStartButton;
		private TabPage notesPage;
		private TextBoxControl notesTextBox;
		private TabPage recorderPage;
		private DialogInnerPanel dialogInnerPanel3;
		private ButtonControl recorderResetButton;
		private ButtonControl recorderControlButton;
		private FlatLabel recorderTimeLabel;
		private FlatLabel recorderStatusLabel;
		private PictureBox recorderStatusIcon;
		/// <summary>
		/// Whether the call's state allows recording; it starts true only for Connected or
		/// Offering, and the connect, hold and conference handlers change it.
		/// </summary>
		bool recordingButtonsEnabled;
		readonly DeviceType deviceType;
		/// <summary>
		/// Set by OnLineDialtone so a repeated dialtone is ignored; OnLineConnected reads it to
		/// decide whether the tab pages must be re-enabled.
		/// </summary>
		bool isDisconnected = false;
		private ButtonControl stopwatchStopButton;
		private readonly ResourceManager resourceManager;

		public AnnotationWindow(ICall call)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AppSettingsService appSettings
				= (AppSettingsService) App.ServiceRegistry.Lookup("SyriFen.YA3.AppSettingsService");
			deviceType = appSettings.DefaultDevice;

			annotation = CallAnnotation.GetAnnotation(call);

			if (annotation == null)
			{
				annotation = new CallAnnotation(call, deviceType);
				CallAnnotation.RememberAnnotation(annotation);
			} else {
				// A reused annotation is repointed at this new window, since the one it was
				// created for may be gone.
				annotation.SynchronizingObject = this;

				// if already recording/paused then rebind to logged tape length
				if (annotation.Recorder.RecordingState != RecordingState.stopped) {
					// A recording already in progress keeps running, so the label is rebound to
					// its stopwatch here; a fresh annotation gets this binding only when recording
					// starts.
					Binding logged = new Binding("Text",
						annotation.Recorder.Stopwatch, "ElapsedTime", true);
					logged.Format += new ConvertEventHandler(RecordingTimeFormat);
					recorderTimeLabel.DataBindings.Add(logged);
				}
			}
			// Recorder state changes may come from outside the UI thread; UpdateRecorderInterface
			// marshals them back.
			annotation.Recorder.RecordingStateChanged += new EventHandler(HandleRecordingStateChanged);

			tabControl1.SelectedIndex = tabControl1.Controls.IndexOf(notesPage);

			Icon = App.AppIcon;

			appearanceService = (AppearanceService) App.ServiceRegistry.Lookup(
				typeof(AppearanceService).FullName);
			appearanceService.Change +=
				new AppearanceService.AppearanceChanged(OnAppearanceServiceChange);

			offlineService = (OfflineService) App.ServiceRegistry.Lookup(
				typeof(OfflineService).FullName);
			offlineService.Change += new OfflineService.OfflineChanged(offlineService_Change);

			this.call = call;
			
			this.call.Disconnected += new StatusChangeEventHandler(OnLineDisconnected);
			this.call.Connected += new StatusChangeEventHandler(OnLineConnected);
			this.call.Holding += new StatusChangeEventHandler(OnLineHold);
			this.call.Conferenced += new StatusChangeEventHandler(OnLineConferenced);
			this.call.RemoteHolding += new StatusChangeEventHandler(OnLineHeldby);
			this.call.Dialtone += new StatusChangeEventHandler(OnLineDialtone);
			this.call.TransConfDisconnected += new StatusChangeEventHandler(OnLineDialtone);  // treat TransConfDisconnect as a dialtone
			this.call.TransConfDialtone += new StatusChangeEventHandler(OnlineTransConfDialtone);
			// Held or idle calls start with recording disabled until a connect or conference event
			// enables it.
			recordingButtonsEnabled = this.call.CallData.Status == LineStatus.Connected ||
				this.call.CallData.Status == LineStatus.Offering;

			// Captured after call is assigned; later transfers or conferences can change the
			// current call ID, but this one stays fixed.
			origCallId = this.call.CallData.CallID;

			resourceManager = ResourceHelper.GetResourceManager();

			// register handlers
			notesTextBox.DataBindings.Add("Text", annotation, "Note",
				false, DataSourceUpdateMode.OnPropertyChanged);
			// The label only displays the time, so the source is never updated; StopwatchFormat
			// turns the TimeSpan into hh:mm:ss.
			Binding display = new Binding("Text", annotation.Stopwatch, "ElapsedTime", true,
				DataSourceUpdateMode.Never);
			display.Format
				+= new ConvertEventHandler(StopwatchFormat);
			stopwatchTimeLabel.DataBindings.Add(display);

			// Start is bound to the inverse of the stopwatch's Enabled and Stop to its plain
			// value, so only one of the two is usable at a time.
			Binding binding2 = new Binding("Enabled", annotation.Stopwatch, "Enabled");
			binding2.Format
				+= new ConvertEventHandler(StopwatchStartButtonEnabledFormat);
			stopwatchStartButton.DataBindings.Add(binding2);
			stopwatchStopButton.DataBindings.Add("Enabled", annotation.Stopwatch, "Enabled");

			Binding imageBinding = new Binding("Image", annotation.Stopwatch, "Enabled");
			imageBinding.Format +=
				new ConvertEventHandler(StopWatchStatusIconFormat);
			stopwatchStatusIcon.DataBindings.Add(imageBinding);

			// The form is not yet visible here, so this returns at once; OnVisibleChanged does the
			// real update when the window is shown.
			UpdateRecorderInterface();
			UpdateBackgroundColor();
			// Without the CallRecording feature and a soft phone, the recorder tab is removed, so
			// later code checks Contains before touching recorderPage.
			bool hasRecordingFeature = App.FeatureTable[(int) YAFeature.CallRecording].Enabled
				&& YAApplication.IsSoftPhoneAvailable;
			if (!hasRecordingFeature)
				tabControl1.Controls.Remove(recorderPage);

			tabControl1.SelectedIndexChanged
				+= new EventHandler(tabControl1_SelectedIndexChanged);

			// Runs the handler once so that focus starts in the notes box.
			tabControl1_SelectedIndexChanged(this, EventArgs.Empty);
		}


		#region Localization


		#region Icons
		/// <summary>
		/// Picks the on or off stopwatch icon and recolors it to the current theme's normal or
		/// disabled text color.
		/// </summary>
		static void StopWatchStatusIconFormat(
			object sender, ConvertEventArgs e)
		{
			if ((bool) e.Value) {
				e.Value = AppColors.FlatControl.ReplaceColor(LoadIcon("icon_stopwatch_on.gif"),
					AppColors.FlatControl.Text.Color);
			} else {
				e.Value = AppColors.FlatControl.ReplaceColor(LoadIcon("icon_stopwatch_off.gif"),
					AppColors.FlatControl.DisabledText.Color);
			}
		}

		/// <summary>
		/// Going offline is handled as a disconnect of this call, so the note is saved and the
		/// stopwatch and recorder tabs are disabled.
		/// </summary>
		void offlineService_Change()
		{
			if (offlineService.GetOffline() && call != null) {
				OnLineDisconnected(this, new StatusChangeEventArgs(-1,
					LineStatus.Disconnected, call.CallData, false));
			}
		}
		#endregion

		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Sizes, text and positions come from the form's resources through ApplyResources; the tab
		/// page colors set here are replaced by UpdateBackgroundColor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AnnotationWindow));
			this.background = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.tabControl1 = new SyriFen.Controls.TabControl();
			this.stopwatchPage = new System.Windows.Forms.TabPage();
			this.stopwatchTimeLabel = new SyriFen.Controls.FlatLabel();
			this.stopwatchStatusIcon = new System.Windows.Forms.PictureBox();
			this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
			this.stopwatchStopButton = new SyriFen.Controls.ButtonControl();
			this.stopwatchResetButton = new SyriFen.Controls.ButtonControl();
			this.stopwatchStartButton = new SyriFen.Controls.ButtonControl();
			this.notesPage = new System.Windows.Forms.TabPage();
			this.notesTextBox = new SyriFen.Controls.TextBoxControl();
			this.recorderPage = new System.Windows.Forms.TabPage();
			this.dialogInnerPanel3 = new SyriFen.Controls.DialogInnerPanel();
			this.recorderResetButton = new SyriFen.Controls.ButtonControl();
			this.recorderControlButton = new SyriFen.Controls.ButtonControl();
			this.recorderTimeLabel = new SyriFen.Controls.FlatLabel();
			this.recorderStatusLabel = new SyriFen.Controls.FlatLabel();
			this.recorderStatusIcon = new System.Windows.Forms.PictureBox();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.stopwatchStatusLabel = new SyriFen.Controls.FlatLabel();
			this.background.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.stopwatchPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.stopwatchStatusIcon)).BeginInit();
			this.dialogInnerPanel2.SuspendLayout();
			this.notesPage.SuspendLayout();
			this.recorderPage.SuspendLayout();
			this.dialogInnerPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.recorderStatusIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// background
			// 
			this.background.Controls.Add(this.dialogBackgroundControl1);
			this.background.Controls.Add(this.label1);
			resources.ApplyResources(this.background, "background");
			this.background.Name = "background";
			this.background.PanelBorderStyle.Bottom = true;
			this.background.PanelBorderStyle.Dark = true;
			this.background.PanelBorderStyle.Left = true;
			this.background.PanelBorderStyle.Right = true;
			this.background.PanelBorderStyle.Top = true;
			// 
			// dialogBackgroundControl1
			// 
			this.dialogBackgroundControl1.Controls.Add(this.tabControl1);
			this.dialogBackgroundControl1.Dark = true;
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.stopwatchPage);
			this.tabControl1.Controls.Add(this.notesPage);
			this.tabControl1.Controls.Add(this.recorderPage);
			this.tabControl1.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			// 
			// stopwatchPage
			// 
			this.stopwatchPage.BackColor = System.Drawing.Color.FromArgb(246, 245, 242);
			this.stopwatchPage.Controls.Add(this.stopwatchTimeLabel);
			this.stopwatchPage.Controls.Add(this.stopwatchStatusIcon);
			this.stopwatchPage.Controls.Add(this.dialogInnerPanel2);
			resources.ApplyResources(this.stopwatchPage, "stopwatchPage");
			this.stopwatchPage.Name = "stopwatchPage";
			// 
			// stopwatchTimeLabel
			// 
			this.stopwatchTimeLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.stopwatchTimeLabel, "stopwatchTimeLabel");
			this.stopwatchTimeLabel.Name = "stopwatchTimeLabel";
			this.stopwatchTimeLabel.WordWrap = true;
			// 
			// stopwatchStatusIcon
			// 
			resources.ApplyResources(this.stopwatchStatusIcon, "stopwatchStatusIcon");
			this.stopwatchStatusIcon.Name = "stopwatchStatusIcon";
			this.stopwatchStatusIcon.TabStop = false;
			// 
			// dialogInnerPanel2
			// 
			this.dialogInnerPanel2.Controls.Add(this.stopwatchStopButton);
			this.dialogInnerPanel2.Controls.Add(this.stopwatchResetButton);
			this.dialogInnerPanel2.Controls.Add(this.stopwatchStartButton);
			this.dialogInnerPanel2.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// stopwatchStopButton
			// 
			this.stopwatchStopButton.BackColor = System.Drawing.Color.Transparent;
			this.stopwatchStopButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.stopwatchStopButton, "stopwatchStopButton");
			this.stopwatchStopButton.Image = null;
			this.stopwatchStopButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.stopwatchStopButton.Name = "stopwatchStopButton";
			this.stopwatchStopButton.TabStop = false;
			this.stopwatchStopButton.Click += new System.EventHandler(this.stopwatchStopButton_Click);
			// 
			// stopwatchResetButton
			// 
			this.stopwatchResetButton.BackColor = System.Drawing.Color.Transparent;
			this.stopwatchResetButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.stopwatchResetButton, "stopwatchResetButton");
			this.stopwatchResetButton.Image = null;
			this.stopwatchResetButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.stopwatchResetButton.Name = "stopwatchResetButton";
			this.stopwatchResetButton.TabStop = false;
			this.stopwatchResetButton.Click += new System.EventHandler(this.OnStopwatchResetButtonClick);
			// 
			// stopwatchStartButton
			// 
			this.stopwatchStartButton.BackColor = System.Drawing.Color.Transparent;
			this.stopwatchStartButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.stopwatchStartButton, "stopwatchStartButton");
			this.stopwatchStartButton.Image = null;
			this.stopwatchStartButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.stopwatchStartButton.Name = "stopwatchStartButton";
			this.stopwatchStartButton.TabStop = false;
			this.stopwatchStartButton.Click += new System.EventHandler(this.stopwatchStartButton_Click);
			// 
			// notesPage
			// 
			this.notesPage.BackColor = System.Drawing.Color.FromArgb(246, 245, 242);
			this.notesPage.Controls.Add(this.notesTextBox);
			resources.ApplyResources(this.notesPage, "notesPage");
			this.notesPage.Name = "notesPage";
			// 
			// notesTextBox
			// 
			resources.ApplyResources(this.notesTextBox, "notesTextBox");
			this.notesTextBox.Name = "notesTextBox";
			// 
			// recorderPage
			// 
			this.recorderPage.BackColor = System.Drawing.Color.FromArgb(246, 245, 242);
			this.recorderPage.Controls.Add(this.dialogInnerPanel3);
			this.recorderPage.Controls.Add(this.recorderTimeLabel);
			this.recorderPage.Controls.Add(this.recorderStatusLabel);
			this.recorderPage.Controls.Add(this.recorderStatusIcon);
			resources.ApplyResources(this.recorderPage, "recorderPage");
			this.recorderPage.Name = "recorderPage";
			// 
			// dialogInnerPanel3
			// 
			this.dialogInnerPanel3.Controls.Add(this.recorderResetButton);
			this.dialogInnerPanel3.Controls.Add(this.recorderControlButton);
			this.dialogInnerPanel3.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel3, "dialogInnerPanel3");
			this.dialogInnerPanel3.Name = "dialogInnerPanel3";
			// 
			// recorderResetButton
			// 
			this.recorderResetButton.BackColor = System.Drawing.Color.Transparent;
			this.recorderResetButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.recorderResetButton, "recorderResetButton");
			this.recorderResetButton.Image = null;
			this.recorderResetButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.recorderResetButton.Name = "recorderResetButton";
			this.recorderResetButton.TabStop = false;
			this.recorderResetButton.Click += new System.EventHandler(this.OnRecorderResetButtonClick);
			// 
			// recorderControlButton
			// 
			this.recorderControlButton.BackColor = System.Drawing.Color.Transparent;
			this.recorderControlButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.recorderControlButton, "recorderControlButton");
			this.recorderControlButton.Image = null;
			this.recorderControlButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.recorderControlButton.Name = "recorderControlButton";
			this.recorderControlButton.TabStop = false;
			this.recorderControlButton.Click += new System.EventHandler(this.OnRecorderControlButtonClick);
			// 
			// recorderTimeLabel
			// 
			resources.ApplyResources(this.recorderTimeLabel, "recorderTimeLabel");
			this.recorderTimeLabel.Name = "recorderTimeLabel";
			this.recorderTimeLabel.WordWrap = true;
			// 
			// recorderStatusLabel
			// 
			resources.ApplyResources(this.recorderStatusLabel, "recorderStatusLabel");
			this.recorderStatusLabel.Name = "recorderStatusLabel";
			this.recorderStatusLabel.WordWrap = true;
			// 
			// recorderStatusIcon
			// 
			resources.ApplyResources(this.recorderStatusIcon, "recorderStatusIcon");
			this.recorderStatusIcon.Name = "recorderStatusIcon";
			this.recorderStatusIcon.TabStop = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.Gainsboro;
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			// 
			// stopwatchStatusLabel
			// 
			this.stopwatchStatusLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.stopwatchStatusLabel, "stopwatchStatusLabel");
			this.stopwatchStatusLabel.Name = "stopwatchStatusLabel";
			this.stopwatchStatusLabel.WordWrap = true;
			// 
			// AnnotationWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.background);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "AnnotationWindow";
			this.ShowInTaskbar = false;
			this.background.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.stopwatchPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.stopwatchStatusIcon)).EndInit();
			this.dialogInnerPanel2.ResumeLayout(false);
			this.notesPage.ResumeLayout(false);
			this.recorderPage.ResumeLayout(false);
			this.dialogInnerPanel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.recorderStatusIcon)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion


		protected override void Dispose( bool disposing )
		{
			// Marked before anything else, so any callback arriving during or after disposal is
			// ignored.
			disposed = true;
			try
			{
				if( disposing )
				{
					if (call != null) {
						// Removing a new delegate works because delegates compare equal by target
						// and method.
						call.Disconnected -= new StatusChangeEventHandler(OnLineDisconnected);
						call.Connected -= new StatusChangeEventHandler(OnLineConnected);
						call.Holding -= new StatusChangeEventHandler(OnLineHold);
						call.Conferenced -= new StatusChangeEventHandler(OnLineConferenced);
						call.RemoteHolding -= new StatusChangeEventHandler(OnLineHeldby);
						call.Dialtone -= new StatusChangeEventHandler(OnLineDialtone);
						call.TransConfDisconnected -= new StatusChangeEventHandler(OnLineDialtone);
						call.TransConfDialtone -= new StatusChangeEventHandler(OnlineTransConfDialtone);
					}
					if (appearanceService != null) {
						appearanceService.Change -=
							new AppearanceService.AppearanceChanged(OnAppearanceServiceChange);
					}
					if (offlineService != null) {
						offlineService.Change -=
							new OfflineService.OfflineChanged(offlineService_Change);
						offlineService = null;
					}

					//
					// icon image may be hogging resources
					//
					if (stopwatchStatusIcon != null) {
						stopwatchStatusIcon.Image = null;
					}
					if (recorderStatusIcon != null) {
						recorderStatusIcon.Image = null;
					}

					call = null;
				}
			} finally {
				// The finally block ensures base disposal still runs if detaching a handler
				// throws.
				base.Dispose(disposing);	
			}
		}


		/// <summary>
		/// Message 0x0010 is dropped, so the window cannot be closed by the user or the system and
		/// only code can hide or dispose it.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// ignore WM_CLOSE
			if (m.Msg != 0x0010) {
				base.WndProc (ref m);
			}
		}


		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);

			// Reactivating the window puts focus back in the notes box when that tab is selected.
			tabControl1_SelectedIndexChanged(this, e);
		}


		/// <summary>
		/// DataBindings[0] is the note binding added in the constructor; WriteValue forces the
		/// latest text into the annotation before it is flushed.
		/// </summary>
		void PersistNote()
		{
			if (notesTextBox.DataBindings != null) {
				// only update the note if "visible" (not a tab between switches)
				notesTextBox.DataBindings[0].WriteValue();
				// flush to call log
				annotation.UpdateAnnotationInCallLogEntry();
			}
		}


		protected override void OnVisibleChanged(EventArgs e)
		{
			// Hiding saves the note; showing refreshes the recorder tab, which was skipped while
			// the window was hidden.
			if (!Visible) {
				PersistNote();
			} else {
				UpdateRecorderInterface();
			}
			base.OnVisibleChanged (e);
		}


		private void stopwatchStopButton_Click(object sender, EventArgs e)
		{
			// Acts only while the bound Enabled state allows it.
			if (stopwatchStopButton.Enabled) {
				annotation.Stopwatch.Stop();
			}
		}


		private void stopwatchStartButton_Click(object sender, EventArgs e)
		{
			if (stopwatchStartButton.Enabled) {
				annotation.Stopwatch.Start(this);
			}
		}


		private void OnStopwatchResetButtonClick(object sender, EventArgs e)
		{
			annotation.Stopwatch.Reset();
		}


		/// <summary>
		/// A single button cycles the recorder: stopped starts recording, recording pauses, and
		/// paused resumes; transitional states are ignored.
		/// </summary>
		private void OnRecorderControlButtonClick(object sender, EventArgs e)
		{
			try {
				switch (annotation.RecordingState) {
					case RecordingState.stopped:
						if (annotation.Recorder.CanRecord) {
							// The time label is bound before Record starts, so the recording's
							// elapsed time is shown from its first tick.
							annotation.Recorder.CreateRecording(origCallId);
							Binding logged = new Binding("Text",
								annotation.Recorder.Stopwatch, "ElapsedTime", true,
								DataSourceUpdateMode.Never);
							logged.Format += new ConvertEventHandler(RecordingTimeFormat);
							recorderTimeLabel.DataBindings.Add(logged);

							annotation.Recorder.Record(this);
						}
						break;
					case RecordingState.recording:
						annotation.Recorder.Pause(true);
						break;
					case RecordingState.paused:
						annotation.Recorder.ResumePaused();
						break;
					default:
						// ignore, updating to new state
						break;
				}
			} catch (Exception recordingError) {
				// force a stop (to abort rec. thread w/ Stopwatch)
				try {
					annotation.Recorder.Stop();
				} catch (Exception stopRecordingError) {
					Log.LogError("AnnotationWindow",
						"Error on trying to stop recording", stopRecordingError);
				}
				// Whether or not Stop succeeded, the state is forced back to stopped so the button
				// offers a new start.
				annotation.RecordingState = RecordingState.stopped;
				Log.LogError("AnnotationWindow", "Recording error", recordingError);
			}
		}

		static void RecordingTimeFormat(object sender, ConvertEventArgs e)
		{
			//format into hh:mm:ss
			e.Value = ConvertTimeSpanToLabel((TimeSpan)e.Value);
		}

		
		/// <summary>
		/// Total hours are Days*24+Hours, then reduced by 99 until below 99 so they fit in two
		/// digits. For example, 1 day 3:05:09 gives "27:05:09", and 4 days 10 h (106 h) gives "07".
		/// </summary>
		static string ConvertTimeSpanToLabel(TimeSpan span)
		{
			int hours = span.Days * 24 + span.Hours;
			while (hours >= 99)
				hours -= 99;

			return string.Format("{0}:{1}:{2}", hours.ToString("00"),
				span.Minutes.ToString("00"), span.Seconds.ToString("00"));
		}


		private void OnRecorderResetButtonClick(object sender, EventArgs e)
		{
			try {
				annotation.Recorder.Reset();
				// Detaches the formatter before the binding list is cleared; the next recording
				// adds a new binding.
				recorderTimeLabel.DataBindings[0].Format -= new ConvertEventHandler(RecordingTimeFormat);
				recorderTimeLabel.DataBindings.Clear();
			} catch (Exception recordingError) {
				Log.LogError("AnnotationWin", "Error while trying to reset recording", recordingError);
			}
		}


		#region IAttachable Members

		/// <summary>
		/// The IAttachable members forward to the form's own properties so another component can
		/// position and show the window.
		/// </summary>
		bool IAttachable.Visible
		{
			get
			{
				return Visible;
			}
			set
			{
				Visible = value;
			}
		}

		int IAttachable.Width
		{
			get
			{
				return Width;
			}
		}

		int IAttachable.Height
		{
			get
			{
				return Height;
			}
		}

		Point IAttachable.Location
		{
			get
			{
				return Location;
			}
			set
			{
				Location = value;
			}
		}

		#endregion


		#region Recording
		void HandleRecordingStateChanged(object sender, EventArgs e)
		{
			if (disposed)
				return;

			UpdateRecorderInterface();


			// A stopped recording loses its label binding so that the next recording binds to its
			// own stopwatch.
			if (annotation.RecordingState == RecordingState.stopped) {
				recorderTimeLabel.DataBindings.Clear();
			}
		}


		void UpdateRecorderInterface() {
			// Hidden windows skip updates; OnVisibleChanged calls this again when the window is
			// shown.
			if (!Visible)
				return;

			// Recorder callbacks can come from another thread, so the call is re-run on the
			// control's UI thread.
			if (recorderControlButton.InvokeRequired) {
				recorderControlButton.Invoke(new MethodInvoker(UpdateRecorderInterface));
				return;
			}

			switch (annotation.RecordingState) {
				case RecordingState.stopped:
					// Start needs both a call state that allows it and a recorder that can record;
					// reset depends only on whether the recorder can stop.
					recorderControlButton.Enabled = recordingButtonsEnabled &&
						annotation.Recorder.CanRecord;
					recorderResetButton.Enabled = annotation.Recorder.CanStopRecording;
					recorderControlButton.Text = LocalizationHelper.LoadString(
						"startrecording", resourceManager);

					recorderStatusIcon.Image = AppColors.FlatControl.ReplaceColor(
						LoadIcon("icon_record_off.gif"), AppColors.FlatControl.DisabledText.Color);
					recorderStatusLabel.Text = LocalizationHelper.LoadString("stopped",
						resourceManager);
					break;
				case RecordingState.recording:
					recorderControlButton.Enabled = recordingButtonsEnabled;
					recorderResetButton.Enabled = recordingButtonsEnabled;
					recorderControlButton.Text = LocalizationHelper.LoadString("pauserecording",
						resourceManager);

					recorderStatusIcon.Image = AppColors.FlatControl.ReplaceColor(
						LoadIcon("icon_record_on.gif"), AppColors.FlatControl.Text.Color);
					recorderStatusLabel.Text = LocalizationHelper.LoadString("recording",
						resourceManager);
					break;
				case RecordingState.paused:
					recorderControlButton.Enabled = recordingButtonsEnabled;
					recorderResetButton.Enabled = recordingButtonsEnabled;
					recorderControlButton.Text = LocalizationHelper.LoadString("resumerecording",
						resourceManager);

					recorderStatusIcon.Image = AppColors.FlatControl.ReplaceColor(
						LoadIcon("icon_record_off.gif"), AppColors.FlatControl.DisabledText.Color);
					recorderStatusLabel.Text = LocalizationHelper.LoadString("paused",
						resourceManager);
					break;
				// During transitions both buttons are disabled, and the text and icon stay as they
				// were until the next settled state.
				case RecordingState.starting:
				case RecordingState.pausing:
				case RecordingState.stopping:
					recorderControlButton.Enabled = false;
					recorderResetButton.Enabled = false;
					break;
			}

			recorderControlButton.Refresh();
			recorderStatusLabel.Refresh();
		}
		#endregion


		#region Helpers

		static Image LoadIcon(string filename)
		{
			// Icons are embedded resources named "SyriFen.YA3.Resources." followed by the file
			// name.
			return Gfx.LoadImage(Assembly.GetAssembly(typeof(AnnotationWindow)),
				"SyriFen.YA3.Resources." + filename);
		}


		void EnableTabPageControls(Control tabPage, bool enabled)
		{
			if (disposed)
				return;

			// Only the page's direct child controls are toggled, and the page itself stays
			// enabled.
			foreach (System.Windows.Forms.Control c in tabPage.Controls)
			{
				c.Enabled = enabled;
			}	
		}
		#endregion


		#region Telephony Event Handlers


		void OnLineDialtone(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			//FEATURE 13237: Customer Notes and Call Timer Controls should remain reset and disabled when 
			// call status has changed to "dialtone" after a disconnect.
			if (args.CallData.CallID != call.CallData.CallID)
				return;

			// Only the first dialtone for this call acts; it moves to the notes tab, which stays
			// editable, and disables the other two tabs.
			if (isDisconnected)
				return;

			tabControl1.SelectedIndex
				= tabControl1.Controls.IndexOf(notesPage);
			EnableTabPageControls(stopwatchPage, false);
			if (tabControl1.Controls.Contains(recorderPage))
				EnableTabPageControls(recorderPage, false);
			isDisconnected = true;
		}

		void OnLineConnected(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			// Compared against the original call ID, unlike the other handlers, so a reconnect is
			// recognised even if the current ID changed.
			if (args.CallData.CallID != origCallId)
				return;

			//reenable controls if coming from a prior drop
			if (isDisconnected) {
				EnableTabPageControls(stopwatchPage, true);
				if (tabControl1.Controls.Contains(recorderPage))
					EnableTabPageControls(recorderPage, true);
			}
			recordingButtonsEnabled = true;
			UpdateRecorderInterface();
		}



		void OnLineDisconnected(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			// ignore events for other calls
			if (args.CallData.CallID != call.CallData.CallID)
				return;

			// The note is saved before controls are disabled. Unlike dialtone, this neither
			// switches tabs nor sets isDisconnected.
			PersistNote();

			EnableTabPageControls(stopwatchPage, false);
			if (tabControl1.Controls.Contains(recorderPage))
				EnableTabPageControls(recorderPage, false);
		}


		void OnLineHold(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			if (args.CallData.CallID != call.CallData.CallID)
				return;

			// A held call cannot be recorded; the buttons come back on OnLineConnected.
			recordingButtonsEnabled = false;
			UpdateRecorderInterface();
		}


		void OnLineConferenced(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			if (args.CallData.CallID != call.CallData.CallID)
				return;

			// A paused recording may always be resumed. For example, a stopped desk-phone call
			// with 7 or more parties cannot start recording, while one with 6 parties can.
			if (annotation.RecordingState == RecordingState.paused) {
				recordingButtonsEnabled = true;
			} else if (args.CallData.Parties.Length >= ConferencePartiesMax &&
				annotation.RecordingState == RecordingState.stopped &&
				deviceType == DeviceType.DeskPhone) {
				recordingButtonsEnabled = false;
			} else {
				recordingButtonsEnabled = true;
			}
			UpdateRecorderInterface();
		}


		/// <summary>
		/// For HUPONCONFCOMPLETE option, indicates a third party has joined
		/// the conference and new caller has not connected.
		/// </summary>
		void OnlineTransConfDialtone(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			if (args.CallData.CallID != call.CallData.CallID)
				return;

			// This only ever disables recording, and the UI is refreshed only if the flag actually
			// changed.
			if (recordingButtonsEnabled) {
				recordingButtonsEnabled = false;
				UpdateRecorderInterface();
			}
		}


		void OnLineHeldby(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
				return;

			if (args.CallData.CallID != call.CallData.CallID)
				return;

			// Being held by the remote side also disables recording until the next connect.
			recordingButtonsEnabled = false;
			UpdateRecorderInterface();
		}
		#endregion

		void UpdateBackgroundColor()
		{
			// Applies the theme's flat-area color to all three tab pages, including the recorder
			// page when it has been removed from the tab control.
			if (stopwatchPage != null)
			{
				stopwatchPage.BackColor = AppColors.FlatArea.Basis.Color;	
			}
			if (notesPage != null)
			{
				notesPage.BackColor = AppColors.FlatArea.Basis.Color;
			}
			if (recorderPage != null)
			{
				recorderPage.BackColor = AppColors.FlatArea.Basis.Color;
			}
		}

		private void OnAppearanceServiceChange()
		{
			if (disposed)
				return;

			// After a theme change the recorder icons and the tab colors are rebuilt, because they
			// were recolored with the old theme's colors.
			label1.ForeColor = AppColors.DialPad.Text.Color;
			UpdateRecorderInterface();
			UpdateBackgroundColor();
			Refresh();
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (disposed)
				return;

			ActionListService actionListService
				= (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

			if (actionListService != null)
			{
				// Help is routed through the action list service; the call is skipped if that
				// service is not registered.
				actionListService.ExecuteAction("ShowHelp", this, "TimeRecord.html");
			}

			base.OnHelpRequested (hevent);
		}

		static void StopwatchStartButtonEnabledFormat(object sender,
			ConvertEventArgs e)
		{
			// Inverts the stopwatch's Enabled value so the Start button is enabled exactly when
			// Stop is disabled.
			e.Value = ! (bool) e.Value;
		}

		static void StopwatchFormat(object sender,
			ConvertEventArgs e)
		{
			//format into hh:mm:ss
			e.Value = ConvertTimeSpanToLabel((TimeSpan)e.Value);
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Focus is moved only when the notes tab is the selected one.
			if (tabControl1.SelectedTab == notesPage) {
				notesTextBox.Focus();
			}
		}
	}
}
