/*
 * Drives a borderless window that shows and controls one telephony call. AttachToLine subscribes
 * to the call's status and outpulse events and renders the call. Each later status change goes
 * through OnStatusChanged to UpdateCallInfo, which relabels the five call-control keys, refreshes
 * the participant rows and the state label, and closes the window on a local disconnect. A key
 * click or keyboard accelerator re-reads the call status to choose Hold, Hangup, Transfer,
 * Conference or Split. Dial-pad digits are sent in one of three ways: batched behind an interdigit
 * timer, queued to a background DTMF thread, or sent directly. The dial pad, annotation and
 * conference console windows are docked through an attach site, and PartyInfo entries cache
 * contact resolution per party index.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Resources;

using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Services;
using SyriFen.Contacts;
using SyriFen.Telephony;
using SyriFen.Framework;
using SyriFen.Search.Engine;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Collaboration;
using SyriFen.ElderixSoftphone;
using SyriFen.Application;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;
using SyriFen.YA3.Library;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.Acceleration;
using SyriFen.YA3.Calllog;
using SyriFen.YA3.QuickConference;
using App = SyriFen.Framework.App;

namespace SyriFen.YA3.CommunicationWindow
{
	/// <summary>
	/// Dialog hosting the call and line controls for a single call.
	/// </summary>
	public class CommunicationWindow : MenuForm, IAccelerate
	{
		/// <summary>
		/// Flips the button first and then makes the device follow the new value. Unmuted means the
		/// speaker is on and the slider is usable; muted turns the speaker off and greys out the
		/// slider.
		/// </summary>
		private void OnSpeakerMuteButtonClick(object sender, System.EventArgs e)
		{
			if (disposed)
				return;
			speakerMuteButton.Muted = !speakerMuteButton.Muted;
			if(speakerMuteButton.Muted == false)
			{
				sound.SpeakerOn = true;
				volumeSlider.Enabled = true;
			}
			else
			{
				sound.SpeakerOn = false;
				volumeSlider.Enabled = false;
			}
		}

		/// <summary>
		/// UpdateMuteSettings stores the flipped flag and relabels the button before the device is
		/// written. The next line therefore pushes the new value, not the old one.
		/// </summary>
		private void OnMicMuteButtonClick(object sender, System.EventArgs e)
		{
			if (disposed)
				return;
			UpdateMuteSettings(!microphoneMuted);
			sound.Muted = microphoneMuted;
		}

		/// <summary>
		/// Pairs with OnVolumeChanged, which writes the slider back to SpeakerVolume only when they
		/// differ. Each side stops once the two values match.
		/// </summary>
		private void OnSoundVolumeChanged(object sender, VolumeChangedArgs args)
		{
			if (volumeSlider.Value == args.Value)
				return; // prevent SpeakerVolume from causing another volumechanged event
			volumeSlider.Value = args.Value;
		}

		/// <summary>
		/// Acts only when the button disagrees with the device. Muted equal to SpeakerOn means the
		/// button shows muted while the speaker is on, or unmuted while it is off. For example,
		/// SpeakerOn true with Muted true unmutes the button and enables the slider.
		/// </summary>
		private void OnSoundSpeakerStatusChanged(object sender, SpeakerStatusChangedArgs args)
		{
			if(speakerMuteButton.Muted == args.SpeakerOn)
			{
				speakerMuteButton.Muted = !args.SpeakerOn;
				volumeSlider.Enabled = args.SpeakerOn;
			}
		}

		/// <summary>
		/// Calls UpdateMuteSettings only when microphoneMuted differs from args.MicOn, and passes
		/// MicOn as the new microphoneMuted value. The sound device is not written here, only the
		/// local flag and the button label.
		/// </summary>
		private void OnSoundMicStatusChanged(object sender, MicStatusChangedArgs args)
		{
			if(microphoneMuted != args.MicOn)
				UpdateMuteSettings(args.MicOn);
		}

		/// <summary>
		/// Keeps the flag and the button text in step: a muted microphone shows the unmute string,
		/// otherwise the mute string. It does not touch the sound device; callers that need the
		/// device changed write sound.Muted themselves.
		/// </summary>
		private void UpdateMuteSettings(bool muted)
		{
			microphoneMuted = muted;
			micMuteButton.Text = microphoneMuted ? LocalizationHelper.LoadString("ampunmutemic", resourceManager) : LocalizationHelper.LoadString("ampmutemicrophone", resourceManager);
		}

		/// <summary>
		/// Per-index cache of contact resolution state. Index i matches party i of the call and row
		/// i of the list view, and GetPartyInfo grows it on demand.
		/// </summary>
		private SyriFen.YA3.CommunicationWindow.CommunicationWindow.Parties partiesInfo;
		/// <summary>
		/// The parties array last rendered by UpdateParticipantsInfo. UpdateCallStateSummary and
		/// HandlePimChange read it, so it stays null until the first participant update.
		/// </summary>
		private SyriFen.Telephony.Party[] activeCallParties;

		/// <summary>
		/// Loaded once in the constructor and swapped onto the dial pad button's tooltip as the pad
		/// is shown or hidden.
		/// </summary>
		private readonly string closedialpadtip;
		private readonly string opendialpadtip;

		private AppSettingsService appSettingsSvc; 
		private AppearanceService appearanceService;
		private ContactResolverService contactResolverSvc;
		private OfflineService offlineService; 
		private ContactsService contactService;

		private CollaborationServiceProxy collabSvcProxy;
		private ActionListService actionListService;
		private WiredRedService wiredRedService;

		/// <summary>
		/// Set as the first step of Dispose. UI handlers, the DTMF thread and PartyInfo callbacks
		/// test it so that events arriving during or after teardown do nothing.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Set by Close() and by the system menu's close command. WndProc reads it when WM_CLOSE
		/// arrives and clears it again afterwards.
		/// </summary>
		private bool solicitedClose;
		/// <summary>
		/// Docks the companion windows (dial pad, annotation, conference console) beside this form
		/// and repositions them when the form moves.
		/// </summary>
		private IAttachSite attachSite;

		/// <summary>
		/// Non-null exactly while the window is attached: AttachToLine sets it and DetachFromLine
		/// clears it. Most handlers use it as the "attached" test, and Hide raises SessionEnded
		/// when it is null.
		/// </summary>
		private SyriFen.Telephony.IDevice device;
		private SyriFen.Telephony.ICall call;
		/// <summary>
		/// The latest ICallData, replaced on each status change. It is kept after detaching, so a
		/// late Disconnected event or a settings change can still refresh the participant rows.
		/// </summary>
		private SyriFen.Telephony.ICallData callData;

		/// <summary>
		/// Its rows are indexed in parallel with activeCallParties and partiesInfo.
		/// UpdateParticipantsInfo keeps the row count equal to the party count.
		/// </summary>
		public ListViewController listViewController = new ListViewController();
		/// <summary>
		/// Runs while attached and ticks once a second to redraw the state label, so the call
		/// duration counts up.
		/// </summary>
		private readonly System.Windows.Forms.Timer callDurationTimer = new System.Windows.Forms.Timer();

		#region designer
		private SyriFen.Controls.ListViewControl.ListViewContainer listViewContainer1;
		private YAGrabPanel collabGrabPanel;
		private SyriFen.Controls.DialogInnerPanel collabBack;
		private ButtonControl collabKey1;
		private bool hasCollabControls;

		private readonly ResourceManager resourceManager;
		#endregion

		/// <summary>
		/// Dropping a contact and the Conference key are allowed only while the call has fewer
		/// parties than this. With 6 parties a seventh can still join; with 7 both are blocked.
		/// </summary>
		private const int ConferencePartiesMax = 7;
		#region designer
		private GradientPanel gradientPanel;
		private YAGrabPanel participantsGrabPanel;
		private SyriFen.Controls.SideBarControl sideBar;
		private SyriFen.Controls.EllipsisLabel statusLabel;
		private SyriFen.Controls.TitlebarControl titleBar;
		private YAGrabPanel callControllsGrabPanel;
		private FlatLabel noParticipantsLabel;
		private FlatLabel callStateLabel;
		private EllipsisLabel dialingLabel;
		#endregion
		#region designer
		private IconControl dialPadButton;
		private IconControl annotationButton;
		private readonly Container components;
		private DialogInnerPanel callContarolsBackLeft;
		private DialogInnerPanel callContarolsBackRight;
		private ButtonControl ccKey1;
		private ButtonControl ccKey2;
		private ButtonControl ccKey3;
		private ButtonControl ccKey5;
		private ButtonControl ccKey4;
		#endregion
		private System.Windows.Forms.PictureBox qcConsoleButton;
		#region designer
		private ControlBackground volumeControls;
		private MuteButton speakerMuteButton;
		private VolumeControl volumeSlider;
		private ButtonControl qcButton;
		private ButtonControl micMuteButton;
		#endregion

		private readonly SyriFen.YA3.Services.DialService.DialService dialservice;
		private DialPad dialPad;
		private AnnotationWindow annotationWindow;
		private SyriFen.YA3.QuickConference.QCConsoleWindow qcConsole;
		/// <summary>
		/// These three flags are true while the matching companion window has focus. OnDeactivate
		/// reads them to keep the sidebar undimmed when focus merely moves to a companion.
		/// </summary>
		private bool dialPadActivated;
		private bool annotationActivated;
		private bool qcConsoleActivated;

		/// <summary>
		/// Maps a party's status to its row icon. It is set through StatusIcons and must be
		/// assigned before the first participant update, because that update indexes it directly.
		/// </summary>
		private Hashtable statusIcons;
		private bool hasVolumeControls;
		private ISound sound;
		private bool microphoneMuted;

		/// <summary>
		/// A single-shot 10 s delay started after a collaboration request. When it fires,
		/// UpdateCollabSection decides again whether the collaboration key is enabled.
		/// </summary>
		private readonly System.Windows.Forms.Timer collabTimer;

		/// <summary>
		/// Tracks attachment alongside device. The annotation toggle reads it to close the whole
		/// window when the annotation is hidden after the call ended.
		/// </summary>
		private bool attachedToLine = false;
		/// <summary>
		/// The one secondary dialog currently open: a forward, transfer or conference entry form,
		/// an error message, or the number chooser. While set, activation is forwarded to it, and
		/// detaching or disposing closes it.
		/// </summary>
		private Form modalDialog;

		// Drag and dropped contact/call log entry to initiate a call.
		private IContact dragContact = null;
		private SyriFen.YA3.Calllog.ICallLogEntry2 dragEntry = null;

		/// <summary>
		/// Exists only for a desk phone with dial tone detection enabled. When present, keyed
		/// digits collect in queuedDigits and go out as one string once the keypad has been idle
		/// for the timeout.
		/// </summary>
		private readonly System.Windows.Forms.Timer interdigitTimeoutTimer;
		/// <summary>
		/// Raised from Hide when no call is attached, so the owner can discard this window.
		/// </summary>
		private System.EventHandler sessionEnded;
		/// <summary>
		/// The Synchronized accessors lock on this instance, which is the same lock generateDTMF
		/// takes to read the call.
		/// </summary>
		internal event System.EventHandler SessionEnded
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.sessionEnded += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.sessionEnded -= value; }
		}

		/// <summary>
		/// Digits collected since the last send. They are used only while interdigitTimeoutTimer
		/// exists, and AttachToLine, DetachFromLine and each flush reset them.
		/// </summary>
		private string queuedDigits = string.Empty;
		/// <summary>
		/// dtmfThread consumes dtmfQueue one digit at a time. An empty string in the queue is the
		/// stop signal, which Dispose enqueues.
		/// </summary>
		private Thread dtmfThread;
		private SharedQueue dtmfQueue;

		#region designer
		/// <summary>
		/// The order matters: InitializeComponent creates the controls, and InitializeServices must
		/// run before the code below reads appSettingsSvc, appearanceService or contactService.
		/// InitializeServices throws ApplicationException if a required service is missing, so
		/// construction fails rather than leaving a window without services.
		/// </summary>
		public CommunicationWindow()
		{
			InitializeComponent();
			this.Icon = App.AppIcon;

			// resource manager to call LoadString element;
			this.resourceManager = ResourceHelper.GetResourceManager();

			InitializeServices(); 

			this.statusLabel.Font = AppFonts.TextFont;

			this.dialPad = null;
			this.annotationWindow = null;
			this.hasVolumeControls = true;
			this.hasCollabControls = true; 
			// Takes the designer size as the minimum. The add and remove helpers then adjust the
			// minimum and maximum by fixed pixel offsets relative to this.
			this.MinimumSize = Size;
			this.MaximumSize = new Size(627, 508);

			this.attachSite = new AttachSite(this, 60);
			this.sideBar.MouseDrag += new SyriFen.Library.MouseMoveEventHandler(OnFormMoveOrResize);
			this.sideBar.MouseResize += new SyriFen.Library.MouseMoveEventHandler(OnFormMoveOrResize);
			this.sideBar.MouseResizeFinished += new SyriFen.Library.MouseMoveEventHandler(this.OnFormResizeFinished);

			// Volume controls exist only for the Elderix softphone device. The setter removes them,
			// and 30 px of layout, for other devices, because the designer starts with them
			// present.
			this.HasVolumeControls = this.appSettingsSvc.DefaultDevice == SyriFen.Telephony.DeviceType.SoftPhone;
			// The collaboration section is kept if any one of the collaboration, video or dial
			// tone detection features is enabled. Otherwise the setter removes it and its 86 px of
			// height.
			this.HasCollabControls = App.FeatureTable[(int)YAFeature.Collab].Enabled || App.FeatureTable[(int)YAFeature.Video].Enabled || App.FeatureTable[(int)FeatureType.DialToneDetection].Enabled;
			this.collabGrabPanel.DisplayName = LocalizationHelper.LoadString("commWindow_CollabSectionTitle", resourceManager);

			// Device sound events are hooked only when volume controls exist, so sound stays null
			// for other devices.
			if (HasVolumeControls)
			{
				sound = SoundFactory.SoundInstance;
				sound.VolumeChanged += new SyriFen.ElderixSoftphone.VolumeChangedHandler(OnSoundVolumeChanged);
				sound.SpeakerStatusChanged += new SpeakerStatusChangedHandler(OnSoundSpeakerStatusChanged);
				sound.MicStatusChanged += new SyriFen.ElderixSoftphone.MicStatusChangedHandler(OnSoundMicStatusChanged);

				// The assignment expression evaluates to false. This line therefore unmutes the
				// device microphone and sets the button to show the mute label in one step.
				UpdateMuteSettings(sound.Muted = false);

				// Copies the device's current volume and speaker state into the slider and speaker
				// button so the controls open in step with the device.
				volumeSlider.Value = sound.SpeakerVolume;
				if(sound.SpeakerOn)
					volumeSlider.Enabled = true;
				else
					volumeSlider.Enabled = false;
				speakerMuteButton.Muted = !sound.SpeakerOn;
			}

			// Created after InitializeServices, because Parties.Dispose later reaches
			// contactResolverSvc through this window.
			partiesInfo = new Parties(this);
			
			ToolTips.SetToolTip(dialPadButton, LocalizationHelper.LoadString("tooltipopendialpad", resourceManager));
			ToolTips.SetToolTip(annotationButton, LocalizationHelper.LoadString("tooltipopenannotation", resourceManager));
			ToolTips.SetToolTip(qcConsoleButton, LocalizationHelper.LoadString("rs_qc_tooltipopenqcconsole", resourceManager));
			sideBar.CloseButton_ToolTip = LocalizationHelper.LoadString("tooltipclosecommunicationwindow", resourceManager);
			sideBar.MinimizeButton_ToolTip = LocalizationHelper.LoadString("tooltipminimizecommunicationwindow", resourceManager);

			closedialpadtip = LocalizationHelper.LoadString("tooltipclosedialpad", resourceManager);
			opendialpadtip = LocalizationHelper.LoadString("tooltipopendialpad", resourceManager);

			appearanceService.Change += new AppearanceService.AppearanceChanged(OnAppearanceChanged);
			statusLabel.ForeColor = AppColors.Surface.Text.Color;
			dialPadButton.Color = AppColors.Sidebar;
			annotationButton.Color = AppColors.Sidebar;
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			offlineService.Change +=new OfflineService.OfflineChanged(offlineService_Change);
			contactService.PIMChanged += new PIMChangedEventHandler(contactService_PIMChanged);

			// Multi-selection list whose mouse-up and context-menu events are routed to the
			// PartyInfo at the clicked row index.
			this.listViewController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection;
			this.listViewController.TopRow = 0;
			AttachToController(this.listViewController);
			this.listViewController.AddView(listViewContainer1);

			callDurationTimer.Interval = 1000;  // tick every one second.
			callDurationTimer.Tick += new System.EventHandler(OnCallDurationTimerTick);

			this.participantsGrabPanel.DisplayName = LocalizationHelper.LoadString("participants", resourceManager);
			this.callControllsGrabPanel.DisplayName = LocalizationHelper.LoadString("callcontrols", resourceManager);
			dialservice = (SyriFen.YA3.Services.DialService.DialService) App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Services.DialService.DialService).FullName);

			// Each Tick stops this timer first, so it fires once per Start.
			collabTimer = new System.Windows.Forms.Timer();
			collabTimer.Interval = 10000;
			collabTimer.Tick += new System.EventHandler(OnCollabTimerTick);

			// Both labels use surface text colours on the black glass style and flat area colours
			// otherwise. OnAppearanceChanged repeats this rule.
			this.callStateLabel.ForeColor = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface.Text.Color : AppColors.FlatArea.Text.Color;
			this.noParticipantsLabel.ForeColor = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface.Text.Color : AppColors.FlatArea.Text.Color;

			// The readonly field is given a value on every path; it stays null unless the device
			// is a desk phone with dial tone detection. The timeout is read in seconds from
			// InterdigitTimeout in the TelephonyServiceSettings section, clamped to 1..8 and
			// defaulting to 3. For example "12" becomes 8000 ms, "0" becomes 1000 ms, and text
			// that fails to convert falls back to 3000 ms.
			this.interdigitTimeoutTimer = null;
			if (this.appSettingsSvc.DefaultDevice == DeviceType.DeskPhone && App.FeatureTable[(int)FeatureType.DialToneDetection].Enabled)
			{
				this.interdigitTimeoutTimer = new System.Windows.Forms.Timer();
				int interdigitTimeout = 3;
				System.Collections.Specialized.NameValueCollection cfg = System.Configuration.ConfigurationManager.GetSection("TelephonyServiceSettings") as System.Collections.Specialized.NameValueCollection;
				if(cfg != null && cfg["InterdigitTimeout"] != null)
				{
					try
					{
						interdigitTimeout = Convert.ToInt32(cfg["InterdigitTimeout"]);
						if(interdigitTimeout < 1)
							interdigitTimeout = 1;
						else if(interdigitTimeout > 8)
							interdigitTimeout = 8;
					}
					catch
					{
						interdigitTimeout = 3;
					}
				}
				this.interdigitTimeoutTimer.Interval = interdigitTimeout * 1000;
				this.interdigitTimeoutTimer.Tick += new EventHandler(this.interdigitTimeoutTimer_Tick);
			}

			// The consumer thread is a background thread, so it does not keep the process alive.
			// If it cannot start, dtmfThread is null and GenerateDigit sends each digit directly
			// on the UI thread.
			this.dtmfQueue = new SharedQueue();
			try
			{
				this.dtmfThread = new Thread(new ThreadStart(this.generateDTMF));
				this.dtmfThread.IsBackground = true;
				this.dtmfThread.Start();
			}
			catch(Exception e)
			{
				Log.LogError("CommunicationWindow", "Failed to initialize DTMF thread", e);
				this.dtmfThread = null;
			}
		}

		/// <summary>
		/// Chooses between TransferMaker and ConferenceMaker when the transfer/conference entry
		/// form closes. TransInit sets it to true and ConfInit to false.
		/// </summary>
		bool isTrans = true;
		/// <summary>
		/// The number entered with Consult. It is consumed once, on the next TransConfDialtone
		/// status, to fill the quick connect display.
		/// </summary>
		string transConfNumber = string.Empty;

		/// <summary>
		/// Clears the participants list when going offline.
		/// </summary>
		void offlineService_Change()
		{
			// Only the switch to offline is handled: the rows are cleared. Coming back online
			// leaves the list empty until the next participant update refills it.
			if (offlineService.GetOffline())
			{
				this.listViewController.RowData.Clear();
				this.listViewController.UpdateView();
			}
		}

		/// <summary>
		/// Routes row clicks and context menu popups from the list view to the matching PartyInfo.
		/// </summary>
		private void AttachToController(ListViewController controller)
		{
			controller.ParticipantMouseUp += new ListViewController.ParticipantEventHandler(OnParticipantMouseUp);
			controller.ContextMenuPopup += new ListViewController.ParticipantEventHandler(OnContextMenuPopup);
		}

		private void DetachFromController(ListViewController controller)
		{
			// Removal works with new delegates because delegates to the same method on the same
			// target compare equal.
			controller.ParticipantMouseUp -= new ListViewController.ParticipantEventHandler(OnParticipantMouseUp);
			controller.ContextMenuPopup -= new ListViewController.ParticipantEventHandler(OnContextMenuPopup);
		}

		/// <summary>
		/// theDevice is checked, but theCall is read immediately and must be non-null. The method
		/// subscribes to the call, resets any half-typed digits, starts the duration timer and
		/// renders the whole call. status is the state the caller last saw; it is used only to
		/// detect a change that happened before the subscription.
		/// </summary>
		public void AttachToLine(SyriFen.Telephony.ICall theCall, SyriFen.Telephony.IDevice theDevice,
			LineStatus status)
		{
			if(theDevice == null)
				throw new ArgumentNullException("theDevice");
			this.dialingLabel.Visible = false;
			
			call = theCall;
			device = theDevice;

			callData = call.CallData;

			call.StatusChanged += new StatusChangeEventHandler(OnStatusChanged);
			call.OutpulsingDigits += new OutpulseDigitsEventHandler(OnLineOutpulseDigits);
			if(this.interdigitTimeoutTimer != null)
			{
				this.queuedDigits = string.Empty;
				this.interdigitTimeoutTimer.Stop();
			}

			this.statusLabel.Text = LocalizationHelper.LoadString("call", resourceManager) + " " + call.Extension;

			callDurationTimer.Start();

			// Update the call controlls
			UpdateCallInfo(callData);

			// Conference-console buttons depend on the moderator URL. qcButton shows for any QC
			// call but is enabled only with a non-empty URL, and the console button shows only
			// when the URL is null. For a QC call whose URL is "", qcButton is shown but disabled
			// and the console button stays hidden.
			this.qcButton.Visible = call.QCOriented;
			this.qcButton.Enabled = call.QCOriented && call.QCModeratorURL != null && call.QCModeratorURL.Length > 0;
			this.qcConsoleButton.Visible = call.QCOriented && call.QCModeratorURL == null;

			attachedToLine = true;
			// The call may change state between the caller reading status and this handler
			// subscribing. If it has already ended (its line gone idle), the missed Disconnected
			// event is replayed.
			// BeginInvoke runs it after AttachToLine returns, so the window finishes setting up
			// first.
			if (callData.Status != status)
			{
				Log.LogWarning("CommunicationWindow", "State of call changed while attaching to call " + status + "->" + callData.Status);
				// This is scary; we replicate the work from EventDispatcher having been too late to attach.
				// Unfortunately, async attachment is important enough we have to deal with it.
				if (callData.Status == LineStatus.Disconnected || callData.Status == LineStatus.Idle)
				{
					// A new window is joined before it is shown, so it may have no handle to run the replay on yet.
					if (!IsHandleCreated)
						CreateHandle();
					// The replay builds its own arguments: this line's number, status Disconnected
					// and the current call data. It then goes through the same OnStatusChanged
					// path as a real event.
					this.BeginInvoke(new StatusChangeEventHandler(OnStatusChanged), new object[] { this, new StatusChangeEventArgs(call.Line.LineNumber, LineStatus.Disconnected, call.CallData, false) });
				}
			}
		}

		/// <summary>
		/// Digit queues are cleared even when nothing is attached. The rest runs only while a
		/// device is set, so a second call only clears the queues.
		/// </summary>
		public void DetachFromLine()
		{
			if(this.interdigitTimeoutTimer != null)
			{
				this.queuedDigits = string.Empty;
				this.interdigitTimeoutTimer.Stop();
			}
			if(this.dtmfQueue != null)
				this.dtmfQueue.Clear();

			if(device != null)
			{
				callDurationTimer.Stop();

				// Unsubscribing before the fields are nulled stops late status or outpulse events
				// from reaching a window with no call.
				call.StatusChanged -= new StatusChangeEventHandler(OnStatusChanged);
				call.OutpulsingDigits -= new OutpulseDigitsEventHandler(OnLineOutpulseDigits);
				call = null;
				device = null;

				// This must follow nulling device. With device null, UpdateCallInfo takes its
				// blank branch instead of reading the null call data.
				UpdateCallInfo(null);

				attachedToLine = false;
				if (modalDialog != null)
				{
					modalDialog.Close();
					modalDialog = null;
				}
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// Set before anything else so that event handlers fired during teardown return early.
			// The try/finally makes base.Dispose run even if a cleanup step throws.
			this.disposed = true;
			try
			{
				if(disposing)
				{
					SyriFen.Controls.ToolTips.ClearToolTip(this.dialPadButton);
					SyriFen.Controls.ToolTips.ClearToolTip(this.annotationButton);

					if(components != null)
						components.Dispose();
					if(this.listViewController != null)
					{
						this.DetachFromController(this.listViewController);
						this.listViewController.Dispose();
						this.listViewController = null;
					}
					if(this.partiesInfo != null)
					{
						this.partiesInfo.Dispose();
						this.partiesInfo = null;
					}
					if(this.attachSite != null)
					{
						IDisposable d = this.attachSite as IDisposable;
						if(d != null)
							d.Dispose();
						this.attachSite = null;
					}
					if(this.dialPad != null)
					{
						this.dialPad.ButtonDown -= new DialPad.DialPadEventHandler(this.OnDialPadButtonDown);
						this.dialPad.Activated -= new System.EventHandler(this.OnDialPadActivated);
						this.dialPad.Deactivate -= new System.EventHandler(this.OnDialPadDeactivate);
						this.dialPad.Dispose();
						this.dialPad = null;
					}
					if(this.annotationWindow != null)
					{
						this.annotationWindow.Activated -= new System.EventHandler(this.OnAnnotationActivated);
						this.annotationWindow.Deactivate -= new System.EventHandler(this.OnAnnotationDeactivate);
						this.annotationWindow.Dispose();
						this.annotationWindow = null;
					}
					// Detaching from each long-lived service removes the services' references to
					// this window.
					if(this.offlineService != null)
					{
						this.offlineService.Change -= new OfflineService.OfflineChanged(this.offlineService_Change);
						this.offlineService = null;
					}
					if(this.appearanceService != null)
					{
						this.appearanceService.Change -= new AppearanceService.AppearanceChanged(this.OnAppearanceChanged);
						this.appearanceService = null;
					}
					if(this.contactService != null)
					{
						this.contactService.PIMChanged -= new PIMChangedEventHandler(contactService_PIMChanged);
						this.contactService = null;
					}
					if(this.appSettingsSvc != null)
					{
						this.appSettingsSvc.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(this.OnAppSettingsSvcChanged);
						this.appSettingsSvc = null;
					}
					if(this.sound != null)
					{
						this.sound.VolumeChanged -= new SyriFen.ElderixSoftphone.VolumeChangedHandler(this.OnSoundVolumeChanged);
						this.sound.SpeakerStatusChanged -= new SpeakerStatusChangedHandler(this.OnSoundSpeakerStatusChanged);
						this.sound.MicStatusChanged -= new SyriFen.ElderixSoftphone.MicStatusChangedHandler(this.OnSoundMicStatusChanged);
						this.sound = null;
					}
					if(this.modalDialog != null)
					{
						this.modalDialog.Close();
						this.modalDialog = null;
					}
					if(this.volumeControls != null)
					{
						this.RemoveVolumeControls();
						this.volumeControls.Dispose();
						this.volumeControls = null;
					}
					if(this.collabGrabPanel != null)
					{
						this.collabGrabPanel.Dispose();
						this.collabGrabPanel = null;
					}
					if(this.callControllsGrabPanel != null)
					{
						this.callControllsGrabPanel.Dispose();
						this.callControllsGrabPanel = null;
					}
					// Pending digits are dropped, and the empty-string sentinel makes generateDTMF
					// leave its loop. Join waits up to one second for that before the thread
					// reference is dropped.
					if(this.dtmfQueue != null)
					{
						this.dtmfQueue.Clear();
						this.dtmfQueue.Enqueue(string.Empty);
						if(this.dtmfThread != null)
						{
							this.dtmfThread.Join(1000);
							this.dtmfThread = null;
						}
						this.dtmfQueue = null;
					}
				}
			}
			finally
			{
				base.Dispose (disposing);
			}
		}

		public bool HasModalDialog
		{
			get { return this.modalDialog != null; }
		}

		public bool HasAnnotationOpen
		{
			// OnStatusChanged reads this: a visible annotation keeps the window open after the
			// call disconnects.
			get { return this.annotationWindow != null && this.annotationWindow.Visible; }
		} 

		/// <summary>
		/// Acts only on a real change, because each add or remove shifts the layout by 86 px, and
		/// doing it twice would move the panels twice.
		/// </summary>
		public bool HasCollabControls
		{
			get { return this.hasCollabControls; }
			set
			{
				if(this.hasCollabControls != value)
				{
					this.hasCollabControls = value;
					if(this.hasCollabControls)
						this.AddCollabControls();
					else
						this.RemoveCollabControls();
				}
			}
		}

		/// <summary>
		/// Same change guard as HasCollabControls, with a 30 px shift.
		/// </summary>
		public bool HasVolumeControls
		{
			get { return this.hasVolumeControls;}
			set
			{
				if(this.hasVolumeControls != value)
				{
					this.hasVolumeControls = value;
					if(this.hasVolumeControls)
						this.AddVolumeControls();
					else
						this.RemoveVolumeControls();
				}
			}
		}

		/// <summary>
		/// Marks the close as requested before WM_CLOSE reaches WndProc. Because the method is
		/// declared with new, a caller holding a Form-typed reference runs Form.Close and does not
		/// set the flag.
		/// </summary>
		public new void Close()
		{
			this.solicitedClose = true;
			base.Close();
		}

		/// <summary>
		/// Companions are hidden first, then the window itself. With no call attached the window
		/// raises SessionEnded, so the owner can discard it.
		/// </summary>
		public new void Hide()
		{
			if (dialPad != null)
				dialPad.Hide();
			if (annotationWindow != null)
				annotationWindow.Hide();
			base.Hide();
			if(device == null)
			{
				Log.LogInfo("CommunicationWindow", "Auto-destroying");
				if(sessionEnded != null)
					sessionEnded(this, EventArgs.Empty);
			}
		}

		public Hashtable StatusIcons
		{
			set { statusIcons = value; }
		}

		#region designer
		/// <summary>
		/// Adjusts the window style bits on the base creation parameters before the handle is
		/// created.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams baseParams = base.CreateParams;
				baseParams.Style |= 0xA0000;
				baseParams.Style &= ~0x10000;

				return baseParams;
			}
		}

		public SyriFen.Telephony.ICall Call
		{
			get{return call;}
		}

		#endregion

		protected override void OnMove(EventArgs e)
		{
			// We catch the OnMove event to let the AttachSite settle its accounts.  Passing
			// in no arguments will cause the refresh to use the even defaults.
			OnFormMoveOrResize(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0), 0, 0);
			// The attach site is refreshed before base.OnMove raises Move, so docked windows are
			// already in place when listeners run.
			base.OnMove(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			// Detaching here stops call events from reaching a closed window, even when the close
			// did not come from a disconnect.
			DetachFromLine();
			base.OnClosed(e);
		}

		#region designer
		/// <summary>
		/// Designer layout. Besides positions and colours, it wires the five call-control keys, the
		/// sidebar buttons, the volume controls, the collaboration key and drag-and-drop on the
		/// participant list to their handlers.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CommunicationWindow));
			sideBar = new SyriFen.Controls.SideBarControl();
			qcConsoleButton = new System.Windows.Forms.PictureBox();
			dialPadButton = new IconControl();
			annotationButton = new IconControl();
			gradientPanel = new GradientPanel();
			dialingLabel = new EllipsisLabel();
			volumeControls = new ControlBackground();
			micMuteButton = new ButtonControl();
			volumeSlider = new VolumeControl();
			speakerMuteButton = new MuteButton();
			collabGrabPanel = new YAGrabPanel();
			collabBack = new SyriFen.Controls.DialogInnerPanel();
			qcButton = new ButtonControl();
			collabKey1 = new ButtonControl();
			callControllsGrabPanel = new YAGrabPanel();
			callContarolsBackRight = new DialogInnerPanel();
			ccKey4 = new ButtonControl();
			ccKey5 = new ButtonControl();
			ccKey3 = new ButtonControl();
			callContarolsBackLeft = new DialogInnerPanel();
			ccKey2 = new ButtonControl();
			ccKey1 = new ButtonControl();
			callStateLabel = new FlatLabel();
			statusLabel = new EllipsisLabel();
			participantsGrabPanel = new YAGrabPanel();
			listViewContainer1 = new SyriFen.Controls.ListViewControl.ListViewContainer();
			noParticipantsLabel = new FlatLabel();
			titleBar = new SyriFen.Controls.TitlebarControl();
			sideBar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)qcConsoleButton).BeginInit();
			gradientPanel.SuspendLayout();
			volumeControls.SuspendLayout();
			collabGrabPanel.SuspendLayout();
			collabBack.SuspendLayout();
			callControllsGrabPanel.SuspendLayout();
			callContarolsBackRight.SuspendLayout();
			callContarolsBackLeft.SuspendLayout();
			participantsGrabPanel.SuspendLayout();
			SuspendLayout();
			// 
			// sideBar
			// 
			sideBar.BackColor = Color.White;
			sideBar.CloseButton_ToolTip = "";
			sideBar.CollapseButton_ToolTip = "";
			sideBar.Collapsed = false;
			sideBar.Controls.Add(qcConsoleButton);
			sideBar.Controls.Add(dialPadButton);
			sideBar.Controls.Add(annotationButton);
			sideBar.Dimmed = false;
			resources.ApplyResources(sideBar, "sideBar");
			sideBar.ExpandButton_ToolTip = "";
			sideBar.HasCloseButton = true;
			sideBar.HasCollapseExpandButton = false;
			sideBar.HasMinimizeButton = true;
			sideBar.MinimizeButton_ToolTip = "";
			sideBar.Name = "sideBar";
			sideBar.Resizable = true;
			sideBar.TabStop = false;
			sideBar.UserMovable = true;
			sideBar.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(OnMinimizeButtonClick);
			sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(OnCloseButtonClick);
			// 
			// qcConsoleButton
			// 
			qcConsoleButton.BackColor = Color.Transparent;
			resources.ApplyResources(qcConsoleButton, "qcConsoleButton");
			qcConsoleButton.Name = "qcConsoleButton";
			qcConsoleButton.TabStop = false;
			qcConsoleButton.Click += new System.EventHandler(this.OnShowHideQCConsoleButtonClick);
			// 
			// dialPadButton
			// 
			dialPadButton.BackColor = Color.Transparent;
			dialPadButton.Color = null;
			resources.ApplyResources(dialPadButton, "dialPadButton");
			dialPadButton.Name = "dialPadButton";
			dialPadButton.OffImage = null;
			dialPadButton.On = true;
			dialPadButton.OnImage = (Image)resources.GetObject("dialPadButton.OnImage");
			dialPadButton.TabStop = false;
			dialPadButton.Click += new System.EventHandler(OnShowHideDialPadButtonClick);
			// 
			// annotationButton
			// 
			annotationButton.BackColor = Color.Transparent;
			annotationButton.Color = null;
			resources.ApplyResources(annotationButton, "annotationButton");
			annotationButton.Name = "annotationButton";
			annotationButton.OffImage = null;
			annotationButton.On = true;
			annotationButton.OnImage = (Image)resources.GetObject("annotationButton.OnImage");
			annotationButton.TabStop = false;
			annotationButton.Click += new System.EventHandler(this.OnAnnotationButtonClick);
			// 
			// gradientPanel
			// 
			gradientPanel.AllowDrop = true;
			gradientPanel.Controls.Add(dialingLabel);
			gradientPanel.Controls.Add(volumeControls);
			gradientPanel.Controls.Add(collabGrabPanel);
			gradientPanel.Controls.Add(callControllsGrabPanel);
			gradientPanel.Controls.Add(statusLabel);
			gradientPanel.Controls.Add(participantsGrabPanel);
			gradientPanel.Controls.Add(titleBar);
			resources.ApplyResources(gradientPanel, "gradientPanel");
			gradientPanel.Name = "gradientPanel";
			gradientPanel.PanelBorderStyle.Bottom = true;
			gradientPanel.PanelBorderStyle.Dark = false;
			gradientPanel.PanelBorderStyle.Left = true;
			gradientPanel.PanelBorderStyle.Right = true;
			gradientPanel.PanelBorderStyle.Top = false;
			// 
			// dialingLabel
			// 
			resources.ApplyResources(dialingLabel, "dialingLabel");
			dialingLabel.BackColor = Color.Transparent;
			dialingLabel.Name = "dialingLabel";
			dialingLabel.WordWrap = false;
			// 
			// volumeControls
			// 
			resources.ApplyResources(volumeControls, "volumeControls");
			volumeControls.BackColor = SystemColors.Control;
			volumeControls.Controls.Add(micMuteButton);
			volumeControls.Controls.Add(volumeSlider);
			volumeControls.Controls.Add(speakerMuteButton);
			volumeControls.Name = "volumeControls";
			// 
			// micMuteButton
			// 
			resources.ApplyResources(micMuteButton, "micMuteButton");
			micMuteButton.BackColor = Color.Transparent;
			micMuteButton.DialogResult = DialogResult.None;
			micMuteButton.Image = null;
			micMuteButton.Look = ButtonLookStyle.Flat;
			micMuteButton.Name = "micMuteButton";
			micMuteButton.Click += new System.EventHandler(OnMicMuteButtonClick);
			// 
			// volumeSlider
			// 
			resources.ApplyResources(volumeSlider, "volumeSlider");
			volumeSlider.Maximum = 100;
			volumeSlider.Minimum = 0;
			volumeSlider.Name = "volumeSlider";
			volumeSlider.Value = 0;
			volumeSlider.ValueChanged += new VolumeControl.ValueChangedHandler(OnVolumeChanged);
			// 
			// speakerMuteButton
			// 
			speakerMuteButton.BackColor = Color.Transparent;
			resources.ApplyResources(speakerMuteButton, "speakerMuteButton");
			speakerMuteButton.Muted = false;
			speakerMuteButton.Name = "speakerMuteButton";
			speakerMuteButton.UseVisualStyleBackColor = false;
			speakerMuteButton.Click += new System.EventHandler(OnSpeakerMuteButtonClick);
			// 
			// collabGrabPanel
			// 
			resources.ApplyResources(collabGrabPanel, "collabGrabPanel");
			collabGrabPanel.Controls.Add(collabBack);
			collabGrabPanel.DisplayNameX = 15;
			collabGrabPanel.DragsForm = false;
			collabGrabPanel.HasGrabHandleOnLeftSide = false;
			collabGrabPanel.Name = "collabGrabPanel";
			// 
			// collabBack
			// 
			collabBack.Controls.Add(qcButton);
			collabBack.Controls.Add(collabKey1);
			collabBack.CurveHeight = 5;
			resources.ApplyResources(collabBack, "collabBack");
			collabBack.Name = "collabBack";
			// 
			// qcButton
			// 
			qcButton.BackColor = Color.FromArgb(239, 235, 222);
			qcButton.DialogResult = DialogResult.None;
			qcButton.Image = null;
			resources.ApplyResources(qcButton, "qcButton");
			qcButton.Look = ButtonLookStyle.Metallic;
			qcButton.Name = "qcButton";
			qcButton.Click += new System.EventHandler(this.OnQCButtonClicked);
			// 
			// collabKey1
			// 
			collabKey1.BackColor = Color.FromArgb(239, 235, 222);
			collabKey1.DialogResult = DialogResult.None;
			collabKey1.Image = null;
			resources.ApplyResources(collabKey1, "collabKey1");
			collabKey1.Look = ButtonLookStyle.Metallic;
			collabKey1.Name = "collabKey1";
			collabKey1.Click += new System.EventHandler(OnCollabKey1Click);
			// 
			// callControllsGrabPanel
			// 
			resources.ApplyResources(callControllsGrabPanel, "callControllsGrabPanel");
			callControllsGrabPanel.Controls.Add(callContarolsBackRight);
			callControllsGrabPanel.Controls.Add(callContarolsBackLeft);
			callControllsGrabPanel.Controls.Add(callStateLabel);
			callControllsGrabPanel.DisplayNameX = 15;
			callControllsGrabPanel.DragsForm = false;
			callControllsGrabPanel.HasGrabHandleOnLeftSide = false;
			callControllsGrabPanel.Name = "callControllsGrabPanel";
			// 
			// callContarolsBackRight
			// 
			callContarolsBackRight.Controls.Add(ccKey4);
			callContarolsBackRight.Controls.Add(ccKey5);
			callContarolsBackRight.Controls.Add(ccKey3);
			callContarolsBackRight.CurveHeight = 5;
			resources.ApplyResources(callContarolsBackRight, "callContarolsBackRight");
			callContarolsBackRight.Name = "callContarolsBackRight";
			// 
			// ccKey4
			// 
			ccKey4.BackColor = Color.FromArgb(239, 235, 222);
			ccKey4.DialogResult = DialogResult.None;
			ccKey4.Image = null;
			resources.ApplyResources(ccKey4, "ccKey4");
			ccKey4.Look = ButtonLookStyle.Metallic;
			ccKey4.Name = "ccKey4";
			ccKey4.Click += new System.EventHandler(this.OnCCKey4Click);
			// 
			// ccKey5
			// 
			ccKey5.BackColor = Color.FromArgb(239, 235, 222);
			ccKey5.DialogResult = DialogResult.None;
			ccKey5.Image = null;
			resources.ApplyResources(ccKey5, "ccKey5");
			ccKey5.Look = ButtonLookStyle.Metallic;
			ccKey5.Name = "ccKey5";
			ccKey5.Click += new System.EventHandler(this.OnCCKey5Click);
			// 
			// ccKey3
			// 
			ccKey3.BackColor = Color.FromArgb(239, 235, 222);
			ccKey3.DialogResult = DialogResult.None;
			ccKey3.Image = null;
			resources.ApplyResources(ccKey3, "ccKey3");
			ccKey3.Look = ButtonLookStyle.Metallic;
			ccKey3.Name = "ccKey3";
			ccKey3.Click += new System.EventHandler(this.OnCCKey3Click);
			// 
			// callContarolsBackLeft
			// 
			callContarolsBackLeft.Controls.Add(ccKey2);
			callContarolsBackLeft.Controls.Add(ccKey1);
			callContarolsBackLeft.CurveHeight = 5;
			resources.ApplyResources(callContarolsBackLeft, "callContarolsBackLeft");
			callContarolsBackLeft.Name = "callContarolsBackLeft";
			// 
			// ccKey2
			// 
			ccKey2.BackColor = Color.FromArgb(239, 235, 222);
			ccKey2.DialogResult = DialogResult.None;
			ccKey2.Image = null;
			resources.ApplyResources(ccKey2, "ccKey2");
			ccKey2.Look = ButtonLookStyle.Metallic;
			ccKey2.Name = "ccKey2";
			ccKey2.Click += new System.EventHandler(this.OnCCKey2Click);
			// 
			// ccKey1
			// 
			ccKey1.BackColor = Color.FromArgb(239, 235, 222);
			ccKey1.DialogResult = DialogResult.None;
			ccKey1.Image = null;
			resources.ApplyResources(ccKey1, "ccKey1");
			ccKey1.Look = ButtonLookStyle.Metallic;
			ccKey1.Name = "ccKey1";
			ccKey1.Click += new System.EventHandler(this.OnCCKey1Click);
			// 
			// callStateLabel
			// 
			resources.ApplyResources(callStateLabel, "callStateLabel");
			callStateLabel.BackColor = Color.Transparent;
			callStateLabel.Name = "callStateLabel";
			callStateLabel.WordWrap = false;
			// 
			// statusLabel
			// 
			resources.ApplyResources(statusLabel, "statusLabel");
			statusLabel.BackColor = Color.Transparent;
			statusLabel.Name = "statusLabel";
			statusLabel.WordWrap = false;
			// 
			// participantsGrabPanel
			// 
			participantsGrabPanel.AllowDrop = true;
			resources.ApplyResources(participantsGrabPanel, "participantsGrabPanel");
			participantsGrabPanel.Controls.Add(listViewContainer1);
			participantsGrabPanel.Controls.Add(noParticipantsLabel);
			participantsGrabPanel.DisplayNameX = 15;
			participantsGrabPanel.DragsForm = false;
			participantsGrabPanel.HasGrabHandleOnLeftSide = false;
			participantsGrabPanel.Name = "participantsGrabPanel";
			// 
			// listViewContainer1
			// 
			listViewContainer1.AllowDrop = true;
			listViewContainer1.AllowMultiItemDragDrop = false;
			resources.ApplyResources(listViewContainer1, "listViewContainer1");
			listViewContainer1.BackColor = Color.FromArgb(248, 161, 114);
			listViewContainer1.Controller = null;
			listViewContainer1.DefaultColorScheme = true;
			listViewContainer1.DisableScrolling = false;
			listViewContainer1.EverAllowTabStop = false;
			listViewContainer1.GridLineColor = Color.FromArgb(246, 245, 242);
			listViewContainer1.GridLines = true;
			listViewContainer1.IsDragSource = false;
			listViewContainer1.Name = "listViewContainer1";
			listViewContainer1.RowColor = Color.FromArgb(239, 235, 222);
			listViewContainer1.RowCount = 0;
			listViewContainer1.RowHeight = 19;
			listViewContainer1.RowType = null;
			listViewContainer1.ScrollingEnabled = true;
			listViewContainer1.TabStop = false;
			listViewContainer1.TopIndex = 0;
			listViewContainer1.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			listViewContainer1.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			// 
			// noParticipantsLabel
			// 
			resources.ApplyResources(noParticipantsLabel, "noParticipantsLabel");
			noParticipantsLabel.BackColor = Color.Transparent;
			noParticipantsLabel.Name = "noParticipantsLabel";
			noParticipantsLabel.WordWrap = false;
			// 
			// titleBar
			// 
			titleBar.BackColor = SystemColors.Control;
			resources.ApplyResources(titleBar, "titleBar");
			titleBar.LogoImage = (Image)resources.GetObject("titleBar.LogoImage");
			titleBar.Name = "titleBar";
			titleBar.TabStop = false;
			titleBar.MouseDrag += new SyriFen.Library.MouseMoveEventHandler(OnTitleBarMouseDrag);
			// 
			// CommunicationWindow
			// 
			AllowDrop = true;
			resources.ApplyResources(this, "$this");
			Controls.Add(gradientPanel);
			Controls.Add(sideBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommunicationWindow";
			sideBar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)qcConsoleButton).EndInit();
			gradientPanel.ResumeLayout(false);
			volumeControls.ResumeLayout(false);
			collabGrabPanel.ResumeLayout(false);
			collabBack.ResumeLayout(false);
			callControllsGrabPanel.ResumeLayout(false);
			callContarolsBackRight.ResumeLayout(false);
			callContarolsBackLeft.ResumeLayout(false);
			participantsGrabPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Grows the window by 30 px for the volume strip. The maximum is raised first, so the new
		/// client height is not clamped. The participant panel shrinks and the panels below it move
		/// up by 30. The strip is placed 53 px above the panel bottom, and the minimum is raised
		/// last. For example, a maximum of 627x508 becomes 627x538.
		/// </summary>
		private void AddVolumeControls()
		{
			SuspendLayout();
			// Update the communication window size to have space for the volume controls.
			MaximumSize = new System.Drawing.Size(MaximumSize.Width, MaximumSize.Height + 30);
			participantsGrabPanel.Height -= 30;
			callControllsGrabPanel.Top -= 30;
			collabGrabPanel.Top -= 30;
			this.ClientSize = new Size(ClientSize.Width, Height + 30);
			gradientPanel.Controls.Add(volumeControls);
			volumeControls.Top = gradientPanel.Height - 53;
			volumeControls.Width = participantsGrabPanel.Width - 16;
			base.MinimumSize = new System.Drawing.Size(MinimumSize.Width, MinimumSize.Height + 30);
			ResumeLayout(true);
		}

		/// <summary>
		/// Same pattern with 86 px for the collaboration section. Its top depends on the volume
		/// strip: with the strip it sits 53+86+28 = 167 px above the panel bottom, and without it
		/// 86+28 = 114 px.
		/// </summary>
		private void AddCollabControls()
		{
			SuspendLayout();
			// Update the communication window size to have space for the collaboration controls.
			MaximumSize = new System.Drawing.Size(MaximumSize.Width, MaximumSize.Height + 86);
			participantsGrabPanel.Height -= 86;
			callControllsGrabPanel.Top -= 86;
			volumeControls.Top = gradientPanel.Height - 53;
			this.ClientSize = new Size(ClientSize.Width, Height + 86);
			gradientPanel.Controls.Add(collabGrabPanel);
			if(HasVolumeControls)
				collabGrabPanel.Top = gradientPanel.Height - 53 - 86 - 28;
			else
				collabGrabPanel.Top = gradientPanel.Height - 86 - 28;
			collabGrabPanel.Width = participantsGrabPanel.Width;
			base.MinimumSize = new System.Drawing.Size(MinimumSize.Width, MinimumSize.Height + 86);
			ResumeLayout(true);
		}

		#region designer
		protected override void WndProc(ref Message m)
		{
			if(m.Msg == 0x112)	// SysCommand
			{
				// Our system menu has only one option, "Close."
				if((int)m.WParam == 0xF060)
					this.solicitedClose = true;
			}
			else if(m.Msg == 0x0010) // WM_CLOSE
			{
				// A WM_CLOSE not preceded by Close() or the system menu close is logged as an
				// end-task request and ends the whole process. The flag is cleared after every
				// WM_CLOSE, so each close must be requested again.
				if(!this.solicitedClose)
				{
					Log.LogWarning("CommunicationWindow", "end task requested...");
					System.Diagnostics.Process thisProcess = System.Diagnostics.Process.GetCurrentProcess();
					thisProcess.Kill();
				}
				this.solicitedClose = false;
			}
			base.WndProc(ref m);
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			// Focus is placed on the second call-control key before base.OnLoad raises Load.
			ccKey2.Focus();
			base.OnLoad(e);
		}

		#region designer
		protected override void OnActivated(EventArgs e)
		{
			if(disposed)
				return;
			// While a dialog is open, activation is handed to it and base.OnActivated is skipped.
			// The sidebar stays dimmed until the dialog closes.
			if(modalDialog != null)
				modalDialog.Activate();
			else
			{
				sideBar.Dimmed = false;
				base.OnActivated(e);
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if(disposed)
				return;
			// When no dialog is open and focus has gone to one of the companion windows, the
			// sidebar stays undimmed and base.OnDeactivate is not called. Any other loss of focus
			// dims the sidebar.
			if((modalDialog == null) && 
				(((dialPad != null) && dialPadActivated) ||
				((annotationWindow != null) && annotationActivated) ||
				((qcConsole != null) && qcConsoleActivated)))
				sideBar.Dimmed = false;
			else
			{
				sideBar.Dimmed = true;
				base.OnDeactivate(e);
			}
		}
		#endregion

		#region designer
		private void OnDialPadActivated(object sender, System.EventArgs e)
		{
			// Sets the flag and reuses OnActivated so that focusing the pad undims this window's
			// sidebar.
			dialPadActivated = true;
			OnActivated(e);
		}

		private void OnDialPadDeactivate(object sender, System.EventArgs e)
		{
			dialPadActivated = false;

			// Invoke immediately.
			interdigitTimeoutTimer_Tick(this, EventArgs.Empty);
			OnDeactivate(e);
		}

		private void OnAnnotationActivated(object sender, System.EventArgs e)
		{
			annotationActivated = true;
			OnActivated(e);
		}

		private void OnAnnotationDeactivate(object sender, System.EventArgs e)
		{
			annotationActivated = false;
			OnDeactivate(e);
		}

		private void OnAnnotationButtonClick(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			// Created once and reused. Each click toggles docking through the attach site.
			if(annotationWindow == null)
			{
				annotationWindow = new AnnotationWindow(call);
				annotationWindow.Activated += new System.EventHandler(OnAnnotationActivated);
				annotationWindow.Deactivate += new System.EventHandler(OnAnnotationDeactivate);
			}
			IAttachable a = annotationWindow;
			if(annotationWindow.Visible == false)
				attachSite.Attach(a);
			else
			{
				attachSite.Detach(a);
				// Close the call controlls if annotation window was closed between two calls.
				if(attachedToLine == false)
				{
					if(dialPad != null)
						attachSite.Detach(dialPad);
					Close();
					return;
				}
			}
			sideBar.Dimmed = false;
		}

		private void OnAppearanceChanged()
		{
			// Reapplies the colour rule from the constructor, then repaints.
			statusLabel.ForeColor = AppColors.Surface.Text.Color;
			callStateLabel.ForeColor = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface.Text.Color : AppColors.FlatArea.Text.Color;
			noParticipantsLabel.ForeColor = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface.Text.Color : AppColors.FlatArea.Text.Color;
			Refresh();
		}
		#endregion

		#region designer
		private void OnCCKey1Click(object sender, System.EventArgs e)
		{
			if(disposed) return;
			// Of the five keys, only this one also refuses to act while offline. Each case matches
			// the label UpdateCallControllButtons gives the key: Answer when Offering, Retrieve
			// when on ConversationHold, Hold in the talking and held-by states. Other states do
			// nothing.
			bool offline = offlineService.GetOffline();
			if (offline || null == device || null == call || null == call.CallData)
			{
				return;
			}
			ICallData callData = call.CallData;


			switch (callData.Status) 
			{
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				case LineStatus.HoldLine:
				case LineStatus.TransConfFailed:
					call.Hold();
					break;

				case LineStatus.ConversationHold:
					call.Unhold();
					break;

				case LineStatus.Offering:  
					call.Answer();
					break;
			}
		}

		private void OnCCKey2Click(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			if (null == device || null == call || null == call.CallData)
			{
				return;
			}
			ICallData callData = call.CallData;

			// Offering sends the caller to voicemail, or opens an error message held in
			// modalDialog when no voicemail number is set. ConversationHold retrieves and then
			// hangs up. Every other state, including the consult states where the key reads "back
			// to held", hangs up.
			switch (callData.Status) {
				case LineStatus.Offering:
					if(appSettingsSvc.VoicemailNumber.Length == 0)
					{
						modalDialog = MessageHelper.ShowMessage("errorlowercase", "erroruppercase",
							"voicemailnotset", null, resourceManager);
					}
					else
						call.Redirect(appSettingsSvc.VoicemailNumber);
					break;

				case LineStatus.ConversationHold:
					call.UnholdAndHangup();
					break;

				default:
					call.Hangup();
					break;
			}
		}

		private void OnCCKey3Click(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			if (null == device || null == call || null == call.CallData)
			{
				return;
			}
			ICallData callData = call.CallData;
			// While talking, a consulted call completes the conference; otherwise the transfer
			// entry form opens. Offering opens the forward form. TransConfIdle and
			// TransConfRingback complete the transfer, which is the "release me" action.
			switch (callData.Status) {
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				{
					if(callData.StatusDetail == LineStatusDetail.CALL_CONSULTED)
						call.CompleteConference();
					else
						TransInit();
					break;
				}

				case LineStatus.Offering:
					ForwardInit();
					break;

				case LineStatus.TransConfIdle:
				case LineStatus.TransConfRingback:
					call.CompleteTransfer();
					break;
			}
		}

		private void OnCCKey4Click(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			if (null == device || null == call || null == call.CallData)
			{
				return;
			}
			ICallData callData = call.CallData;

			// While talking, a consulted call completes the conference; otherwise the conference
			// entry form opens. In TransConfIdle the key reads "join" and completes the
			// conference.
			switch (callData.Status)
			{
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				{
					if(callData.StatusDetail == LineStatusDetail.CALL_CONSULTED)
						call.CompleteConference();
					else
						ConfInit();
					break;
				}
				case LineStatus.TransConfIdle: // second tone heard
					call.CompleteConference();
					break;
			}
		}

		private void OnCCKey5Click(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			if (null == device || null == call || null == call.CallData)
			{
				return;
			}
			ICallData callData = call.CallData;

			// Failed or Ringback arms call-me-back, TransConfIdle trades between the two calls,
			// and Conferenced splits the conference.
			switch (callData.Status) {
				case LineStatus.Failed:
				case LineStatus.Ringback:
					call.SetCallMeBack();
					break;

				case LineStatus.TransConfIdle: // second tone heard
					call.Trade();
					break;

				case LineStatus.Conferenced:
					call.Split();
					break;
			}
		}
		#endregion

		#region designer
		protected override void OnClosing(CancelEventArgs e)
		{
			if(disposed)
				return;
			// The tooltip is reset, and docked companions are detached before base.OnClosing
			// raises Closing.
			SyriFen.Controls.ToolTips.SetToolTip(dialPadButton, opendialpadtip);
			if(dialPad != null)
				attachSite.Detach(dialPad);
			if(annotationWindow != null)
				attachSite.Detach(annotationWindow);

			base.OnClosing(e);
		}
		#endregion

		#region designer
		private void OnCloseButtonClick()
		{
			Close();
		}

		// User pressed the dial pad; update the call state if necessary
		private void OnDialPadButtonDown(object sender, DialPad.DialPadEventArgs args)
		{
			if(disposed)
				return;
			if (null == device || null == call || null == callData)
				return;

			// Digits are sent only while talking, conferenced or in a consult with the second
			// party. Presses in other states are ignored.
			if (callData.Status == LineStatus.Connected || callData.Status == LineStatus.Conferenced ||
				callData.Status == LineStatus.TransConfIdle)
			{
				string digit;
				// Hash and star map to their characters. An invalid button sends nothing, except
				// that Return flushes the queued digits. Every other button is sent as the numeric
				// value of its enum member.
				switch(args.ButtonValue)
				{
					case DialPad.ButtonValues.DPHash:
						digit = "#";
						break;
					case DialPad.ButtonValues.DPStar:
						digit = "*";
						break;
					case DialPad.ButtonValues.DPInvalid:
						if(args.KeyCode == System.Windows.Forms.Keys.Return)
						{
							// Send any queued digits now.
							this.interdigitTimeoutTimer_Tick(this, EventArgs.Empty);
						}
						return;
					default:
						digit = ((int)args.ButtonValue).ToString();
						break;
				}
				this.GenerateDigit(digit);
			}
		}

		/// <summary>
		/// Three paths, in order: batch behind the interdigit timer if it exists, else queue for
		/// the DTMF thread if it is running, else send directly. With a 3 s timeout, pressing 1, 2
		/// and 3 within 3 s of each other restarts the countdown on each press, and "123" is sent
		/// once, 3 s after the last press.
		/// </summary>
		private void GenerateDigit(string digit)
		{
			if(this.interdigitTimeoutTimer != null)
			{
				// A stopped timer means the previous batch was already sent or flushed, so this
				// digit starts a new batch.
				if(this.interdigitTimeoutTimer.Enabled == false)
				{
					// prepare a new sequence of digits.
					this.queuedDigits = string.Empty;
				}
				this.queuedDigits += digit;
				// Stop followed by Start restarts the full interval from this key press.
				this.interdigitTimeoutTimer.Stop();
				this.interdigitTimeoutTimer.Start();
			}
			else if(this.dtmfThread != null)
			{
				this.dtmfQueue.Enqueue(digit);
			}
			else
			{
				call.GenerateDigits(digit, 0);
			}
		}

		/// <summary>
		/// Runs on the background thread until it dequeues the empty-string sentinel. The call is
		/// read under the same instance lock as the event accessors. A failed digit is logged and
		/// the loop continues. Any other exception ends the thread and clears dtmfThread, after
		/// which GenerateDigit sends digits directly.
		/// </summary>
		private void generateDTMF()
		{
			try
			{
				while(true)
				{
					string digit = (string)this.dtmfQueue.Dequeue();
					if(digit == string.Empty)
						break;

					SyriFen.Telephony.ICall call;
					lock(this)
					{
						call = this.call;
					}
					if(!this.disposed && call != null)
					{
						try
						{
							call.GenerateDigits(digit, 0);
						}
						catch(Exception e)
						{
							Log.LogError("CommunicationWindow", "Failed to outpulse DTMF digit", e);
						}
					}
				}
			}
			catch(Exception e)
			{
				Log.LogError("CommunicationWindow", "DTMF thread terminated by following error", e);
				// can't do anything else if the thread terminated.
				this.dtmfThread = null;
			}
		}

		private void interdigitTimeoutTimer_Tick(object sender, System.EventArgs e)
		{
			if(this.interdigitTimeoutTimer != null && this.queuedDigits != string.Empty)
			{
				// The queue is copied and cleared before sending, so a re-entrant call sees
				// nothing left to send. The call state is checked again at send time, and digits
				// are dropped if the call is no longer in a talking state.
				string dtmfDigits = this.queuedDigits;
				// Reset the queue since we're about to generate the digits.
				this.queuedDigits = string.Empty;
				this.interdigitTimeoutTimer.Stop();

				if (null == device || null == call || null == callData)
					return;

				if (callData.Status == LineStatus.Connected || callData.Status == LineStatus.Conferenced ||
					callData.Status == LineStatus.TransConfIdle)
				{
					Log.LogInfo("CommunicationWindow", "Sending DTMF " + dtmfDigits);
					call.GenerateDigits(dtmfDigits, 0);
				}
			}
		}

		private void OnFormMoveOrResize(object sender, MouseEventArgs args, int dx, int dy)
		{
			if(disposed)
				return;
			// Refreshes the docked companions only when the attach site reports that their
			// positions are stale.
			if(this.attachSite != null && attachSite.NeedsRefresh)
				this.attachSite.Refresh();
		}

		/// <summary>
		///  If window is resized, force a redraw down the line.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <param name="dx"></param>
		/// <param name="dy"></param>
		private void OnFormResizeFinished(object sender, MouseEventArgs args, int dx, int dy)
		{
			if(disposed)
				return;
			Refresh();
		}

		#endregion

		#region designer
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if(disposed)
				return;
			// Help opens only when the mouse position lies inside the window bounds. The action
			// list service shows the page named here.
			if (Bounds.Contains(hevent.MousePos))
			{
				if(actionListService != null)
					actionListService.ExecuteAction("ShowHelp", this, new object[] { "Commdisplay.html" });
				base.OnHelpRequested(hevent);
			}
		}

		private void OnVolumeChanged(object sender, ValueChangedArgs args)
		{
			// Writes the slider to the device only when they differ. Together with
			// OnSoundVolumeChanged, this stops the two from echoing changes back and forth.
			if(sound.SpeakerVolume != volumeSlider.Value)
				sound.SpeakerVolume = volumeSlider.Value;
		}

		private void OnMinimizeButtonClick()
		{
			if(disposed)
				return;
			WindowState = FormWindowState.Minimized;
		}

		private void OnShowHideDialPadButtonClick(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			// Created once and reused across toggles. The pad's Visible value after Attach or
			// Detach decides the tooltip, and hiding the pad flushes any queued digits.
			if(dialPad == null)
			{
				dialPad = new DialPad();
				dialPad.ButtonDown += new DialPad.DialPadEventHandler(OnDialPadButtonDown);
				dialPad.Activated += new System.EventHandler(OnDialPadActivated);
				dialPad.Deactivate += new System.EventHandler(OnDialPadDeactivate);
			}
			IAttachable a = dialPad;
			if(dialPad.Visible == false)
				attachSite.Attach(a);
			else
				attachSite.Detach(a);
			if(dialPad.Visible)
				ToolTips.SetToolTip(dialPadButton, closedialpadtip);
			else
			{
				// Invoke to send any queued digits now.
				this.interdigitTimeoutTimer_Tick(this, EventArgs.Empty);
				ToolTips.SetToolTip(dialPadButton, opendialpadtip);
			}
			sideBar.Dimmed = false;
		}

		private void OnShowHideQCConsoleButtonClick(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			if(qcConsole == null)
			{
				qcConsole = new QCConsoleWindow(call);
				qcConsole.Activated += new System.EventHandler(OnQCConsoleActivated);
				qcConsole.Deactivate += new System.EventHandler(this.OnQCConsoleDeactivate);
			}
			IAttachable a = qcConsole;
			// The console's buttons are enabled or disabled before it is docked, so it opens
			// already matching the call state.
			if(qcConsole.Visible == false)
			{
				UpdateQCConsoleButtonState();
				attachSite.Attach(a);
			}
			else
				attachSite.Detach(a);

			if(qcConsole.Visible)
				ToolTips.SetToolTip(qcConsoleButton, LocalizationHelper.LoadString("rs_qc_tooltipcloseqcconsole", resourceManager));
			else
				ToolTips.SetToolTip(qcConsoleButton, LocalizationHelper.LoadString("rs_qc_tooltipopenqcconsole", resourceManager));
			sideBar.Dimmed = false;
		}

		private void OnQCConsoleActivated(object sender, System.EventArgs e)
		{
			qcConsoleActivated = true;
			OnActivated(e);
		}

		private void OnQCConsoleDeactivate(object sender, System.EventArgs e)
		{
			qcConsoleActivated = false;
			OnDeactivate(e);
		}

		private void OnTitleBarMouseDrag(object sender, MouseEventArgs args, int dx, int dy)
		{
			if(disposed)
				return;
			// Unlike OnFormMoveOrResize, a title bar drag refreshes the attach site without
			// checking NeedsRefresh.
			attachSite.Refresh();
		}
		#endregion

		/// <summary>
		/// Reverses AddVolumeControls. The minimum is lowered first, so shrinking is not blocked,
		/// and the maximum is lowered last. The participant panel grows by 30 px and the panels
		/// below move down by 30.
		/// </summary>
		private void RemoveVolumeControls()
		{
			SuspendLayout();
			// THe GUI has shrunk; update its available space
			base.MinimumSize = new System.Drawing.Size(MinimumSize.Width, MinimumSize.Height - 30);
			gradientPanel.Controls.Remove(volumeControls);
			this.participantsGrabPanel.Height += 30;
			callControllsGrabPanel.Top += 30;
			collabGrabPanel.Top += 30;
			ClientSize = new Size(ClientSize.Width, Height - 30);
			MaximumSize = new System.Drawing.Size(MaximumSize.Width, MaximumSize.Height - 30);
			ResumeLayout(true);
		}

		/// <summary>
		/// Reverses AddCollabControls by 86 px, then places the volume strip 53 px above the panel
		/// bottom again.
		/// </summary>
		private void RemoveCollabControls()
		{
			SuspendLayout();
			// The GUI has shrunk; update its available space
			base.MinimumSize = new System.Drawing.Size(MinimumSize.Width, MinimumSize.Height - 86);
			gradientPanel.Controls.Remove(collabGrabPanel);
			this.participantsGrabPanel.Height += 86;
			callControllsGrabPanel.Top += 86;
			volumeControls.Top = gradientPanel.Height - 53;
			ClientSize = new Size(ClientSize.Width, Height - 86);
			MaximumSize = new System.Drawing.Size(MaximumSize.Width, MaximumSize.Height - 86);
			ResumeLayout(true);
		}

		private void OnParticipantMouseUp(object sender, ListViewController.ParticipantEventArgs e)
		{
			// The list row index is used as the party index. GetPartyInfo creates an entry if none
			// exists yet.
			partiesInfo.GetPartyInfo(e.Index).OnParticipantMouseUp(sender, e.MouseEventArgs);
		}

		private void OnContextMenuPopup(object sender, ListViewController.ParticipantEventArgs e)
		{
			partiesInfo.GetPartyInfo(e.Index).OnContextMenuPopup(sender as ContextMenu);
		}

		private void OnQCButtonClicked(object sender, System.EventArgs e)
		{
			// Hands the moderator URL to the shell "open" verb, which starts whatever program
			// handles that URL.
			String url = call.QCModeratorURL;
			Win32Utility.ShellExecute(IntPtr.Zero, "open", url, String.Empty, String.Empty, 1);
		}

		#region designer
		private void OnCallDurationTimerTick(object sender, System.EventArgs e)
		{
			UpdateCallDuration();
		}

		private bool CanJoinMoreParties(SyriFen.Telephony.ICall theCall)
		{
			// Reads the field callData, not theCall's own data; theCall is only checked for null.
			// No party list means no room to join.
			if (theCall != null && callData != null && callData.Parties != null && callData.Parties.Length < ConferencePartiesMax)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Splits whole seconds into fields, each padded to two digits. 3725 s gives 1 h, 2 min, 5
		/// s and "01:02:05". 125 s gives "02:05", because the hour field is left out when zero. A
		/// null call gives "00:00".
		/// </summary>
		private static string ComputeCallDuration(ICallData callData)
		{
			if (callData != null) 
			{
				int secs = (int)callData.Duration;
				StringBuilder sb = new StringBuilder(32);

				int hours = (secs / 3600);
				int mins = (secs / 60) % 60;
				secs = secs % 60;

				if (hours > 0)
				{
					if (hours < 10)
						sb.Append ('0');
					sb.Append (hours);
					sb.Append (":");
				}

				if (mins < 10)
					sb.Append ('0');
				sb.Append(mins);
				sb.Append(":");

				if (secs < 10)
					sb.Append ('0');
				sb.Append (secs);
				return sb.ToString ();
			}
			return "00:00";
		}

		private void OnStatusChanged(object sender, StatusChangeEventArgs args)
		{
			try
			{
				if(disposed)
					return;
				// The state is stored before the detached check, so later settings and contact
				// refreshes use the newest data even after the window has detached.
				UpdateQCConsoleButtonState();

				callData = args.CallData;

				// A detached window still updates its participants on Disconnected, without
				// resolving contacts again, so the rows show the final state.
				if(device == null)
				{
					if(args.Status == LineStatus.Disconnected)
						UpdateParticipantsInfo(callData, false);
					return;
				}

				// transConfNumber is cleared before the validity check, so an invalid number is
				// not tried again on the next dial tone.
				if(args.Status == LineStatus.TransConfDialtone && this.transConfNumber.Length > 0)
				{
					string num = this.transConfNumber;
					this.transConfNumber = string.Empty;
					if(!PhoneParser.IsValidPhone(num))
						return;
					actionListService.ExecuteAction("SetQuickConnectDisplay", this, new object[] { num, null, false });
				}

				UpdateCallInfo(callData);

				if(args.Status == LineStatus.Disconnected)
				{
					// Only a disconnect of this end, or one without detail, detaches and closes.
					// Other disconnect details leave the window attached and showing the state. A
					// visible annotation keeps the window open.
					if(args.StatusDetail == LineStatusDetail.DISCONNECT_THIS || args.StatusDetail == LineStatusDetail.NONE)
					{
						DetachFromLine();
						if(!HasAnnotationOpen)
							Close();
					}
				}
			}
			catch(Exception e)
			{
				// The error is logged and then rethrown to the caller.
				Log.LogError("CommunicationWindow", "Error processing status change", e);
				throw;
			}
		}

		private void UpdateQCConsoleButtonState()
		{
			if(this.qcConsole != null)
			{
				// The console's buttons are enabled only while a call is present, is not
				// outpulsing digits, and is talking, conferenced or in a consult.
				this.qcConsole.EnableButtons(this.call != null
					&& !this.call.IsOutpulsingDigits && this.call.CallData != null
					&& (this.call.CallData.Status == LineStatus.Connected || this.call.CallData.Status == LineStatus.Conferenced || this.call.CallData.Status == LineStatus.TransConfIdle));
			}
		}

		private void OnLineOutpulseDigits(object sender, OutpulseDigitsEventArgs args)
		{
			// The dialing label is visible only while the call reports that it is outpulsing.
			this.dialingLabel.Visible = args.CurrentState == OutpulseState.Outpulsing;
			UpdateQCConsoleButtonState();
		}

		private void ForwardInit()
		{
			ForwardPhoneEntryForm forwardPhoneEntryForm = new ForwardPhoneEntryForm();
			forwardPhoneEntryForm.StoreKey = "DialedNumbers";
			forwardPhoneEntryForm.Caption = LocalizationHelper.LoadString("forward", resourceManager);
			forwardPhoneEntryForm.StartPosition = FormStartPosition.Manual;
			// Centres the form over this window. A window at (100,100) sized 400x500 with a
			// 200x100 form puts the form at (200,300). The form is shown modeless with Show but is
			// tracked as modalDialog.
			forwardPhoneEntryForm.Location = new Point(Location.X + (Size.Width/2 - forwardPhoneEntryForm.Size.Width/2), Location.Y + (Size.Height/2 - forwardPhoneEntryForm.Size.Height/2));
			forwardPhoneEntryForm.PhoneEntryClosed += new PhoneEntryClosedEventHandler(OnForwardPhoneEntryFormClosed);
			modalDialog = forwardPhoneEntryForm;
			forwardPhoneEntryForm.Show();
		}

		/// <summary>
		/// One case per status sets each key's text, enabled state and visibility, using the call's
		/// capability flags. The default case disables all five keys and keeps their text and
		/// visibility. When theCallData is non-null, call must be attached, because its flags are
		/// read.
		/// </summary>
		private void UpdateCallControllButtons(ICallData theCallData)
		{
			if(theCallData == null)
				return;

			// Update call control button text based on the call status
			switch(theCallData.Status)
			{
				case LineStatus.Offering:
				{
					ccKey1.Text = LocalizationHelper.LoadString("ampanswer", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("ampsendtovoicemail", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("ampforwardcall", resourceManager);
					ccKey4.Text = "";
					ccKey5.Text = "";
					
					ccKey1.Enabled = call.CanAnswer;
					// Send-to-voicemail is enabled only when the voicemail number has more than
					// two characters and the call can be redirected.
					if(appSettingsSvc.VoicemailNumber.Length > 2)
						ccKey2.Enabled = call.CanRedirect;
					else
						ccKey2.Enabled = false;
					ccKey3.Enabled = call.CanRedirect;
					ccKey4.Enabled = false;
					ccKey5.Enabled = false;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = false;
					ccKey5.Visible = false;
					break;
				}
				case LineStatus.Connected:
				{
					ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("amphangup", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("amptransfer", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampconference", resourceManager);
					ccKey5.Text = "";
					
					ccKey1.Enabled = call.CanHold;
					ccKey2.Enabled = call.CanHangup;
					ccKey3.Enabled = call.CanMakeConsultationCall;
					ccKey4.Enabled = call.CanMakeConsultationCall;
					ccKey5.Enabled = false;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = false;
					break;
				}
				case LineStatus.Dialtone:
				case LineStatus.Disconnected:
				case LineStatus.Failed:
				case LineStatus.Ringback:
				{ // Paging == camping state
					ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("amphangup", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("amptransfer", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampconference", resourceManager);
					ccKey5.Text = "";
					
					ccKey1.Enabled = call.CanHold;
					ccKey2.Enabled = call.CanHangup;
					ccKey3.Enabled = call.CanMakeConsultationCall;
					ccKey4.Enabled = call.CanMakeConsultationCall;
					ccKey5.Enabled = false;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = false;
					// && binds tighter than ||, so Ringback alone qualifies, while Failed
					// qualifies only with BUSY detail. In either case the fifth key offers
					// call-me-back if the call supports it.
					if(theCallData.Status == LineStatus.Ringback ||
						theCallData.Status == LineStatus.Failed && theCallData.StatusDetail == LineStatusDetail.BUSY)
					{
						if(call.CanSetCallMeBack)
						{
							ccKey5.Text = LocalizationHelper.LoadString("callmeback", resourceManager);
							ccKey5.Enabled = true;
							ccKey5.Visible = true;
						}
					}
					break;
				}
				case LineStatus.HoldLine:   
				case LineStatus.ConversationHold:  
				{
					if(theCallData.Status == LineStatus.ConversationHold)
					{
						ccKey1.Text = LocalizationHelper.LoadString("ampretrieveheld", resourceManager);
						ccKey1.Enabled = call.CanUnhold;
						ccKey2.Enabled = call.CanUnhold;
					}
					else
					{
						ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
						ccKey1.Enabled = call.CanHold;
						ccKey2.Enabled = call.CanHangup;
					}
					ccKey2.Text = LocalizationHelper.LoadString("amphangup", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("amptransfer", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampconference", resourceManager);
					ccKey5.Text = "";
					
					ccKey3.Enabled = call.CanMakeConsultationCall;
					ccKey4.Enabled = call.CanMakeConsultationCall;
					ccKey5.Enabled = false;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = false;
					break;
				}
				case LineStatus.TransConfRingback:
				{  // second tone heard
					ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("ampbacktoheld", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("ampreleaseme", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampjoin", resourceManager);
					ccKey5.Text = LocalizationHelper.LoadString("amptrade", resourceManager);
					
					ccKey1.Enabled = call.CanHold;
					ccKey2.Enabled = true;
					ccKey4.Enabled = call.CanConference;
					ccKey5.Enabled = call.CanTrade;

					// "Release me" is disabled once the call has more than two parties.
					if (theCallData.Parties != null && theCallData.Parties.Length > 2)
						ccKey3.Enabled = false;
					else
						ccKey3.Enabled = true;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = true;
					break;
				}
				case LineStatus.TransConfDialtone:
				case LineStatus.TransConfFailed:
				{
					ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("ampbacktoheld", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("amptransfer", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampconference", resourceManager);
					ccKey5.Text = LocalizationHelper.LoadString("amptrade", resourceManager);
					
					ccKey1.Enabled = call.CanHold;
					ccKey2.Enabled = true;
					ccKey3.Enabled = call.CanMakeConsultationCall;
					ccKey4.Enabled = call.CanMakeConsultationCall;
					ccKey5.Enabled = call.CanTrade;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = true;
					break;
				}
				case LineStatus.TransConfIdle:
				{ // Second tone heard
					ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("ampbacktoheld", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("ampreleaseme", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampjoin", resourceManager);
					ccKey5.Text = LocalizationHelper.LoadString("amptrade", resourceManager);
					
					ccKey1.Enabled = call.CanHold;
					ccKey2.Enabled = call.CanHangup;
					ccKey3.Enabled = call.CanTransfer;

					ccKey4.Enabled = call.CanConference;
					ccKey5.Enabled = call.CanTrade || call.CanTradeToCampedOn;

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = true;
					break;
				}
				case LineStatus.Conferenced:
				{
					ccKey1.Text = LocalizationHelper.LoadString("amphold", resourceManager);
					ccKey2.Text = LocalizationHelper.LoadString("amphangup", resourceManager);
					ccKey3.Text = LocalizationHelper.LoadString("amptransfer", resourceManager);
					ccKey4.Text = LocalizationHelper.LoadString("ampconference", resourceManager);
					ccKey5.Text = LocalizationHelper.LoadString("ampsplit", resourceManager);

					ccKey1.Enabled = call.CanHold;
					ccKey2.Enabled = call.CanHangup;
					// Transfer needs an unconsulted call. Conference also needs room for another
					// party below ConferencePartiesMax. Split is refused when the conference
					// involves this user's own softphone.
					ccKey3.Enabled = call.CanMakeConsultationCall && theCallData.StatusDetail != LineStatusDetail.CALL_CONSULTED;
					ccKey4.Enabled = call.CanMakeConsultationCall && (theCallData.Parties != null && theCallData.Parties.Length < ConferencePartiesMax);

					ccKey5.Enabled = call.CanSplit && !InSoftHardConference(theCallData);

					ccKey1.Visible = true;
					ccKey2.Visible = true;
					ccKey3.Visible = true;
					ccKey4.Visible = true;
					ccKey5.Visible = true;
					break;
				}
				default:
				{
					ccKey1.Enabled = false;
					ccKey2.Enabled = false;
					ccKey3.Enabled = false;
					ccKey4.Enabled = false;
					ccKey5.Enabled = false;
					break;
				}
			}
		}

		/// <summary>
		///  A softhard conference shouldn't allow split back; if a user is involved in a softhard
		///  ie: inside user A's phone and A's phone is involved in a cpn; then don't allow
		///  SPB on carrier 1.
		/// </summary>
		/// <param name="theCallData"></param>
		/// <returns></returns>
		private bool InSoftHardConference(ICallData theCallData)
		{
			// Applies only when the desk phone is the default device and a softphone exists. The
			// result is true if any party's number equals the extension of any active softphone
			// call. For example, a party numbered 4321 while the softphone has a call on extension
			// 4321 gives true.
			if(this.appSettingsSvc.DefaultDevice == SyriFen.Telephony.DeviceType.DeskPhone)
			{
				Device softPhone = YAApplication.SoftPhone;
				if(softPhone != null)
				{
					ICall[] calls = softPhone.GetActiveCalls();
					if(theCallData.Parties.Length > 0)
					{
						foreach (ICall currentCall in calls)
						{
							foreach (SyriFen.Telephony.Party p in theCallData.Parties)
							{
								if(p.Number==currentCall.Extension)
									return true;
							}
						}
					}
				}
			}
			return false;
		}

		private void UpdateCallInfo(ICallData theCallData)
		{
			// Attached: buttons, participants, state label and collaboration key are refreshed in
			// that order. Participants must come before the summary, which reads
			// activeCallParties. Detached: every key and label is blanked, and the conference
			// console is undocked.
			if (device != null)
			{
				UpdateCallControllButtons(theCallData);
				UpdateParticipantsInfo(theCallData, true);
				UpdateCallStateSummary(theCallData);

				UpdateCollabSection();
			}
			else
			{
				ccKey1.Text = "";	
				ccKey2.Text = "";
				ccKey3.Text = "";
				ccKey4.Text = "";
				ccKey5.Text = "";

				ccKey1.Enabled = false;
				ccKey2.Enabled = false;
				ccKey3.Enabled = false;
				ccKey4.Enabled = false;
				ccKey5.Enabled = false;

				ccKey1.Visible = false;
				ccKey2.Visible = false;
				ccKey3.Visible = false;
				ccKey4.Visible = false;
				ccKey5.Visible = false;

				noParticipantsLabel.Text = "0 " + LocalizationHelper.LoadString("participants", resourceManager);
				callStateLabel.Text = "";
				titleBar.Text = LocalizationHelper.LoadString("communication", resourceManager);

				collabKey1.Enabled = false;
				collabKey1.Visible = false;
				
				qcButton.Enabled = false;
				qcButton.Visible = false;

				qcConsoleButton.Enabled = false;
				qcConsoleButton.Visible = false;
				if(qcConsole != null)
				{
					IAttachable a = qcConsole;
					if(qcConsole.Visible)
						attachSite.Detach(a);
				}
				qcConsoleActivated = false;
			}

			Refresh();
		}

		/// <summary>
		/// Talking, conference and hold states append the duration. Failed states map their detail
		/// to a message. With no detail, an empty party list reads as dial tone and any parties as
		/// disconnected. Unlisted states clear the label.
		/// </summary>
		private void UpdateCallStateSummary(ICallData theCallData)
		{
			if(theCallData == null)
				return;

			string callStateString;
			switch(theCallData.Status)
			{
				case LineStatus.Connected:
				case LineStatus.TransConfIdle:
				{
					callStateString = LocalizationHelper.LoadString("talking", resourceManager) + " " + ComputeCallDuration(theCallData);
					break;
				}
				case LineStatus.Conferenced:
					callStateString = LocalizationHelper.LoadString("conference", resourceManager) + " " + ComputeCallDuration(theCallData);
					break;
				case LineStatus.Dialtone:
				case LineStatus.TransConfDialtone:
					callStateString = LocalizationHelper.LoadString("dialtone", resourceManager);
					break;
				case LineStatus.Ringback:
				case LineStatus.TransConfRingback:
					callStateString = LocalizationHelper.LoadString("ringing", resourceManager);
					break;
				case LineStatus.HoldLine:
					callStateString = LocalizationHelper.LoadString("heldby", resourceManager) + " "+ ComputeCallDuration(theCallData);
					break;
				case LineStatus.ConversationHold:
					callStateString = LocalizationHelper.LoadString("onhold", resourceManager) + " "+ ComputeCallDuration(theCallData);
					break;
				case LineStatus.Failed:
				case LineStatus.TransConfFailed:
					switch(theCallData.StatusDetail)
					{
						case LineStatusDetail.BUSY:
							callStateString = LocalizationHelper.LoadString("messengerbusy", resourceManager);
							break;
						case LineStatusDetail.INVALID_ADDRESS:
							callStateString = LocalizationHelper.LoadString("invalidnumber", resourceManager);
							break;
						case LineStatusDetail.NO_ANSWER:
							callStateString = LocalizationHelper.LoadString("noanswer", resourceManager);
							break;
						case LineStatusDetail.OUT_OF_SERVICE:
							callStateString = LocalizationHelper.LoadString("nodialtone", resourceManager);
							break;
						case LineStatusDetail.RING_TIMEOUT:
							callStateString = LocalizationHelper.LoadString("timeout", resourceManager);
							break;
						case LineStatusDetail.AC_FAIL:
							callStateString = LocalizationHelper.LoadString("invalidaccountcode", resourceManager);
							break;
						case LineStatusDetail.NONE:
							if(this.activeCallParties.Length == 0)
								callStateString = LocalizationHelper.LoadString("dialtone", resourceManager);
							else
								callStateString = LocalizationHelper.LoadString("disconnected", resourceManager);
							break;
						default:
							callStateString = "";
							break;
					}
					break;
				default:
					callStateString = "";
					break;
			}
			callStateLabel.Text = callStateString;
		}

		/// <summary>
		/// activeCallData must be non-null. For each party index, the contact is resolved again
		/// only when the party differs from the clone stored at the last resolve. The old callback
		/// is unsubscribed before the new request. Rows are rebuilt from each PartyInfo's Result,
		/// and surplus trailing rows are removed. The title joins the resolved names, for example
		/// "A; B", followed by the dash text and the communication text.
		/// </summary>
		private void UpdateParticipantsInfo(ICallData activeCallData, bool resolveParties)
		{
			if(disposed)
				return;
			activeCallParties = activeCallData.Parties;

			StringBuilder sb = new StringBuilder(96);
			for(int i = 0; i < activeCallParties.Length; i++)
			{
				PartyInfo partyInfo = partiesInfo.GetPartyInfo(i);
				if(resolveParties)
				{
					// The clone keeps a snapshot of the party, so a later change to the live party
					// object is still detected here.
					if(partyInfo.resolvedParty == null || !Object.Equals(partyInfo.resolvedParty, activeCallParties[i]))
					{
						contactResolverSvc.Unsubscribe(new ResolvedDelegate(partyInfo.OnContactResolved));
						partyInfo.resolvedParty = activeCallParties[i].Clone();
						partyInfo.Result = contactResolverSvc.ResolveParty(activeCallParties[i], new ResolvedDelegate(partyInfo.OnContactResolved));
					}
				}

				String richDisplayName = string.Empty;

				if (partyInfo.Result != null)
				{
					// Cached display fields are recomputed, so edited contact data shows even when
					// the contact is not resolved again.
					partyInfo.Result.ClearComputedFields();
					richDisplayName = partyInfo.Result.RichDisplayNameNumber;

					if(i > 0)
						sb.Append("; ");
					sb.Append(partyInfo.Result.DisplayName);
				}
				Image statusImage = (Image)statusIcons[activeCallParties[i].Status];
				RowData rowData = new RowData(new CommRowData(richDisplayName,
					statusImage, partyInfo.Result));
                
				if (partyInfo.Result != null)
					rowData.Label = partyInfo.Result.DisplayName;

				// Row i is appended when the list is exactly i rows long; otherwise the existing
				// row is replaced.
				if(listViewController.RowCount == i)
					listViewController.RowData.Add(rowData);
				else
					listViewController.RowData[i] = rowData;
			}

			listViewController.UpdateView();

			if(activeCallParties.Length > 0)
				sb.Append(LocalizationHelper.LoadString("dash", resourceManager));
			sb.Append(LocalizationHelper.LoadString("communication", resourceManager));
	
			String newTitle = sb.ToString();
			titleBar.Text = newTitle;
			this.Text = newTitle + LocalizationHelper.LoadString("dashyourassistant", resourceManager);

			if(activeCallParties.Length < listViewController.RowCount)
			{
				// Surplus rows are removed from the end, with their context menus disposed. For
				// example, 4 rows and 2 parties means two removals.
				for(int i=listViewController.RowCount - activeCallParties.Length; i>0; i--)
				{
					int lastIndex = listViewController.RowData.Count - 1;
					IRowControl rowControl = listViewContainer1.GetRowControl(listViewController.RowData[lastIndex] as IRowData);
					if(rowControl != null && rowControl.Control.ContextMenu != null)
					{
						// Destroy the context menu and all associated event handlers.
						rowControl.Control.ContextMenu.Dispose();
						rowControl.Control.ContextMenu = null;
					}
					listViewController.RowData.RemoveAt(lastIndex);
				}
				listViewController.UpdateView();
			}

			// The participant count is shown only in connected, held, conference, consult-idle or
			// disconnected states, with the singular word for exactly one; other states clear it.
			if(activeCallData.Status == LineStatus.HoldLine || activeCallData.Status == LineStatus.ConversationHold || 
				activeCallData.Status == LineStatus.Connected || activeCallData.Status == LineStatus.TransConfIdle ||
				activeCallData.Status == LineStatus.Conferenced || activeCallData.Status == LineStatus.Disconnected)
			{
				if(activeCallParties.Length == 1)
					noParticipantsLabel.Text = activeCallParties.Length + " " + LocalizationHelper.LoadString("participant", resourceManager);
				else
					noParticipantsLabel.Text = activeCallParties.Length + " " + LocalizationHelper.LoadString("participants", resourceManager);
			}
			else
				noParticipantsLabel.Text = "";
		}

		private void UpdateCallDuration()
		{
			if(call != null)
			{
				// Reads the call's current data, not the cached field, so the duration reflects
				// the live call.
				UpdateCallStateSummary(call.CallData);
				callStateLabel.Refresh();
			}
		}

		/// <summary>
		/// The Transfer button is enabled only when the call has fewer than two parties. isTrans is
		/// set so that closing the form starts a transfer rather than a conference.
		/// </summary>
		private void TransInit()
		{
			TransConfPhoneEntryForm phoneEntryForm = new TransConfPhoneEntryForm();
			phoneEntryForm.StoreKey = "DialedNumbers";
			phoneEntryForm.HelpString = "Transfer.html";
			phoneEntryForm.Caption = LocalizationHelper.LoadString("transfer", resourceManager);
			phoneEntryForm.TranConfButtonText = LocalizationHelper.LoadString("transferbuttonlabel", resourceManager);
			
			phoneEntryForm.Location = new Point(Location.X + (Size.Width/2 - phoneEntryForm.Size.Width/2), Location.Y + (Size.Height/2 - phoneEntryForm.Size.Height/2));
			if(call != null && call.CallData != null && call.CallData.Parties != null)
			{
				// bool if state == talking user has to hit consult first
				phoneEntryForm.TransConfButtonStatus = call.CallData.Parties.Length < 2;
			}

			phoneEntryForm.PhoneEntryClosed += new PhoneEntryClosedEventHandler(OnTransConfPhoneEntryFormClosed);
			modalDialog = phoneEntryForm;
			isTrans = true;
			phoneEntryForm.Show();
		}

		/// <summary>
		/// Same form as TransInit, labelled for conference, with isTrans false so that closing it
		/// starts a ConferenceMaker.
		/// </summary>
		private void ConfInit()
		{
			TransConfPhoneEntryForm phoneEntryForm = new TransConfPhoneEntryForm();
			phoneEntryForm.StoreKey = "DialedNumbers";
			phoneEntryForm.HelpString = "Conference.html";
			phoneEntryForm.Caption = LocalizationHelper.LoadString("conference", resourceManager);
			phoneEntryForm.TranConfButtonText = LocalizationHelper.LoadString("conference", resourceManager);
			phoneEntryForm.Location = new Point(Location.X + (Size.Width/2 - phoneEntryForm.Size.Width/2), Location.Y + (Size.Height/2 - phoneEntryForm.Size.Height/2));
			phoneEntryForm.PhoneEntryClosed += new PhoneEntryClosedEventHandler(OnTransConfPhoneEntryFormClosed);
			isTrans  = false;
			modalDialog = phoneEntryForm;
			phoneEntryForm.Show();
		}

		private void OnTransConfPhoneEntryFormClosed(Object sender, PhoneEntryClosedEventArgs arg)
		{
			PhoneEntryBaseForm thisForm = sender as PhoneEntryBaseForm;
			if (thisForm != null)
				thisForm.PhoneEntryClosed -= new PhoneEntryClosedEventHandler(OnTransConfPhoneEntryFormClosed);
			// The form is disposed and undimming happens before the result is acted on. Consult
			// stores the number and starts a consultation call; the number is used again at the
			// next TransConfDialtone. The TransConf button runs a transfer or a conference
			// depending on isTrans.
			modalDialog.Dispose();
			modalDialog = null;
			sideBar.Dimmed = false;

			if(arg is TransConfPhoneEntryClosedEventArgs)
			{
				TransConfPhoneEntryClosedEventArgs transConfPhoneEntryClosedEventArgs = (TransConfPhoneEntryClosedEventArgs)arg;
				if(transConfPhoneEntryClosedEventArgs.ButtonId == TransConfPhoneEntryForm.ButtonID.Consult)
				{
					this.transConfNumber = transConfPhoneEntryClosedEventArgs.InputText;
					call.TransConfInit(this.transConfNumber);
				}
				else if(transConfPhoneEntryClosedEventArgs.ButtonId == TransConfPhoneEntryForm.ButtonID.TransConf)
				{
					if(isTrans)
					{
						TransferMaker transferMaker = new TransferMaker(call, transConfPhoneEntryClosedEventArgs.InputText);
						transferMaker.Completed += new System.EventHandler(OnTransferMakerComplete);
						transferMaker.Start();
					}
					else
					{
						ConferenceMaker conferenceMaker = new ConferenceMaker(call, transConfPhoneEntryClosedEventArgs.InputText);
						conferenceMaker.Completed += new System.EventHandler(OnConferenceMakerComplete);
						conferenceMaker.Start();
					}
				}
			}
		}

		private void OnForwardPhoneEntryFormClosed(Object sender, PhoneEntryClosedEventArgs args)
		{
			sideBar.Dimmed = false;
			PhoneEntryBaseForm thisForm = sender as PhoneEntryBaseForm;
			if(thisForm != null)
				thisForm.PhoneEntryClosed -= new PhoneEntryClosedEventHandler(OnForwardPhoneEntryFormClosed);
			// Redirects only when the form closed with OK; any other result just disposes the
			// form.
			if (modalDialog.DialogResult == DialogResult.OK)
				call.Redirect(args.InputText);
			modalDialog.Dispose();
			modalDialog = null;
		}

		private void OnContactNumberChooserDialogClosed(Object sender, IContact contact, SyriFen.Contacts.IPhone phone)
		{
			ContactNumberChooserDialog ncDialog = sender as ContactNumberChooserDialog;
			if (ncDialog != null)
				ncDialog.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnContactNumberChooserDialogClosed);
			// A null phone means the chooser was cancelled. Otherwise, when PrepareToDial returns
			// true, the user may edit the number before DoDial adds the party.
			this.modalDialog = null;
			this.sideBar.Dimmed = false;

			if (phone != null)
			{
				if (call.CanMakeConsultationCall)
				{
					string edit;
					SyriFen.YA3.IDialHandler handler;
					if (dialservice.PrepareToDial(contact, phone, out handler))
					{
						edit = dialservice.ShowEditPhoneDialog(handler.EditedNumber);
						handler.EditedNumber = edit;
					}
					this.DoDial(handler);
				}
			}
		}

		private static void OnTransferMakerComplete(object sender, System.EventArgs e)
		{
			TransferMaker transferMaker = (TransferMaker)sender;
			// The static handler unsubscribes itself from the maker that raised Completed and does
			// nothing else.
			transferMaker.Completed -= new System.EventHandler(OnTransferMakerComplete);
		}

		private void OnAppSettingsSvcChanged(object sender, AppSettingsChangedEventArgs args)
		{
			// A settings change redraws the participant rows from the cached call data without
			// resolving contacts again.
			UpdateParticipantsInfo(callData, false);
		}

		#endregion

		/// <summary>
		/// Each required service is looked up by its type's full name, and a missing one aborts
		/// construction with ApplicationException. The settings subscription is made here, and
		/// Dispose removes it.
		/// </summary>
		private void InitializeServices()
		{
			appSettingsSvc = (AppSettingsService) App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			if (appSettingsSvc == null)
				throw new ApplicationException("Cannot find " + typeof(AppSettingsService).FullName + " service.");
			appSettingsSvc.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsSvcChanged);

			contactService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
			if (contactService == null)
				throw new ApplicationException("Cannot find " + typeof(ContactsService).FullName + " service.");

			contactResolverSvc = (ContactResolverService) App.ServiceRegistry.Lookup(typeof(ContactResolverService).FullName);
			if (contactResolverSvc == null)
				throw new ApplicationException("Cannot find " + typeof(ContactResolverService).FullName + " service.");

			appearanceService = (AppearanceService)App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName);
			if (appearanceService == null)
				throw new ApplicationException("Cannot find " + typeof(AppearanceService).FullName + " service.");

			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			if (offlineService == null)
				throw new ApplicationException("Cannnot find " + typeof(OfflineService).FullName + " service.");
			
			collabSvcProxy = (CollaborationServiceProxy)App.ServiceRegistry.Lookup(typeof(CollaborationServiceProxy).FullName);
			if(collabSvcProxy == null)
				throw new ApplicationException("Cannnot find " + typeof(CollaborationServiceProxy).FullName + " service.");

			WiredRedClientService wiredRedClient = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
			if(wiredRedClient == null)
				throw new ApplicationException("Cannnot find " + typeof(WiredRedClientService).FullName + " service.");
			this.wiredRedService = wiredRedClient.WiredRedService;

			actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionListService == null)
				throw new ApplicationException("Cannot find " + typeof(ActionListService).FullName + " service.");
		}

		/// <summary>
		/// Only UpdateContact operations are handled. For each changed ID, every row whose selected
		/// contact has that ID triggers a participant refresh without resolving again, plus a
		/// repopulation of every party's context menu.
		/// </summary>
		protected virtual void HandlePimChange(object sender, PIMChangedEventArgs args)
		{
			// If one of our resolved contacts was changed, we need to re-resolve it.
			// Otherwise the communications window will be left displaying outdated data.
			for(int i = 0; i < args.IDs.Length; ++i)
			{
				int id = args.IDs[i];
				if(args.Operation == SyriFen.Contacts.Operation.UpdateContact)
				{
					for(int j = 0; j < listViewController.RowData.Count; ++j)
					{
						RowData rowdata = listViewController.RowData[j] as RowData;
						if(rowdata != null)
						{
							CommRowData crowdata = rowdata.Data as CommRowData;
							if(crowdata != null)
							{
								Result result = crowdata.ResolvedContact;
								if(result != null && result.SelectedContact != null)
								{
									if(result.SelectedContact.ID == id)
									{
										// Found a contact that's been updated, need to re-resolve it.
										UpdateParticipantsInfo(callData, false);
									
										// Update contextmenus as well so we get up-to-date contactinfo.
										for(int k = 0; k < activeCallParties.Length; ++k)
										{
											partiesInfo.GetPartyInfo(k).UpdateParticipantContextMenu();
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private void contactService_PIMChanged(object sender, PIMChangedEventArgs args)
		{
			// Events are dropped until the list control has a handle. Invoke then runs
			// HandlePimChange on the control's thread and waits for it to finish.
			if(this.listViewContainer1 != null && listViewContainer1.Control != null && listViewContainer1.Control.IsHandleCreated)
			{
				SyriFen.Contacts.PIMChangedEventHandler d = new SyriFen.Contacts.PIMChangedEventHandler(HandlePimChange);
				listViewContainer1.Control.Invoke(d, new object[] { sender, args });
			}
		}

		#region designer
		private static void OnConferenceMakerComplete(object sender, System.EventArgs e)
		{
			ConferenceMaker conferenceMaker = (ConferenceMaker)sender;
			conferenceMaker.Completed -= new System.EventHandler(OnConferenceMakerComplete);
		}

		private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(null == device) 
			{
				return;
			}

			// The drag payload is read before the capacity check, so dragContact and dragEntry
			// reflect the latest drop even when it is refused.
			ArrayList numbers = DragTools.NumbersFromDragEventArgs(e);
			dragContact = DragTools.ContactFromDragEventArgs(e);
			dragEntry = DragTools.CallLogEntryFromDragEventArgs(e);

			if (!CanJoinMoreParties(call))
				return;

			// Exit if there are no numbers.
			if(numbers.Count == 0)
				return;

			if (call.CanMakeConsultationCall)
			{
				// An open dialog is closed before a dropped number is dialled.
				if(this.modalDialog != null)
				{
					modalDialog.Close();
					this.modalDialog = null;
					sideBar.Dimmed = false;
				}

				// Several numbers open the chooser dialog. A single number is prepared from the
				// call log entry if the drag carried one, otherwise from the contact. The user may
				// edit the number before it is dialled.
				if(numbers.Count > 1)
				{
					ContactNumberChooserDialog d = new ContactNumberChooserDialog(numbers, dragContact);
					d.DialogClosed += new ContactNumberChooserDialog.DialogClosedHandler(OnContactNumberChooserDialogClosed);
					this.modalDialog = d;
					d.Show();
				}
				else
				{
					IDialHandler handler;
					bool result;
					if (dragEntry != null)
					{
						result = dialservice.PrepareToDial(dragEntry, out handler);
					}
					else
					{
						result = dialservice.PrepareToDial(dragContact, (SyriFen.Contacts.IPhone)numbers[0], out handler);
					}

					if (result)
					{
						string edit = dialservice.ShowEditPhoneDialog(handler.EditedNumber);
						handler.EditedNumber = edit;
					}

					this.DoDial(handler);
				}
			}
		}

		private void DoDial(IDialHandler handler)
		{
			// Adds the number to the call as a conference party through a ConferenceMaker, records
			// the edit with the dial service, and brings this window forward.
			ConferenceMaker cm = new ConferenceMaker(call, handler.EditedNumber, false);
			cm.Completed += new System.EventHandler(OnConferenceMakerComplete);
			cm.Start();
			this.dialservice.RememberEdit(handler, call);
			Activate();
		}
		#endregion

		private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(null == device) 
			{
				return;
			}

			ArrayList numbers = DragTools.NumbersFromDragEventArgs(e);

			// A drop is offered only for drags carrying numbers, while consultation is possible
			// and there is room for another party. An AllowedEffect of exactly Link gets Link; any
			// other allowed effect gets Copy.
			if (numbers.Count > 0 && call.CanMakeConsultationCall && CanJoinMoreParties(call))
			{
				if (e.AllowedEffect == System.Windows.Forms.DragDropEffects.Link)
					e.Effect = System.Windows.Forms.DragDropEffects.Link;
				else
					e.Effect = System.Windows.Forms.DragDropEffects.Copy;
			}
			else
				e.Effect = System.Windows.Forms.DragDropEffects.None;
		}

		/// <summary>
		/// Searches corporate contacts by this phone number and keeps only those that have a
		/// collaboration contact.
		/// </summary>
		private IContact[] GetCollaborationCorporateContact(string number)
		{
			IContactFilter filter = new ContactFilter();
			filter.Contact.ContactType = ContactType.Corporate;
			filter.Contact.Phones = new SyriFen.Contacts.IPhone[]{new Phone("", number)};

			IContact[] contacts = contactService.GetContacts(filter);

			ArrayList validContacts = new ArrayList();

			foreach (IContact contact in contacts)
			{
				if (CollaborationTools.GetCollaborationContact(contact) != null)
					validContacts.Add(contact);
			}
			return (IContact[])validContacts.ToArray(typeof(IContact));
		}

		/// <summary>
		/// Only corporate contacts are looked at. The default messenger of the matching presence
		/// provider is tried first, then each of the contact's messengers in order. The first
		/// presence contact found has its display name set from the display settings and is
		/// returned.
		/// </summary>
		private IWiredRedContact GetWiredRedContact(IContact contact)
		{
			// we should only be looking at the other party
			// they are the first contacts (not personals)

			if (contact != null && contact.ContactType == ContactType.Corporate)
			{
				
				ContactDisplaySettingsService cdSvc = (ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
				if (contact.GetDefaultMessenger(PresenceProvider.WiredRed) != null)
				{
					IWiredRedContact defaultWrc = 
						this.wiredRedService.GetContactByLoginName(contact.GetDefaultMessenger(PresenceProvider.WiredRed).LoginName) as IWiredRedContact;				
					if (defaultWrc != null)
					{
						defaultWrc.DisplayName = cdSvc.DisplayName(contact);
						return defaultWrc;
					}
				}				
				
				foreach (IPresenceContact aDest in contact.Messengers)
				{
					if (aDest.PresenceProvider == PresenceProvider.WiredRed)
					{
						IWiredRedContact wc = this.wiredRedService.GetContactByLoginName(aDest.LoginName) as IWiredRedContact;
						if (wc != null)
						{
                            wc.DisplayName = cdSvc.DisplayName(contact);
							return wc;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Unresolved parties are skipped, and any party with several matches makes the whole
		/// result empty. A corporate contact qualifies directly; otherwise corporate contacts with
		/// the party's number are looked up. Only contacts whose presence contact is online are
		/// returned.
		/// </summary>
		private IContact[] GetCollableContacts()
		{
			if (call == null || call.CallData == null || call.CallData.Parties == null || partiesInfo == null)
				return new IContact[0];

			int i;

			int partyCount = call.CallData.Parties.Length;
			ArrayList possibleParticipants = new ArrayList(partyCount);
			// for each participant, get a list of contacts
			// if there is more than one possible participant,
			// then we cannot use the collaboration display
			for (i = 0; i < partyCount; i++)
			{
				Result result = partiesInfo.GetPartyInfo(i).Result;

				// if the result is null, the reverse lookup is not complete
				if (result == null)
					continue;

				// if more than one contact match this number, we cannot do collab
				if (partiesInfo.GetPartyInfo(i).Result.MultipleMatches) 
					return new IContact[0]; // need to return a non-null value or we'll skip ALL resolution for collab chat.
				
				// get the contact (we'll take the first match anyway)
				IContact contact = result.SelectedContact;
							
				// if we don't have any matching contacts, do nothing
				if (contact != null)
				{
					// it's a corporate contact
					// so we know we have a match
					if (contact.ContactType == ContactType.Corporate)
					{
						if(CollaborationTools.GetCollaborationContact(contact) != null)
						{
							IWiredRedContact possibleWiredRedContact = GetWiredRedContact(contact);
							if (possibleWiredRedContact != null && possibleWiredRedContact.IsOnline)
							{
								possibleParticipants.Add(contact);
							}
						}
					}
					else // get a list of contacts with this number
					{
						IContact[] possibleContacts = 
							this.GetCollaborationCorporateContact(result.Number);
						if (possibleContacts != null && possibleContacts.Length > 0)
						{
							for (int j = 0; j < possibleContacts.Length; j++)
							{
								IWiredRedContact possibleWiredRedContact = GetWiredRedContact(possibleContacts[j]);
								if (possibleWiredRedContact != null && possibleWiredRedContact.IsOnline)
								{
									possibleParticipants.Add(possibleContacts[j]);
								}
							}
						}
					}
				}
			} // end participant enumerator

			return (IContact[])possibleParticipants.ToArray(typeof(IContact));
		}

		/// <summary>
		/// The key is disabled and the 10 s timer started before the action runs. When the timer
		/// fires, UpdateCollabSection decides again whether to enable it.
		/// </summary>
		private void OnCollabKey1Click(object sender, System.EventArgs e)
		{
			if(call.CallData == null)
				return;

			IContact[] possibleContacts = this.GetCollableContacts();
			
			if (possibleContacts != null && possibleContacts.Length > 0) 
			{
				CollaborationSettings settings = CollaborationSettingsFactory.CreateDefaultCollaborationSettings(
					this.appSettingsSvc.CollabUserName, string.Empty, string.Empty, false);

				collabKey1.Enabled = false;
				collabTimer.Start();

				actionListService.ExecuteAction("StartCollaboration", this, new object[] { 
					settings, possibleContacts, true, null});
			}
		}

		/// <summary>
		/// The key stays enabled only while a feature allows collaboration or video and at least
		/// one party resolves to an online collaboration contact.
		/// </summary>
		private void UpdateCollabSection()
		{
			//Update the collab button state
			//We'll only allow the button to create the collab chat if we have a call appearance
			//and there's a resolved contact, a contact can collab, and the contact is
			//on our presence.

			if(call == null || call.CallData == null)
				return;

			if (!App.FeatureTable[(int)YAFeature.Collab].Enabled && !App.FeatureTable[(int)YAFeature.Video].Enabled)
			{
				collabKey1.Enabled = false;
				return;
			}

			IContact[] possibleContacts = this.GetCollableContacts();
				
			// Using possibleContacts.length as a surrogate for enabling... Ugly, but it'll work.
			collabKey1.Enabled = (possibleContacts != null && possibleContacts.Length > 0);
		}

		private void OnCollabTimerTick(object sender, System.EventArgs e)
		{
			if(disposed)
				return;
			// The timer is stopped first, so this tick runs once per Start.
			collabTimer.Stop();

			this.UpdateCollabSection();
		}

		#region Keyboard Shortcut Commands

		/// <summary>
		/// Each accelerator reads call.CallData.Status, so a call must be attached, and then
		/// forwards to the key handler that owns the action. This one forwards the four consult
		/// states to the second key, whose default case hangs up.
		/// </summary>
		[Accelerate]
		public void CommWindowBackToHeld()
		{
			// Only for consults
			switch(call.CallData.Status)
			{
				case LineStatus.TransConfIdle:
				case LineStatus.TransConfDialtone:
				case LineStatus.TransConfRingback:
				case LineStatus.TransConfFailed:
					this.OnCCKey2Click(null, System.EventArgs.Empty);
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Forwards these states to the fourth key. That handler then acts only when talking or in
		/// TransConfIdle.
		/// </summary>
		[Accelerate]
		public void CommWindowConference()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				case LineStatus.Dialtone:
				case LineStatus.Disconnected:
				case LineStatus.Failed:
				case LineStatus.HoldLine:
				case LineStatus.ConversationHold:
				case LineStatus.Ringback:
				case LineStatus.TransConfDialtone:
				case LineStatus.TransConfFailed:
					this.OnCCKey4Click(null, System.EventArgs.Empty);
					break;
			}
		}

		[Accelerate]
		public void CommWindowHangUp()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				case LineStatus.Dialtone:
				case LineStatus.Disconnected:
				case LineStatus.Failed:
				case LineStatus.HoldLine:
				case LineStatus.ConversationHold:
				case LineStatus.Ringback:
					this.OnCCKey2Click(null, System.EventArgs.Empty);
					break;
			}
		}

		[Accelerate]
		public void CommWindowHold()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				case LineStatus.Dialtone:
				case LineStatus.Disconnected:
				case LineStatus.Failed:
				case LineStatus.HoldLine:
				case LineStatus.Ringback:
				case LineStatus.TransConfIdle:
				case LineStatus.TransConfDialtone:
				case LineStatus.TransConfRingback:
				case LineStatus.TransConfFailed:
					this.OnCCKey1Click(null, System.EventArgs.Empty);
					break;
			}
		}

		[Accelerate]
		public void CommWindowJoin()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.TransConfIdle:
				case LineStatus.TransConfRingback:
					this.OnCCKey4Click(null, System.EventArgs.Empty);
					break;
			}
		}

		[Accelerate]
		public void CommWindowReleaseMe()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.TransConfIdle:
				case LineStatus.TransConfRingback:
					this.OnCCKey3Click(null, System.EventArgs.Empty);
					break;
			}
		}

		[Accelerate]
		public void CommWindowRetrieveHeld()
		{
			LineStatus status = call.CallData.Status;
			if(status != LineStatus.ConversationHold)
			{
				return;
			}

			this.OnCCKey1Click(null, System.EventArgs.Empty);
		}

		[Accelerate]
		public void CommWindowSplit()
		{
			LineStatus status = call.CallData.Status;
			if(status != LineStatus.Conferenced)
			{
				return;
			}

			this.OnCCKey5Click(null, System.EventArgs.Empty);
		}

		[Accelerate]
		public void CommWindowStartConference()
		{
			// Follows the collaboration key's enabled state, so the shortcut works only when the
			// button does.
			if(this.collabKey1.Enabled) 
			{
				this.OnCollabKey1Click(null, System.EventArgs.Empty);
			}
		}

		[Accelerate]
		public void CommWindowTrade()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.TransConfIdle:
				case LineStatus.TransConfDialtone:
				case LineStatus.TransConfRingback:
				case LineStatus.TransConfFailed:
					this.OnCCKey5Click(null, System.EventArgs.Empty);
					break;
			}
		}

		[Accelerate]
		public void CommWindowTransfer()
		{
			switch(call.CallData.Status)
			{
				case LineStatus.Connected:
				case LineStatus.Conferenced:
				case LineStatus.Dialtone:
				case LineStatus.Disconnected:
				case LineStatus.Failed:
				case LineStatus.HoldLine:
				case LineStatus.ConversationHold:
				case LineStatus.Ringback:
				case LineStatus.TransConfDialtone:
				case LineStatus.TransConfFailed:
					this.OnCCKey3Click(null, System.EventArgs.Empty);
					break;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Normal form key handling runs first; the accelerator table gets the key only if that
			// did not consume it.
			return base.ProcessCmdKey(ref msg, keyData) || Accelerator.ProcessCommandKey(this, ref msg, keyData);
		}

		/// <summary>
		/// Routes incoming keyboard messages to the context. This method
		/// allows a parent window to easily forward keyboard events for proper
		/// processing when it is knowable where the message is intended for.
		/// </summary>
		/// <param name="msg">Windows message structure</param>
		/// <param name="keyData">The key object</param>
		/// <returns>True if the command was processed, false if it was not.</returns>
		public bool RouteCommandKey(ref Message msg, Keys keyData)
		{
			// Forwards to ProcessCmdKey, so a routed key goes through the same accelerator table.
			return ProcessCmdKey(ref msg, keyData);
		}

		#endregion

		/// <summary>
		/// Per-party state: the resolution Result, a clone of the party as it was when resolved,
		/// and the context menu captured at the last popup. Setting Result repopulates that menu.
		/// </summary>
		private class PartyInfo
		{
			public Result result;
			internal Party resolvedParty;
			private ParticipantContextMenu participantContextMenu;
			private readonly CommunicationWindow commWindow;

			/// <summary> Gets or sets the contact associated with this party </summary>
			public Result Result
			{
				get { return result; }
				set
				{
					result = value;
					UpdateParticipantContextMenu();
				}
			}

			public PartyInfo(CommunicationWindow commWindow)
			{
				this.commWindow = commWindow;
				resolvedParty = null;
			}

			/// <summary>
			/// The menu is captured here so that later Result changes can repopulate it. With
			/// several matches, the menu is emptied and the contact chooser opens instead.
			/// </summary>
			public void OnContextMenuPopup(ContextMenu contextMenu)
			{
				participantContextMenu = contextMenu as ParticipantContextMenu;
				if (participantContextMenu == null)
					return;

				if (Result != null && Result.MultipleMatches) // List contact choices...
				{
					participantContextMenu.MenuItems.Clear();
					Result.ShowContactChooserDialog();
				}
				else
				{
					UpdateParticipantContextMenu();
				}
			}

			/// <summary>
			/// Acts only on a single left click released inside the row. Several matches open the
			/// chooser; otherwise the contact's details are shown.
			/// </summary>
			public void OnParticipantMouseUp(object sender, MouseEventArgs e)
			{
				Control control = sender as Control;
				if(e.Button==System.Windows.Forms.MouseButtons.Left && e.Clicks==1 && control != null && control.ClientRectangle.Contains(e.X, e.Y))
				{
					if (Result != null)
					{
						if (Result.MultipleMatches) // List contact choices...
						{
							Result.ShowContactChooserDialog();
						}
						else
						{
							ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
							actionListService.ExecuteAction("ShowContactDetails", this, new object[] { Result });
						}
					}
				}
			}

			public void OnContactResolved(Result r)
			{
				// Resolution can complete off the UI thread, so the result is passed to the main
				// UI thread.
				App.MainUIThread.Execute(new ResolvedDelegate(OnContactResolvedImpl), new object[] { r });
			}

			/// <summary>
			/// The result is stored even when the window is disposed. The window is redrawn only
			/// while it is alive and has call data.
			/// </summary>
			public void OnContactResolvedImpl(Result r)
			{
				Result = r;
				if (commWindow != null && !commWindow.disposed && commWindow.callData != null)
				{
					commWindow.UpdateParticipantsInfo(commWindow.callData, false);
					commWindow.UpdateCollabSection();
					commWindow.Refresh();
				}
			}

			public void UpdateParticipantContextMenu()
			{
				// Does nothing until a popup has supplied the context menu.
				if(this.participantContextMenu != null)
					this.participantContextMenu.Populate(commWindow, commWindow.appSettingsSvc, Result);
			}
		}

		/// <summary>
		/// Grows a list of PartyInfo on demand so that any index can be asked for.
		/// </summary>
		private class Parties
		{
			public Parties(CommunicationWindow commWindow)
			{
				this.commWindow = commWindow;
			}

			public PartyInfo GetPartyInfo(int idx)
			{
				// k is the number of entries missing up to idx. With 2 entries and idx 4, k is 3,
				// so three are added and index 4 is returned. When k is zero or negative, nothing
				// is added.
				int k = idx - parties.Count + 1;
				while (k-- > 0)
				{
					parties.Add(new PartyInfo(commWindow));
				}
				return parties[idx] as PartyInfo;
			}
				
			/// <summary>
			/// Each entry's resolution callback is unsubscribed before the list is emptied.
			/// </summary>
			public void Dispose()
			{
				foreach (PartyInfo p in parties)
				{
					commWindow.contactResolverSvc.Unsubscribe(new ResolvedDelegate(p.OnContactResolved));
				}
				parties.Clear();
			}

			private readonly CommunicationWindow commWindow;
			private readonly IList parties = new ArrayList(8);
		}

		#region designer
		/// <summary>
		/// Stores a location as two integers. The deserializing constructor leaves (0,0) when
		/// either value is missing.
		/// </summary>
		[Serializable, Obsolete]
		private class PersistableState : ISerializable
		{
			public PersistableState()
			{
				Location = new Point(0, 0);
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("LocationX", Location.X);
				info.AddValue("LocationY", Location.Y);
			}

			protected PersistableState(SerializationInfo info, StreamingContext context)
			{
				try
				{
					int x = info.GetInt32("LocationX");
					int y = info.GetInt32("LocationY");
					Location = new Point(x, y);
				}
				catch(SerializationException)
				{
				}
			}

			public Point Location;
		}

		/// <summary>
		/// Stores a single width. A missing value during deserialization leaves the width at 0.
		/// </summary>
		[Serializable, Obsolete]
		private class CommunicationWindowSettings : ISerializable
		{
			public CommunicationWindowSettings()
			{
				this.Width = 0;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("Width", Width);
			}

			protected CommunicationWindowSettings(SerializationInfo info, StreamingContext context)
			{
				try
				{
					int x = info.GetInt32("Width");
					this.Width = x;
				}
				catch(SerializationException)
				{
				}
			}

			public int Width;
		}
		#endregion
	}
}
