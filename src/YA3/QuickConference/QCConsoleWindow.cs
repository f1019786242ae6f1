/*
 * A borderless form, kept out of the taskbar, that sends touch-tone digit strings on the call
 * passed to its constructor. Each button click handler passes a fixed "*"-prefixed string to
 * OutpulseRequest, which hands it to the stored ICall. InitializeComponent wires the handlers, and
 * resources supply the layout and text. The form ignores close messages and opens help through the
 * action-list service unless it has been disposed. It exposes its visibility, size and location
 * through IAttachable, and EnableButtons turns the whole button panel on or off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Telephony;

namespace SyriFen.YA3.QuickConference
{
	public class QCConsoleWindow : Form, IAttachable
	{
		private Label label1;
		private GradientPanel background;
		private readonly ICall call;
		/// <summary>
		/// Set in Dispose and checked by OnHelpRequested, so no help action starts for a disposed
		/// window.
		/// </summary>
		private bool disposed = false;

		private DialogBackgroundControl dialogBackgroundControl1;
		private ButtonControl buttonTerminate;
		private ButtonControl buttonRecording;
		private ButtonControl buttonUnmuteOthers;
		private ButtonControl buttonUnmuteMe;
		private ButtonControl buttonMuteOthers;
		private ButtonControl buttonMuteMe;
		private ButtonControl buttonOpenClose;
		private ButtonControl buttonHeadCount;
		public QCConsoleWindow(ICall call)
		{
			InitializeComponent();
			this.Icon = App.AppIcon;
			this.call = call;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QCConsoleWindow));
			this.background = new GradientPanel();
			this.dialogBackgroundControl1 = new DialogBackgroundControl();
			this.buttonTerminate = new ButtonControl();
			this.buttonRecording = new ButtonControl();
			this.buttonUnmuteOthers = new ButtonControl();
			this.buttonUnmuteMe = new ButtonControl();
			this.buttonMuteOthers = new ButtonControl();
			this.buttonMuteMe = new ButtonControl();
			this.buttonOpenClose = new ButtonControl();
			this.buttonHeadCount = new ButtonControl();
			this.label1 = new FlatLabel();
			this.background.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.SuspendLayout();
			this.background.Controls.Add(this.dialogBackgroundControl1);
			this.background.Controls.Add(this.label1);
			resources.ApplyResources(this.background, "background");
			this.background.Name = "background";
			this.background.PanelBorderStyle.Bottom = true;
			this.background.PanelBorderStyle.Dark = true;
			this.background.PanelBorderStyle.Left = true;
			this.background.PanelBorderStyle.Right = true;
			this.background.PanelBorderStyle.Top = true;
			this.dialogBackgroundControl1.Controls.Add(this.buttonTerminate);
			this.dialogBackgroundControl1.Controls.Add(this.buttonRecording);
			this.dialogBackgroundControl1.Controls.Add(this.buttonUnmuteOthers);
			this.dialogBackgroundControl1.Controls.Add(this.buttonUnmuteMe);
			this.dialogBackgroundControl1.Controls.Add(this.buttonMuteOthers);
			this.dialogBackgroundControl1.Controls.Add(this.buttonMuteMe);
			this.dialogBackgroundControl1.Controls.Add(this.buttonOpenClose);
			this.dialogBackgroundControl1.Controls.Add(this.buttonHeadCount);
			this.dialogBackgroundControl1.Dark = true;
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			this.buttonTerminate.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonTerminate.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonTerminate.Image = null;
			resources.ApplyResources(this.buttonTerminate, "buttonTerminate");
			this.buttonTerminate.Look = ButtonLookStyle.Flat;
			this.buttonTerminate.Name = "buttonTerminate";
			this.buttonTerminate.Click += new EventHandler(OnTerminate);
			this.buttonRecording.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonRecording.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonRecording.Image = null;
			resources.ApplyResources(this.buttonRecording, "buttonRecording");
			this.buttonRecording.Look = ButtonLookStyle.Flat;
			this.buttonRecording.Name = "buttonRecording";
			this.buttonRecording.Click += new EventHandler(OnRecording);
			this.buttonUnmuteOthers.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonUnmuteOthers.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonUnmuteOthers.Image = null;
			resources.ApplyResources(this.buttonUnmuteOthers, "buttonUnmuteOthers");
			this.buttonUnmuteOthers.Look = ButtonLookStyle.Flat;
			this.buttonUnmuteOthers.Name = "buttonUnmuteOthers";
			this.buttonUnmuteOthers.Click += new EventHandler(OnUnmuteOthers);
			this.buttonUnmuteMe.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonUnmuteMe.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonUnmuteMe.Image = null;
			resources.ApplyResources(this.buttonUnmuteMe, "buttonUnmuteMe");
			this.buttonUnmuteMe.Look = ButtonLookStyle.Flat;
			this.buttonUnmuteMe.Name = "buttonUnmuteMe";
			this.buttonUnmuteMe.Click += new EventHandler(OnUnmuteMe);
			this.buttonMuteOthers.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonMuteOthers.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonMuteOthers.Image = null;
			resources.ApplyResources(this.buttonMuteOthers, "buttonMuteOthers");
			this.buttonMuteOthers.Look = ButtonLookStyle.Flat;
			this.buttonMuteOthers.Name = "buttonMuteOthers";
			this.buttonMuteOthers.Click += new EventHandler(OnMuteOthers);
			this.buttonMuteMe.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonMuteMe.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonMuteMe.Image = null;
			resources.ApplyResources(this.buttonMuteMe, "buttonMuteMe");
			this.buttonMuteMe.Look = ButtonLookStyle.Flat;
			this.buttonMuteMe.Name = "buttonMuteMe";
			this.buttonMuteMe.Click += new EventHandler(OnMuteMe);
			this.buttonOpenClose.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonOpenClose.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonOpenClose.Image = null;
			resources.ApplyResources(this.buttonOpenClose, "buttonOpenClose");
			this.buttonOpenClose.Look = ButtonLookStyle.Flat;
			this.buttonOpenClose.Name = "buttonOpenClose";
			this.buttonOpenClose.Click += new EventHandler(OnOpenClose);
			this.buttonHeadCount.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonHeadCount.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonHeadCount.Image = null;
			resources.ApplyResources(this.buttonHeadCount, "buttonHeadCount");
			this.buttonHeadCount.Look = ButtonLookStyle.Flat;
			this.buttonHeadCount.Name = "buttonHeadCount";
			this.buttonHeadCount.Click += new EventHandler(OnHeadCount);
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.Gainsboro;
			this.label1.Name = "label1";
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.background);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "QCConsoleWindow";
			this.ShowInTaskbar = false;
			this.background.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Standard dispose method
		/// </summary>
		/// <param name="disposing">Called by the dispose method in the 
		/// base class</param>
		protected override void Dispose(bool disposing)
		{
			// The flag is set before the base dispose runs, so a help request arriving during
			// teardown is already refused.
			disposed = true;
			base.Dispose(disposing);
		}

		protected override void WndProc(ref Message m)
		{
			//swallow WM_CLOSE messages in a floating window
			if(m.Msg == 0x10)
				return;

			base.WndProc(ref m);
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (disposed)
			{
				return;
			}

			ActionListService actService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
			if(actService != null)
				actService.ExecuteAction("ShowHelp", this, new object[] {"QuickConfJoin.html"});

			base.OnHelpRequested(hevent);
		}

		#region IAttachable Members

		bool IAttachable.Visible
		{
			get
			{
				return this.Visible;
			}
			set
			{
				this.Visible = value;
			}
		}

		int IAttachable.Width
		{
			get
			{
				return this.Width;
			}
		}

		int IAttachable.Height
		{
			get
			{
				return this.Height;
			}
		}

		Point IAttachable.Location
		{
			get
			{
				return this.Location;
			}
			set
			{
				this.Location = value;
			}
		}

		#endregion

		/// <summary>
		/// Every button goes through here, so all eight send on the same ICall given at
		/// construction.
		/// </summary>
		private void OutpulseRequest(string digits)
		{
			this.call.GenerateDigits(digits, 0);
		}

		private void OnHeadCount(object sender, EventArgs e)
		{
			OutpulseRequest("*0");
		}

		private void OnMuteMe(object sender, EventArgs e)
		{
			OutpulseRequest("*1");
		}

		private void OnUnmuteMe(object sender, EventArgs e)
		{
			OutpulseRequest("*2");
		}

		private void OnRecording(object sender, EventArgs e)
		{
			OutpulseRequest("*6");
		}

		private void OnOpenClose(object sender, EventArgs e)
		{
			OutpulseRequest("*7");
		}

		private void OnMuteOthers(object sender, EventArgs e)
		{
			OutpulseRequest("*4");
		}

		private void OnUnmuteOthers(object sender, EventArgs e)
		{
			OutpulseRequest("*5");
		}

		private void OnTerminate(object sender, EventArgs e)
		{
			OutpulseRequest("*91");
		}

		/// <summary>
		/// Disabling the panel disables all eight buttons at once because they are its children.
		/// Update repaints straight away instead of waiting for the next paint cycle, and the lock
		/// makes concurrent callers take turns.
		/// </summary>
		public void EnableButtons(bool state)
		{
			lock(this)
			{
				this.dialogBackgroundControl1.Enabled = state;

				this.Update();
			}
		}
	}
}
