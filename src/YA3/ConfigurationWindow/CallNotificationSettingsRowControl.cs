/*
 * Shows and edits one line's call notification settings as a row of a list view: a label for the
 * line, check boxes for the KM, phone, answer and dial popups, and a ringtone drop-down with play
 * and stop buttons. UpdateControl loads the row's values from a CallNotificationSettingsRowData.
 * Each user change is written straight back into that object's settings, and then
 * CallNotificationSettingsRowDataChanged is raised. Layout is computed in code from fixed 60-pixel
 * columns. Two static flags shared by every row decide whether the KM column is shown and whether
 * it is enabled, and one static ringtone manager dialog is shared by all rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.ElderixSoftphone;
using Ringtone = SyriFen.Framework.Ringtone;

namespace SyriFen.YA3.ConfigurationWindow
{
	/// <summary>
	/// Row of the call notification settings list for a single line.
	/// </summary>
	public class CallNotificationSettingsRowControl : UserControl, SyriFen.Controls.ListViewControl.IRowControl
	{
	    #region Constants

        /// <summary>
        /// Signature of the change event that is raised after any setting of this row has been
        /// written back.
        /// </summary>
        public delegate void CallNotificationSettingsRowDataEventHandler(object sender, CallNotificationSettingsRowDataChangedEventArgs e);

        /// <summary>
        /// Width in pixels of the label column and of each check box column; DrawLayout and OnPaint
        /// both step by it, so changing it moves the controls and the separators together.
        /// </summary>
        public const int ColumnWidth = 60;

	    #endregion

	    #region Member Fields

	    /// <summary>
	    /// Shared by all rows; while it is false, the KM check box is disabled and shown unchecked
	    /// even if the stored setting is on.
	    /// </summary>
	    private static bool globalKmPopup = false; // Indicate whether KM popup is globally turned ON
        /// <summary>
        /// Shared by all rows; decides both whether the KM check box gets a column in the layout
        /// and whether its separator is painted.
        /// </summary>
        private static bool kmVisible = true; // Indicates whether the KM column is visible

        private ComboBoxControl ringtonesDropDownList;
		private PlaybackButton playButton;
		private PlaybackButton stopButton;
	    /// <summary>
	    /// The row being shown and edited; null hides the controls. The check box and ringtone
	    /// handlers write into it directly.
	    /// </summary>
	    private CallNotificationSettingsRowData data;
	    private CheckBoxControl dialCheckBox;
	    private CheckBoxControl answerCheckBox;
	    private CheckBoxControl phoneCheckBox;
	    private CheckBoxControl kmCheckBox;
        private FlatLabel lineLabel;
        private MirrorablePanel mirroredPanel;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components;

        /// <summary>
        /// One dialog shared by all rows, created on demand when the last drop-down entry is
        /// picked.
        /// </summary>
        private static ManageRingtones manageRingtonesDialog;

	    #endregion

	    #region Static Members

	    /// <summary>
	    /// Takes effect on each row at its next UpdateControl, which sets the KM check box's
	    /// enabled and checked state from this flag.
	    /// </summary>
	    public static void SetGlobalKmPopupEnabled(bool enabled)
	    {
	        globalKmPopup = enabled;
	    }

        /// <summary>
        /// Read at the next UpdateControl, layout or paint, so rows already shown keep their old
        /// layout until one of these runs.
        /// </summary>
        public static void SetKmVisible(bool visible)
        {
            kmVisible = visible;
        }

	    #endregion

	    #region Constructors

        /// <summary>
        /// With no data the row hides its controls, and the answer and dial boxes stay enabled.
        /// </summary>
        public CallNotificationSettingsRowControl()
		{
			// This call is required by the Windows.Forms Designer.
            this.Initialize(false);
            this.TabStop = false;
		}

        /// <summary>
        /// The row data keeps references to the given settings and ringtone list, so edits in this
        /// row change the caller's settings object.
        /// </summary>
        public CallNotificationSettingsRowControl(CallNotificationSettings settings, List<Ringtone> ringtones)
        {
            this.data = new CallNotificationSettingsRowData(settings, ringtones);
            this.Initialize(this.data.Settings.ScreenPopInfo.IsSoftphone);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                // AppColors.Changed is static and holds a reference to this row, so the handler
                // must be removed here or the disposed row would stay reachable and keep being
                // called.
                AppColors.Changed -= this.OnAppearanceChanged;
			}
			base.Dispose( disposing );
		}

	    /// <summary>
	    /// Only the drop-down color is set here; the row's own back color is read from AppColors on
	    /// every paint.
	    /// </summary>
	    private void OnAppearanceChanged()
	    {
            this.ringtonesDropDownList.BackColor = AppColors.FlatControl.Basis.Color;
	    }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CallNotificationSettingsRowControl));
            this.mirroredPanel = new MirrorablePanel();
            this.stopButton = new PlaybackButton();
            this.playButton = new PlaybackButton();
            this.ringtonesDropDownList = new ComboBoxControl();
            this.kmCheckBox = new CheckBoxControl();
            this.phoneCheckBox = new CheckBoxControl();
            this.answerCheckBox = new CheckBoxControl();
            this.dialCheckBox = new CheckBoxControl();
            this.lineLabel = new FlatLabel();
            this.mirroredPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mirroredPanel
            // 
            resources.ApplyResources(this.mirroredPanel, "mirroredPanel");
            this.mirroredPanel.Controls.Add(this.stopButton);
            this.mirroredPanel.Controls.Add(this.playButton);
            this.mirroredPanel.Controls.Add(this.ringtonesDropDownList);
            this.mirroredPanel.Controls.Add(this.kmCheckBox);
            this.mirroredPanel.Controls.Add(this.phoneCheckBox);
            this.mirroredPanel.Controls.Add(this.answerCheckBox);
            this.mirroredPanel.Controls.Add(this.dialCheckBox);
            this.mirroredPanel.Controls.Add(this.lineLabel);
            this.mirroredPanel.Name = "mirroredPanel";
            // 
            // stopButton
            // 
            resources.ApplyResources(this.stopButton, "stopButton");
            this.stopButton.ButtonType = PlaybackButton.Type.Stop;
            this.stopButton.Dimmed = false;
            this.stopButton.Name = "stopButton";
            this.stopButton.Click += new EventHandler(this.OnStopButtonClick);
            // 
            // playButton
            // 
            resources.ApplyResources(this.playButton, "playButton");
            this.playButton.ButtonType = PlaybackButton.Type.Play;
            this.playButton.Dimmed = false;
            this.playButton.Name = "playButton";
            this.playButton.Click += new EventHandler(this.OnPlayButtonClick);
            // 
            // ringtonesDropDownList
            // 
            this.ringtonesDropDownList.DisplayMode = ComboBoxControlDisplayMode.Short;
            this.ringtonesDropDownList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ringtonesDropDownList.DropDownWidth = 134;
            this.ringtonesDropDownList.ItemStyle = ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.ringtonesDropDownList, "ringtonesDropDownList");
            this.ringtonesDropDownList.MaxTextLength = 32767;
            this.ringtonesDropDownList.Name = "ringtonesDropDownList";
            this.ringtonesDropDownList.SelectionStart = 0;
            this.ringtonesDropDownList.Style = ComboBoxControlStyle.Flat;
            this.ringtonesDropDownList.TextAlignment = StringAlignment.Near;
            this.ringtonesDropDownList.LastItemSelected += new ComboBoxControl.LastItemSelectedHandler(this.OnRingtonesDropDownListLastItemSelected);
            this.ringtonesDropDownList.SelectedIndexChanged += new EventHandler(this.OnRingtoneSelectedIndexChanged);
            // 
            // kmCheckBox
            // 
            resources.ApplyResources(this.kmCheckBox, "kmCheckBox");
            this.kmCheckBox.Color = null;
            this.kmCheckBox.ForeColor = SystemColors.ControlText;
            this.kmCheckBox.Name = "kmCheckBox";
            // 
            // phoneCheckBox
            // 
            resources.ApplyResources(this.phoneCheckBox, "phoneCheckBox");
            this.phoneCheckBox.Color = null;
            this.phoneCheckBox.ForeColor = SystemColors.ControlText;
            this.phoneCheckBox.Name = "phoneCheckBox";
            // 
            // answerCheckBox
            // 
            resources.ApplyResources(this.answerCheckBox, "answerCheckBox");
            this.answerCheckBox.Color = null;
            this.answerCheckBox.ForeColor = SystemColors.ControlText;
            this.answerCheckBox.Name = "answerCheckBox";
            // 
            // dialCheckBox
            // 
            resources.ApplyResources(this.dialCheckBox, "dialCheckBox");
            this.dialCheckBox.Color = null;
            this.dialCheckBox.ForeColor = SystemColors.ControlText;
            this.dialCheckBox.Name = "dialCheckBox";
            // 
            // lineLabel
            // 
            resources.ApplyResources(this.lineLabel, "lineLabel");
            this.lineLabel.Name = "lineLabel";
            this.lineLabel.WordWrap = true;
            // 
            // CallNotificationSettingsRowControl
            // 
            this.BackColor = Color.FromArgb(((System.Byte) (205)), ((System.Byte) (219)), ((System.Byte) (239)));
            this.Controls.Add(this.mirroredPanel);
            this.Name = "CallNotificationSettingsRowControl";
            resources.ApplyResources(this, "$this");
            this.mirroredPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

	    #endregion

	    #region Properties

        /// <summary>
        /// Null when the row is empty or when Update received a row of another type.
        /// </summary>
        public SyriFen.Controls.ListViewControl.IRowData Data
        {
            get
            {
                return this.data;
            }
        }

        public Control Control
        {
            get
            {
                return this;
            }
        }

        #endregion

        #region Methods

	    /// <summary>
	    /// Layout is redone first, so a paint after a flag change matches the new columns.
	    /// Separators are drawn at 60, 120 and 180, plus 240 when the KM column is shown, so one
	    /// line sits in front of each check box column.
	    /// </summary>
	    protected override void OnPaint(PaintEventArgs e)
        {
            this.BackColor = AppColors.FlatControl.Basis.Color;
            base.OnPaint(e);
            this.DrawLayout();

            int x = CallNotificationSettingsRowControl.ColumnWidth;
            e.Graphics.DrawLine(AppColors.FlatArea.Basis.ThinPen, x, 0, x, this.Height);

            x += CallNotificationSettingsRowControl.ColumnWidth;
            e.Graphics.DrawLine(AppColors.FlatArea.Basis.ThinPen, x, 0, x, this.Height);

            x += CallNotificationSettingsRowControl.ColumnWidth;
            e.Graphics.DrawLine(AppColors.FlatArea.Basis.ThinPen, x, 0, x, this.Height);

            if (CallNotificationSettingsRowControl.kmVisible)
            {
                x += CallNotificationSettingsRowControl.ColumnWidth;
                e.Graphics.DrawLine(AppColors.FlatArea.Basis.ThinPen, x, 0, x, this.Height);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.DrawLayout();
        }

        /// <summary>
        /// A row of any type other than CallNotificationSettingsRowData becomes null through the
        /// cast and hides the controls, just as a null row does.
        /// </summary>
        public void Update(SyriFen.Controls.ListViewControl.IRowData row)
        {
            if (row == null)
            {
                this.data = null;
            }
            else
            {
                CallNotificationSettingsRowData callNotificationSettingsRowData = row as CallNotificationSettingsRowData;
                this.data = callNotificationSettingsRowData;
            }
            this.UpdateControl();
        }

        /// <summary>
        /// Softphone lines get answer and dial disabled here; UpdateControl sets the same states
        /// again whenever data is present.
        /// </summary>
        private void Initialize(bool isSoftPhone)
        {
            this.InitializeComponent();

            if (isSoftPhone)
            {
                this.answerCheckBox.Enabled = false;
                this.dialCheckBox.Enabled = false;
            }

            // Handlers are attached before UpdateControl runs, and UpdateControl detaches and
            // reattaches them, so each check box keeps a single subscription.
            this.RegisterCheckBoxChangedEvents();

            AppColors.Changed += this.OnAppearanceChanged;
            UpdateControl();
        }

        /// <summary>
        /// Copies the row data into the controls. The check box handlers are detached while the
        /// values are set, so loading a row neither writes back to the settings nor raises the
        /// change event.
        /// </summary>
        private void UpdateControl()
        {
            if (this.data == null)
            {
                this.SetVisible(false);
                return;
            }

            this.SetVisible(true);


            this.UnregisterCheckBoxChangedEvents();

            this.lineLabel.Text = this.data.Settings.ScreenPopInfo.Extension;
            // A row with an empty extension is skipped when tabbing.
            this.TabStop = this.lineLabel.Text.Length > 0;
            // Must follow SetVisible(true), which shows the KM box unconditionally.
            this.kmCheckBox.Visible = CallNotificationSettingsRowControl.kmVisible;
            // The KM column may have come or gone since the row was laid out.
            this.DrawLayout();
            this.kmCheckBox.Enabled = CallNotificationSettingsRowControl.globalKmPopup;

            // With the global flag off, only the box shows unchecked; the stored KM value is left
            // as it is, because the handlers are detached at this point.
            if (CallNotificationSettingsRowControl.globalKmPopup)
            this.kmCheckBox.Checked = this.data.Settings.ScreenPopInfo.KnowledgeManagementPopup;
            else
            this.kmCheckBox.Checked = false;

            this.phoneCheckBox.Checked = this.data.Settings.ScreenPopInfo.IncomingCallPopup;
            this.answerCheckBox.Checked = this.data.Settings.ScreenPopInfo.ComWindowOnIncomingCall;
            this.dialCheckBox.Checked = this.data.Settings.ScreenPopInfo.ComWindowOnOutgoingCall;

            // The list is rebuilt from the row's ringtones on every update; a stored ringtone that
            // is null or not in that list falls back to the first entry.
            this.ringtonesDropDownList.Items.Clear();
            this.ringtonesDropDownList.Items.AddRange(this.data.Ringtones.ToArray());

            if (this.data.Settings.AssociatedRingtone != null && this.data.Ringtones.Contains(this.data.Settings.AssociatedRingtone))
            {
                this.ringtonesDropDownList.SelectedItem = this.data.Settings.AssociatedRingtone;
            }
            else
            {
                this.ringtonesDropDownList.SelectedIndex = 0;
            }

            if (this.data.Settings.ScreenPopInfo.IsSoftphone)
            {
                // Ringtone controls are always enabled for softphone lines
                this.answerCheckBox.Enabled = false;
                this.dialCheckBox.Enabled = false;
                this.ringtonesDropDownList.Enabled = true;
                this.playButton.Enabled = true;
                this.stopButton.Enabled = true;
            }
            else
            {
                // Ringtone controls are always disabled for non-softphone lines
                this.answerCheckBox.Enabled = true;
                this.dialCheckBox.Enabled = true;
                this.ringtonesDropDownList.Enabled = false;
                this.playButton.Enabled = false;
                this.stopButton.Enabled = false;
            }

            this.RegisterCheckBoxChangedEvents();
        }

        /// <summary>
        /// Besides showing or hiding the controls, this always clears the line label, so
        /// UpdateControl has to set the label text after calling it.
        /// </summary>
        private void SetVisible(bool visible)
        {
            this.kmCheckBox.Visible = visible;
            this.dialCheckBox.Visible = visible;
            this.phoneCheckBox.Visible = visible;
            this.answerCheckBox.Visible = visible;
            this.ringtonesDropDownList.Visible = visible;
            this.playButton.Visible = visible;
            this.stopButton.Visible = visible;
            this.lineLabel.Text = string.Empty;
        }

        private void RegisterCheckBoxChangedEvents()
        {
            this.dialCheckBox.CheckedChanged += this.OnDialCheckBoxCheckedChanged;
            this.answerCheckBox.CheckedChanged += this.OnAnswerCheckBoxCheckedChanged;
            this.phoneCheckBox.CheckedChanged += this.OnPhoneCheckBoxCheckedChanged;
            this.kmCheckBox.CheckedChanged += OnKmCheckBoxCheckedChanged;
        }

        private void UnregisterCheckBoxChangedEvents()
        {
            this.dialCheckBox.CheckedChanged -= this.OnDialCheckBoxCheckedChanged;
            this.answerCheckBox.CheckedChanged -= this.OnAnswerCheckBoxCheckedChanged;
            this.phoneCheckBox.CheckedChanged -= this.OnPhoneCheckBoxCheckedChanged;
            this.kmCheckBox.CheckedChanged -= OnKmCheckBoxCheckedChanged;
        }

        /// <summary>
        /// Boxes are 13 pixels wide, so the offset is 60/2 - 13/2 = 30 - 6 = 24 in integer math.
        /// With KM shown the boxes sit at 84, 144, 204 and 264; without it they sit at 84, 144 and
        /// 204. The drop-down starts after the last column (300 or 240) and takes the remaining
        /// width minus 38, for example 500 - 300 - 38 = 162.
        /// </summary>
        private void DrawLayout()
        {
            // 13x16 check box pictures
            Size pictureSize = new Size(13, 16);
            int picOffset = ((CallNotificationSettingsRowControl.ColumnWidth) / 2) - (pictureSize.Width / 2);
            int nextColumn = 0;

            // Place the line label
            this.lineLabel.Location = new Point(nextColumn, 0);
            this.lineLabel.Size = new Size(CallNotificationSettingsRowControl.ColumnWidth, this.Height);
            nextColumn += CallNotificationSettingsRowControl.ColumnWidth;

            if (CallNotificationSettingsRowControl.kmVisible)
            {
                // Place the KM check box
                this.kmCheckBox.Size = pictureSize;
                this.kmCheckBox.Location = new Point(nextColumn + picOffset, 0);
                nextColumn += CallNotificationSettingsRowControl.ColumnWidth;
            }

            // Place the Phone check box
            this.phoneCheckBox.Size = pictureSize;
            this.phoneCheckBox.Location = new Point(nextColumn + picOffset, 0);
            nextColumn += CallNotificationSettingsRowControl.ColumnWidth;

            // Place the Answer check box
            this.answerCheckBox.Size = pictureSize;
            this.answerCheckBox.Location = new Point(nextColumn + picOffset, 0);
            nextColumn += CallNotificationSettingsRowControl.ColumnWidth;

            // Place the Dial check box
            this.dialCheckBox.Size = pictureSize;
            this.dialCheckBox.Location = new Point(nextColumn + picOffset, 0);
            nextColumn += CallNotificationSettingsRowControl.ColumnWidth;

            // Place the ringtone drop down box
            this.ringtonesDropDownList.Width = this.Width - nextColumn - 38;
            // The open list is kept as wide as the closed box, replacing the designer's fixed
            // width.
            this.ringtonesDropDownList.DropDownWidth = this.ringtonesDropDownList.Width;
            this.ringtonesDropDownList.Location = new Point(nextColumn, 0);
        }

        /// <summary>
        /// Each check box handler writes one flag into the shared settings object and then raises
        /// the change event.
        /// </summary>
        private void OnKmCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.data.Settings.ScreenPopInfo.KnowledgeManagementPopup = this.kmCheckBox.Checked;
            this.FireChanged();
        }

        private void OnPhoneCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.data.Settings.ScreenPopInfo.IncomingCallPopup = this.phoneCheckBox.Checked;
            this.FireChanged();
        }

        private void OnAnswerCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.data.Settings.ScreenPopInfo.ComWindowOnIncomingCall = this.answerCheckBox.Checked;
            this.FireChanged();
        }

        private void OnDialCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            this.data.Settings.ScreenPopInfo.ComWindowOnOutgoingCall = this.dialCheckBox.Checked;
            this.FireChanged();
        }

        /// <summary>
        /// A selected entry that is not a Ringtone is stored as null through the cast.
        /// </summary>
        private void OnRingtoneSelectedIndexChanged(object sender, EventArgs e)
        {
            this.data.Settings.AssociatedRingtone = this.ringtonesDropDownList.SelectedItem as Ringtone;
            this.FireChanged();
        }

		#region Events

	    public event CallNotificationSettingsRowDataEventHandler CallNotificationSettingsRowDataChanged;

        /// <summary>
        /// Listeners receive the row's own data object, so the settings they see have already been
        /// updated.
        /// </summary>
        private void FireChanged()
        {
            if (CallNotificationSettingsRowDataChanged != null)
                CallNotificationSettingsRowDataChanged(
                    this,
                    new CallNotificationSettingsRowDataChangedEventArgs(this.data));

        }

	    #endregion


        /// <summary>
        /// Anything already playing on the output device is stopped first. Nothing new plays when
        /// no sound instance exists, no row data is set or no ringtone is stored.
        /// </summary>
        private void OnPlayButtonClick(object sender, EventArgs e)
        {
            ISound sound = SoundFactory.SoundInstance;

            if (sound != null)
            {
                sound.WaveStopPlayingSound(SoundDevice.Output);
            }

            if (sound != null && this.data != null && this.data.Settings.AssociatedRingtone != null)
            {
                sound.WavePlaySound(SoundDevice.Output, this.data.Settings.AssociatedRingtone.FilePath, false);
            }
        }

        /// <summary>
        /// Stops whatever is playing on the output device, not only a sound started by this row.
        /// </summary>
        private void OnStopButtonClick(object sender, EventArgs e)
        {
            ISound sound = SoundFactory.SoundInstance;

            if (sound != null)
            {
                sound.WaveStopPlayingSound(SoundDevice.Output);
            }
        }

        /// <summary>
        /// The last combo entry opens the ringtone manager instead of being a ringtone. The manager is
        /// a window of Configuration, so it stays above it when Configuration gets the focus back
        /// (under openbox, after a box of the manager is closed).
        /// </summary>
        private void OnRingtonesDropDownListLastItemSelected(object sender, EventArgs args)
        {
            // A fresh dialog is created on each selection, and any one already open from any row
            // is closed and disposed first.
            InitializeManageRingtonesDialog();
            DialogActivator.Activate(FindForm(), manageRingtonesDialog);
        }

        /// <summary>
        /// Closes the manage ringtones dialog if it is initialized.
        /// </summary>
        internal static void CloseManageRingtonesDialog()
        {
            if (manageRingtonesDialog != null)
            {
                manageRingtonesDialog.Close();
                manageRingtonesDialog.Dispose();
                manageRingtonesDialog = null;
            }
        }

        /// <summary>
        /// Closing first keeps at most one manager dialog across all rows.
        /// </summary>
        private static void InitializeManageRingtonesDialog()
        {
            CloseManageRingtonesDialog();
            manageRingtonesDialog = new ManageRingtones();
        }
        #endregion
	}

    /// <summary>
    /// Carries the edited row's data object to CallNotificationSettingsRowDataChanged listeners.
    /// </summary>
    public class CallNotificationSettingsRowDataChangedEventArgs : EventArgs
    {
        private readonly CallNotificationSettingsRowData rowData;

        public CallNotificationSettingsRowDataChangedEventArgs(CallNotificationSettingsRowData rowData)
        {
            this.rowData = rowData;
        }

        public CallNotificationSettingsRowData CallNotificationSettingsRowData
        {
            get
            {
                return this.rowData;
            }
        }
    }

    /// <summary>
    /// Holds references to one line's settings and to the ringtone list shown in its drop-down; the
    /// row control edits the settings object in place.
    /// </summary>
    public class CallNotificationSettingsRowData : SyriFen.Controls.ListViewControl.BasicRowData
    {
        #region Member Fields

        private CallNotificationSettings settings;
        private List<Ringtone> ringtones;

        #endregion

        #region Constructors

        public CallNotificationSettingsRowData(CallNotificationSettings settings, List<Ringtone> ringtones)
        {
            this.settings = settings;
            this.ringtones = ringtones;
        }

        #endregion

        #region Properties

        public CallNotificationSettings Settings
        {
            get
            {
                return this.settings;
            }
            set
            {
                this.settings = value;
            }
        }

        /// <summary>
        /// UpdateControl fills the drop-down from this list and selects its first item when the
        /// stored ringtone is not in it.
        /// </summary>
        public List<Ringtone> Ringtones
        {
            get
            {
                return this.ringtones;
            }
            set
            {
                this.ringtones = value;
            }
        }

        #endregion
    }
}
