/*
 * Collects the settings for a collaboration session in a borderless form and hands them to
 * listeners of WindowClosed. The settings are topic, password, visibility, ID, an immediate or
 * scheduled start, the default layout, and the user-list and chat options. The constructor builds
 * the controls, orders the date boxes for the current culture, restores the saved window position,
 * subscribes to appearance changes and fills the combo boxes, and only then applies VideoOnly.
 * Every exit path (Start, Start-and-join, Cancel, the sidebar close button and Alt+F4) goes
 * through ValidateContentAndFireEvent. That method builds a CollaborationSettings, stores it in
 * collabSettings, hides the window and fires the event asynchronously. OnClosing then saves the
 * location under the key the constructor reads.
 */
namespace SyriFen.Collaboration
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Threading;
	using System.Globalization;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using SyriFen.Controls;
	using SyriFen.Controls.Services;
	using SyriFen.Controls.Library;
	using SyriFen.Framework;
	using SyriFen.YA3;
	using SyriFen.Library;
	using SyriFen.YA3;

	/// <summary>
	/// Window for entering the settings of a collaboration session.
	/// </summary>
	public class CollabSettingsWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ButtonControl bt_startconference;
		private SyriFen.Controls.ButtonControl bt_startnjoinconfernece;
		private SyriFen.Controls.ButtonControl bt_cancel;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private SyriFen.Controls.FlatLabel label1;
		private SyriFen.Controls.FlatLabel label2;
		private SyriFen.Controls.FlatLabel label3;
		private SyriFen.Controls.FlatLabel label4;
		private SyriFen.Controls.TextBoxControl tb_conftopic;
		private SyriFen.Controls.TextBoxControl tb_confpassword;
		private SyriFen.Controls.CheckBoxControl cb_confpublic;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel2;
		private SyriFen.Controls.FlatLabel label5;
		/// <summary>
		/// Shows the join link built from joinCollabURLPrefix and tb_confId; tb_confId_TextChanged,
		/// PopulateControls and the JoinCollabURLPrefix setter all rebuild it.
		/// </summary>
		private SyriFen.Controls.TextBoxControl tb_conflinkid;
		private SyriFen.Controls.FlatLabel label6;
		/// <summary>
		/// Only this button has a CheckedChanged handler, so the enabled state of the schedule
		/// boxes and of start-and-join follows whether it is checked.
		/// </summary>
		private SyriFen.Controls.RadioButtonControl rbt_confstartnow;
		private SyriFen.Controls.RadioButtonControl rbt_confstarton;
		/// <summary>
		/// The date and time boxes are read back by selected index in GetDateTime, so the order of
		/// their items is part of how the start time is computed.
		/// </summary>
		private SyriFen.Controls.ComboBoxControl cb_confstartonmonth;
		private SyriFen.Controls.ComboBoxControl cb_confstartonday;
		private SyriFen.Controls.ComboBoxControl cb_confstartonyear;
		private SyriFen.Controls.FlatLabel label7;
		private SyriFen.Controls.ComboBoxControl cb_confstartonhour;
		private SyriFen.Controls.ComboBoxControl cb_confstartonminute;
		private SyriFen.Controls.ComboBoxControl cb_confstartonampm;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel4;
		private SyriFen.Controls.FlatLabel label8;
		private SyriFen.Controls.FlatLabel label9;
		/// <summary>
		/// Item order must follow the LayoutType numbering, because the selected index plus one is
		/// cast to LayoutType when the settings are built.
		/// </summary>
		private SyriFen.Controls.ComboBoxControl cb_confdefaultlayout;
		private SyriFen.Controls.CheckBoxControl cb_confshowuserslist;
		private SyriFen.Controls.CheckBoxControl cb_confchangelayout;
		private SyriFen.Controls.FlatLabel label12;
		private SyriFen.Controls.CheckBoxControl cb_confchatwitheveryone;
		private SyriFen.Controls.FlatLabel label13;
		/// <summary>
		/// The chosen entry is recognised later by its localized text, not by its index.
		/// </summary>
		private SyriFen.Controls.ComboBoxControl cb_confprivatetextchat;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays null until ValidateContentAndFireEvent completes once; it is assigned before the
		/// event fires, so listeners reading CollabSettings see the new value.
		/// </summary>
		private CollaborationSettings collabSettings;
		/// <summary>
		/// May be set to null through JoinCollabURLPrefix, in which case the link box shows the
		/// bare ID.
		/// </summary>
		private string joinCollabURLPrefix = "http://192.168.1.1/?join=";
		/// <summary>
		/// Assigned once in the constructor and never null afterwards, since the constructor throws
		/// when the service is missing; Dispose relies on that.
		/// </summary>
		private readonly AppearanceService appearanceService;
		private SyriFen.Controls.FlatLabel label10;
		private SyriFen.Controls.TextBoxControl tb_confId;

		public CollabSettingsWindow()
		{
			// Must run first, because every later step measures, moves or fills controls that it
			// creates.
			InitializeComponent();

			// Initialize DateTimeBox position.
			this.InitializeDateTimeBoxPosition();

			// Set icon.
			this.Icon = SyriFen.Framework.App.AppIcon;

			// Fetch location saved, and move the window back.
			object svc = App.ServiceRegistry.Lookup ("SyriFen.Framework.StoreService");
			if (svc != null) 
			{
				StoreService store = (StoreService)svc;

				// The key is the full type name plus a suffix; the stored value is unboxed to
				// Point, so anything else stored under that key would make the cast throw.
				object o = store [GetType ().FullName + ":WindowLocation"];
				if (o != null)
				{
					// The saved location is restored only when one was stored by an earlier close
					// of this window type.
					this.Location = (Point) o;

					// Make sure we're on the visible monitor screen.
					// And do this before activating the form.
					Gfx.ForceLocationOnScreen (this, 50, new Point (0, 0));

					// Without Manual the form would ignore the restored Location and use its
					// default start position.
					this.StartPosition = FormStartPosition.Manual;
				}
			}

			// Hook up the Appearance Service.
			this.appearanceService = (AppearanceService) App.ServiceRegistry.Lookup (typeof (AppearanceService).FullName);
			if (this.appearanceService == null) 
			{
				// The window cannot be built without the appearance service, so construction fails
				// here instead of later on first use.
				throw new ApplicationException ("Cannnot find " + typeof (AppearanceService).FullName + " service.");
			}

			// The matching removal in Dispose keeps the service from holding on to a closed
			// window.
			this.appearanceService.Change += new AppearanceService.AppearanceChanged (this.OnAppearanceChanged);

			// Must come before VideoOnly, because the setter selects layout entries by text and
			// those entries must already be in the list.
			this.PopulateControls();

			// Sets the collaboration title and the default layout and option states; the setter
			// also enables the chat and layout controls.
			this.VideoOnly = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The handler is detached only on an explicit dispose, not during finalization, when
			// the service may already be gone.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// A new delegate instance still removes the earlier subscription, because
				// delegates compare equal by target and method.
				this.appearanceService.Change -= new AppearanceService.AppearanceChanged (this.OnAppearanceChanged);
			}
			base.Dispose( disposing );
		}

		private void OnAppearanceChanged ()
		{
			// The combo boxes keep an explicit back color, so they must be recoloured by hand when
			// the appearance changes.
			Color color = AppColors.FlatControl.Basis.Color;
			this.cb_confdefaultlayout.BackColor = color;
			this.cb_confstartonmonth.BackColor = color;
			this.cb_confstartonday.BackColor = color;
			this.cb_confstartonyear.BackColor = color;
			this.cb_confstartonhour.BackColor = color;
			this.cb_confstartonminute.BackColor = color;
			this.cb_confstartonampm.BackColor = color;
			this.cb_confprivatetextchat.BackColor = color;

			// Repaints the form and its children at once so the new colour shows without waiting
			// for the next paint.
			this.Refresh();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollabSettingsWindow));
			this.panel1 = new System.Windows.Forms.Panel();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.bt_startconference = new SyriFen.Controls.ButtonControl();
			this.bt_startnjoinconfernece = new SyriFen.Controls.ButtonControl();
			this.bt_cancel = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel4 = new SyriFen.Controls.DialogInnerPanel();
			this.cb_confchangelayout = new SyriFen.Controls.CheckBoxControl();
			this.cb_confshowuserslist = new SyriFen.Controls.CheckBoxControl();
			this.cb_confdefaultlayout = new SyriFen.Controls.ComboBoxControl();
			this.label9 = new SyriFen.Controls.FlatLabel();
			this.label8 = new SyriFen.Controls.FlatLabel();
			this.label12 = new SyriFen.Controls.FlatLabel();
			this.cb_confchatwitheveryone = new SyriFen.Controls.CheckBoxControl();
			this.label13 = new SyriFen.Controls.FlatLabel();
			this.cb_confprivatetextchat = new SyriFen.Controls.ComboBoxControl();
			this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
			this.tb_conflinkid = new SyriFen.Controls.TextBoxControl();
			this.label5 = new SyriFen.Controls.FlatLabel();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.tb_confId = new SyriFen.Controls.TextBoxControl();
			this.label10 = new SyriFen.Controls.FlatLabel();
			this.cb_confpublic = new SyriFen.Controls.CheckBoxControl();
			this.tb_confpassword = new SyriFen.Controls.TextBoxControl();
			this.tb_conftopic = new SyriFen.Controls.TextBoxControl();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.label4 = new SyriFen.Controls.FlatLabel();
			this.cb_confstartonyear = new SyriFen.Controls.ComboBoxControl();
			this.cb_confstartonday = new SyriFen.Controls.ComboBoxControl();
			this.rbt_confstarton = new SyriFen.Controls.RadioButtonControl();
			this.cb_confstartonmonth = new SyriFen.Controls.ComboBoxControl();
			this.rbt_confstartnow = new SyriFen.Controls.RadioButtonControl();
			this.label6 = new SyriFen.Controls.FlatLabel();
			this.cb_confstartonampm = new SyriFen.Controls.ComboBoxControl();
			this.cb_confstartonminute = new SyriFen.Controls.ComboBoxControl();
			this.cb_confstartonhour = new SyriFen.Controls.ComboBoxControl();
			this.label7 = new SyriFen.Controls.FlatLabel();
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.label3 = new SyriFen.Controls.FlatLabel();
			this.panel1.SuspendLayout();
			this.gradientPanel1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.dialogInnerPanel4.SuspendLayout();
			this.dialogInnerPanel2.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.gradientPanel1);
			this.panel1.Controls.Add(this.sideBarControl1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.titlebarControl1);
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = false;
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// controlBackground1
			// 
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.bt_startconference);
			this.controlBackground1.Controls.Add(this.bt_startnjoinconfernece);
			this.controlBackground1.Controls.Add(this.bt_cancel);
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.Name = "controlBackground1";
			// 
			// bt_startconference
			// 
			this.bt_startconference.BackColor = System.Drawing.Color.Transparent;
			this.bt_startconference.DialogResult = System.Windows.Forms.DialogResult.None;
			this.bt_startconference.Image = null;
			resources.ApplyResources(this.bt_startconference, "bt_startconference");
			this.bt_startconference.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.bt_startconference.Name = "bt_startconference";
			this.bt_startconference.Click += new System.EventHandler(this.OnStartConferenceClick);
			// 
			// bt_startnjoinconfernece
			// 
			this.bt_startnjoinconfernece.BackColor = System.Drawing.Color.Transparent;
			this.bt_startnjoinconfernece.DialogResult = System.Windows.Forms.DialogResult.None;
			this.bt_startnjoinconfernece.Image = null;
			resources.ApplyResources(this.bt_startnjoinconfernece, "bt_startnjoinconfernece");
			this.bt_startnjoinconfernece.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.bt_startnjoinconfernece.Name = "bt_startnjoinconfernece";
			this.bt_startnjoinconfernece.Click += new System.EventHandler(this.OnStartNJoinConferenceClick);
			// 
			// bt_cancel
			// 
			this.bt_cancel.BackColor = System.Drawing.Color.Transparent;
			this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.None;
			this.bt_cancel.Image = null;
			resources.ApplyResources(this.bt_cancel, "bt_cancel");
			this.bt_cancel.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.bt_cancel.Name = "bt_cancel";
			this.bt_cancel.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// dialogBackgroundControl1
			// 
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel4);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel2);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// dialogInnerPanel4
			// 
			this.dialogInnerPanel4.Controls.Add(this.cb_confchangelayout);
			this.dialogInnerPanel4.Controls.Add(this.cb_confshowuserslist);
			this.dialogInnerPanel4.Controls.Add(this.cb_confdefaultlayout);
			this.dialogInnerPanel4.Controls.Add(this.label9);
			this.dialogInnerPanel4.Controls.Add(this.label8);
			this.dialogInnerPanel4.Controls.Add(this.label12);
			this.dialogInnerPanel4.Controls.Add(this.cb_confchatwitheveryone);
			this.dialogInnerPanel4.Controls.Add(this.label13);
			this.dialogInnerPanel4.Controls.Add(this.cb_confprivatetextchat);
			this.dialogInnerPanel4.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel4, "dialogInnerPanel4");
			this.dialogInnerPanel4.Name = "dialogInnerPanel4";
			// 
			// cb_confchangelayout
			// 
			this.cb_confchangelayout.Color = null;
			this.cb_confchangelayout.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.cb_confchangelayout, "cb_confchangelayout");
			this.cb_confchangelayout.Name = "cb_confchangelayout";
			// 
			// cb_confshowuserslist
			// 
			this.cb_confshowuserslist.Checked = true;
			this.cb_confshowuserslist.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cb_confshowuserslist.Color = null;
			this.cb_confshowuserslist.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.cb_confshowuserslist, "cb_confshowuserslist");
			this.cb_confshowuserslist.Name = "cb_confshowuserslist";
			// 
			// cb_confdefaultlayout
			// 
			this.cb_confdefaultlayout.Border = true;
			this.cb_confdefaultlayout.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confdefaultlayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confdefaultlayout.DropDownWidth = 170;
			resources.ApplyResources(this.cb_confdefaultlayout, "cb_confdefaultlayout");
			this.cb_confdefaultlayout.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			this.cb_confdefaultlayout.MaxTextLength = 32;
			this.cb_confdefaultlayout.Name = "cb_confdefaultlayout";
			this.cb_confdefaultlayout.SelectionStart = 0;
			this.cb_confdefaultlayout.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confdefaultlayout.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			this.label9.WordWrap = true;
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			this.label8.WordWrap = true;
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			this.label12.WordWrap = true;
			// 
			// cb_confchatwitheveryone
			// 
			this.cb_confchatwitheveryone.Checked = true;
			this.cb_confchatwitheveryone.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cb_confchatwitheveryone.Color = null;
			this.cb_confchatwitheveryone.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.cb_confchatwitheveryone, "cb_confchatwitheveryone");
			this.cb_confchatwitheveryone.Name = "cb_confchatwitheveryone";
			// 
			// label13
			// 
			this.label13.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			this.label13.WordWrap = true;
			// 
			// cb_confprivatetextchat
			// 
			this.cb_confprivatetextchat.Border = true;
			this.cb_confprivatetextchat.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confprivatetextchat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confprivatetextchat.DropDownWidth = 170;
			this.cb_confprivatetextchat.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confprivatetextchat, "cb_confprivatetextchat");
			this.cb_confprivatetextchat.MaxTextLength = 64;
			this.cb_confprivatetextchat.Name = "cb_confprivatetextchat";
			this.cb_confprivatetextchat.SelectionStart = 0;
			this.cb_confprivatetextchat.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confprivatetextchat.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// dialogInnerPanel2
			// 
			this.dialogInnerPanel2.Controls.Add(this.tb_conflinkid);
			this.dialogInnerPanel2.Controls.Add(this.label5);
			this.dialogInnerPanel2.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// tb_conflinkid
			// 
			resources.ApplyResources(this.tb_conflinkid, "tb_conflinkid");
			this.tb_conflinkid.Name = "tb_conflinkid";
			this.tb_conflinkid.TabStop = false;
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			this.label5.WordWrap = true;
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.tb_confId);
			this.dialogInnerPanel1.Controls.Add(this.label10);
			this.dialogInnerPanel1.Controls.Add(this.cb_confpublic);
			this.dialogInnerPanel1.Controls.Add(this.tb_confpassword);
			this.dialogInnerPanel1.Controls.Add(this.tb_conftopic);
			this.dialogInnerPanel1.Controls.Add(this.label2);
			this.dialogInnerPanel1.Controls.Add(this.label1);
			this.dialogInnerPanel1.Controls.Add(this.label4);
			this.dialogInnerPanel1.Controls.Add(this.cb_confstartonyear);
			this.dialogInnerPanel1.Controls.Add(this.cb_confstartonday);
			this.dialogInnerPanel1.Controls.Add(this.rbt_confstarton);
			this.dialogInnerPanel1.Controls.Add(this.cb_confstartonmonth);
			this.dialogInnerPanel1.Controls.Add(this.rbt_confstartnow);
			this.dialogInnerPanel1.Controls.Add(this.label6);
			this.dialogInnerPanel1.Controls.Add(this.cb_confstartonampm);
			this.dialogInnerPanel1.Controls.Add(this.cb_confstartonminute);
			this.dialogInnerPanel1.Controls.Add(this.cb_confstartonhour);
			this.dialogInnerPanel1.Controls.Add(this.label7);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// tb_confId
			// 
			resources.ApplyResources(this.tb_confId, "tb_confId");
			this.tb_confId.Name = "tb_confId";
			this.tb_confId.TextChanged += new System.EventHandler(this.tb_confId_TextChanged);
			// 
			// label10
			// 
			this.label10.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			this.label10.WordWrap = true;
			// 
			// cb_confpublic
			// 
			this.cb_confpublic.Color = null;
			this.cb_confpublic.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.cb_confpublic, "cb_confpublic");
			this.cb_confpublic.Name = "cb_confpublic";
			// 
			// tb_confpassword
			// 
			resources.ApplyResources(this.tb_confpassword, "tb_confpassword");
			this.tb_confpassword.Name = "tb_confpassword";
			// 
			// tb_conftopic
			// 
			resources.ApplyResources(this.tb_conftopic, "tb_conftopic");
			this.tb_conftopic.Name = "tb_conftopic";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.WordWrap = true;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			this.label4.WordWrap = true;
			// 
			// cb_confstartonyear
			// 
			this.cb_confstartonyear.Border = true;
			this.cb_confstartonyear.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confstartonyear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confstartonyear.DropDownWidth = 60;
			this.cb_confstartonyear.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confstartonyear, "cb_confstartonyear");
			this.cb_confstartonyear.MaxSavingItemsLength = 27;
			this.cb_confstartonyear.MaxTextLength = 4;
			this.cb_confstartonyear.Name = "cb_confstartonyear";
			this.cb_confstartonyear.SelectionStart = 0;
			this.cb_confstartonyear.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confstartonyear.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cb_confstartonday
			// 
			this.cb_confstartonday.Border = true;
			this.cb_confstartonday.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confstartonday.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confstartonday.DropDownWidth = 44;
			this.cb_confstartonday.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confstartonday, "cb_confstartonday");
			this.cb_confstartonday.MaxSavingItemsLength = 31;
			this.cb_confstartonday.MaxTextLength = 3;
			this.cb_confstartonday.Name = "cb_confstartonday";
			this.cb_confstartonday.SelectionStart = 0;
			this.cb_confstartonday.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confstartonday.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// rbt_confstarton
			// 
			this.rbt_confstarton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.rbt_confstarton, "rbt_confstarton");
			this.rbt_confstarton.Name = "rbt_confstarton";
			// 
			// cb_confstartonmonth
			// 
			this.cb_confstartonmonth.Border = true;
			this.cb_confstartonmonth.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confstartonmonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confstartonmonth.DropDownWidth = 84;
			this.cb_confstartonmonth.Items.AddRange(new object[] {
			resources.GetString("cb_confstartonmonth.Items"),
			resources.GetString("cb_confstartonmonth.Items1"),
			resources.GetString("cb_confstartonmonth.Items2"),
			resources.GetString("cb_confstartonmonth.Items3"),
			resources.GetString("cb_confstartonmonth.Items4"),
			resources.GetString("cb_confstartonmonth.Items5"),
			resources.GetString("cb_confstartonmonth.Items6"),
			resources.GetString("cb_confstartonmonth.Items7"),
			resources.GetString("cb_confstartonmonth.Items8"),
			resources.GetString("cb_confstartonmonth.Items9"),
			resources.GetString("cb_confstartonmonth.Items10"),
			resources.GetString("cb_confstartonmonth.Items11")});
			this.cb_confstartonmonth.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confstartonmonth, "cb_confstartonmonth");
			this.cb_confstartonmonth.MaxSavingItemsLength = 12;
			this.cb_confstartonmonth.MaxTextLength = 16;
			this.cb_confstartonmonth.Name = "cb_confstartonmonth";
			this.cb_confstartonmonth.SelectionStart = 0;
			this.cb_confstartonmonth.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confstartonmonth.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// rbt_confstartnow
			// 
			this.rbt_confstartnow.Checked = true;
			this.rbt_confstartnow.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.rbt_confstartnow, "rbt_confstartnow");
			this.rbt_confstartnow.Name = "rbt_confstartnow";
			this.rbt_confstartnow.TabStop = true;
			this.rbt_confstartnow.CheckedChanged += new System.EventHandler(this.rbt_confstartnow_CheckedChanged);
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			this.label6.WordWrap = true;
			// 
			// cb_confstartonampm
			// 
			this.cb_confstartonampm.Border = true;
			this.cb_confstartonampm.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confstartonampm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confstartonampm.DropDownWidth = 42;
			this.cb_confstartonampm.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confstartonampm, "cb_confstartonampm");
			this.cb_confstartonampm.MaxSavingItemsLength = 2;
			this.cb_confstartonampm.MaxTextLength = 2;
			this.cb_confstartonampm.Name = "cb_confstartonampm";
			this.cb_confstartonampm.SelectionStart = 0;
			this.cb_confstartonampm.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confstartonampm.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cb_confstartonminute
			// 
			this.cb_confstartonminute.Border = true;
			this.cb_confstartonminute.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confstartonminute.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confstartonminute.DropDownWidth = 41;
			this.cb_confstartonminute.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confstartonminute, "cb_confstartonminute");
			this.cb_confstartonminute.MaxSavingItemsLength = 4;
			this.cb_confstartonminute.MaxTextLength = 2;
			this.cb_confstartonminute.Name = "cb_confstartonminute";
			this.cb_confstartonminute.SelectionStart = 0;
			this.cb_confstartonminute.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confstartonminute.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cb_confstartonhour
			// 
			this.cb_confstartonhour.Border = true;
			this.cb_confstartonhour.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cb_confstartonhour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_confstartonhour.DropDownWidth = 41;
			this.cb_confstartonhour.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cb_confstartonhour, "cb_confstartonhour");
			this.cb_confstartonhour.MaxSavingItemsLength = 12;
			this.cb_confstartonhour.MaxTextLength = 2;
			this.cb_confstartonhour.Name = "cb_confstartonhour";
			this.cb_confstartonhour.SelectionStart = 0;
			this.cb_confstartonhour.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cb_confstartonhour.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			this.label7.WordWrap = true;
			// 
			// sideBarControl1
			// 
			this.sideBarControl1.BackColor = System.Drawing.Color.White;
			this.sideBarControl1.CloseButton_ToolTip = "";
			this.sideBarControl1.CollapseButton_ToolTip = "";
			this.sideBarControl1.Collapsed = false;
			this.sideBarControl1.Dimmed = false;
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			this.sideBarControl1.ExpandButton_ToolTip = "";
			this.sideBarControl1.HasCloseButton = true;
			this.sideBarControl1.HasCollapseExpandButton = false;
			this.sideBarControl1.HasMinimizeButton = true;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = false;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnMinimize);
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnClose);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.label3.WordWrap = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CollabSettingsWindow";
			this.panel1.ResumeLayout(false);
			this.gradientPanel1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel4.ResumeLayout(false);
			this.dialogInnerPanel2.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region event handler
		/// <summary>
		/// A false result means a message was shown for a bad start time, so the window stays open
		/// for correction.
		/// </summary>
		private void OnStartConferenceClick(object sender, System.EventArgs e)
		{
			if (!this.ValidateContentAndFireEvent(StartTypeEnum.Start))
				return;

			// Close runs after the settings were already fired, and triggers OnClosing, which
			// saves the window position.
			this.Close();
		}

		/// <summary>
		/// This button is enabled only while start-now is checked, so a scheduled start never
		/// reaches StartAndJoin.
		/// </summary>
		private void OnStartNJoinConferenceClick(object sender, System.EventArgs e)
		{
			if (!this.ValidateContentAndFireEvent(StartTypeEnum.StartAndJoin))
				return;

			this.Close();
		}
		
		private void OnCancelClick(object sender, System.EventArgs e)
		{
			// The result is ignored because cancel always reaches the listeners and always closes
			// the window.
			this.ValidateContentAndFireEvent(StartTypeEnum.Cancel);
			
			// Closing also saves the window position in OnClosing.
			this.Close();
		}

		private void rbt_confstartnow_CheckedChanged(object sender, System.EventArgs e)
		{
			// The date and time boxes are only editable for a scheduled start, and start-and-join
			// is only offered for an immediate start.
			bool bStartOn = !this.rbt_confstartnow.Checked;

			this.cb_confstartonyear.Enabled = bStartOn;
			this.cb_confstartonmonth.Enabled = bStartOn;
			this.cb_confstartonday.Enabled = bStartOn;
			this.cb_confstartonhour.Enabled = bStartOn;
			this.cb_confstartonminute.Enabled = bStartOn;
			this.cb_confstartonampm.Enabled = bStartOn;

			this.bt_startnjoinconfernece.Enabled = !bStartOn;
		}

		private void tb_confId_TextChanged(object sender, System.EventArgs e)
		{
			// A null prefix shows the bare ID as the link instead of prefixing it.
			if (this.joinCollabURLPrefix == null)
				this.tb_conflinkid.Text = this.tb_confId.Text;
			else
				this.tb_conflinkid.Text = this.joinCollabURLPrefix + this.tb_confId.Text;
		}

		/// <summary>
		/// A minimized window is skipped by OnClosing when it saves the position.
		/// </summary>
		private void OnMinimize()
		{
			this.WindowState = FormWindowState.Minimized;
		}

		private void OnClose()
		{
			// The close button and Alt+F4 report Cancel to listeners just as the Cancel button
			// does.
			ValidateContentAndFireEvent(StartTypeEnum.Cancel);
			Close();
		}
		#endregion

		#region private functions
		/// <summary>
		/// Position the date and time boxes in the order used by the current culture.
		/// </summary>
		private void InitializeDateTimeBoxPosition()
		{
			// Day-first cultures get the day box before the month box; the year box always comes
			// last.
			DateTimeFormatInfo dtfi = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
			// Check wheter DD/MM or MM/DD by comparing 1st chat of "m" and "d".
			bool bMoreDayThenMonth = dtfi.MonthDayPattern.StartsWith("d");

			// The list order is the left-to-right order of the three date boxes.
			ArrayList arrDateControl = new ArrayList(3);
			// A month-day pattern such as "d MMMM" puts the day box first, while "MMMM d" puts the
			// month box first.
			if (bMoreDayThenMonth)
			{
				arrDateControl.Add(this.cb_confstartonday);
				arrDateControl.Add(this.cb_confstartonmonth);
			}
			else
			{
				arrDateControl.Add(this.cb_confstartonmonth);
				arrDateControl.Add(this.cb_confstartonday);
			}
			arrDateControl.Add(this.cb_confstartonyear);

			// The Graphics object is needed only for measuring and is disposed by the using block.
			using (Graphics g = this.CreateGraphics())
			{
				// The caption is measured with AppFonts.TextFont, so the width follows that font
				// rather than the control's own Font.
				SizeF szOn = g.MeasureString(this.rbt_confstarton.Text, AppFonts.TextFont);
				// The radio button is sized to its measured caption plus 18 pixels so the first
				// date box starts right after it in every language.
				this.rbt_confstarton.Width = (int)Math.Ceiling(szOn.Width) + 18;

				((ComboBoxControl)arrDateControl[0]).Left = this.rbt_confstarton.Right;
				((ComboBoxControl)arrDateControl[1]).Left = ((ComboBoxControl)arrDateControl[0]).Right + 1;
				((ComboBoxControl)arrDateControl[2]).Left = ((ComboBoxControl)arrDateControl[1]).Right + 1;

				// label7 is right-aligned to the radio button's right edge so the hour box lines
				// up under the first date box.
				this.label7.Left = this.rbt_confstarton.Right - this.label7.Width;
				// The hour box sits flush against label7, and the minute and AM/PM boxes follow
				// with a one-pixel gap, matching the date row.
				this.cb_confstartonhour.Left = this.label7.Right;
				this.cb_confstartonminute.Left = this.cb_confstartonhour.Right +  1;
				this.cb_confstartonampm.Left = this.cb_confstartonminute.Right + 1;
			}
		}

		/// <summary>
		/// Populate items showing in comboboxes.
		/// </summary>
		private void PopulateControls()
		{
			// Initialize link id.
			this.tb_conflinkid.Text = this.joinCollabURLPrefix + this.tb_confId.Text;
			// Initialize ID field.
			this.tb_confId.Text = String.Empty;

			// Initialize layout left boxes.
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_style1" , YA3.ResourceHelper.GetResourceManager()));
			// Together with the line above, this order maps to LayoutType: the first item becomes
			// value 1, and the fourth (index 3) becomes value 4.
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_style2" , YA3.ResourceHelper.GetResourceManager()));
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_style3" , YA3.ResourceHelper.GetResourceManager()));
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_webinar" , YA3.ResourceHelper.GetResourceManager()));
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_shareonly" , YA3.ResourceHelper.GetResourceManager()));
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_videoonly" , YA3.ResourceHelper.GetResourceManager()));
			this.cb_confdefaultlayout.Items.Add(LocalizationHelper.LoadString("collab_layout_fullscreen" , YA3.ResourceHelper.GetResourceManager()));
			// Selection works by text, so the reloaded string must equal the one added above.
			this.cb_confdefaultlayout.SelectedItem = LocalizationHelper.LoadString("collab_layout_style1", YA3.ResourceHelper.GetResourceManager());

			// Default is checked.
			this.cb_confchangelayout.Checked = true;
			
			// Initialize chat right boxes.
			ResourceManager resource = YA3.ResourceHelper.GetResourceManager();
			// Index 0 is the "None" entry that is selected by default below; the three entries are
			// matched again by text when the settings are built.
			this.cb_confprivatetextchat.Items.Add(LocalizationHelper.LoadString(ChatType.None.ToString(), resource));
			this.cb_confprivatetextchat.Items.Add(LocalizationHelper.LoadString(ChatType.HostsOnly.ToString(), resource));
			this.cb_confprivatetextchat.Items.Add(LocalizationHelper.LoadString(ChatType.HostsAndPresenters.ToString(), resource));
			this.cb_confprivatetextchat.SelectedIndex = 0;

			// Start on boxes.
			// Show the current date+1hour as default, displayed in localized style.
			DateTime startDateTime = DateTime.Now + new TimeSpan(1, 0, 0);

            // Initialize year box.
            for (int i = 0; i < 25; i++)
            {
                // Lists 25 consecutive years starting with the year of now plus one hour;
                // GetDateTime turns the index back into a year by adding the current year.
                this.cb_confstartonyear.Items.Add(startDateTime.Year + i);
            }
            this.cb_confstartonyear.SelectedIndex = 0;
            this.cb_confstartonyear.Enabled = false;

            // Initialize month box.
            this.cb_confstartonmonth.SelectedIndex = startDateTime.Month - 1;
            // The twelve month names come from resources in InitializeComponent, so month M sits
            // at index M - 1; March, for example, selects index 2.
            this.cb_confstartonmonth.Enabled = false;

            // Initialize day box.
            for (int i = 1; i < 32; i++)
            {
                // The "0#" format pads to two digits (1 gives "01"). The list always holds 31 days
                // whatever the month, so a day that does not exist only fails when GetDateTime
                // builds the date.
                this.cb_confstartonday.Items.Add(i.ToString("0#"));
            }
            this.cb_confstartonday.SelectedIndex = startDateTime.Day - 1;
            this.cb_confstartonday.Enabled = false;

            // Initialize hour box.
            for (int i = 1; i < 13; i++)
            {
                this.cb_confstartonhour.Items.Add(i.ToString("0#"));
            }
            // Midnight has no entry for 0, so it is shown as "12" (index 11), and the AM/PM box
            // below selects AM.
            if (startDateTime.Hour == 0)
            {
                this.cb_confstartonhour.SelectedIndex = 11;
            }
            else
            {
                // Maps the 24-hour value onto the 1 to 12 list whose index 0 is "01": hour 15
                // gives index 2 ("03"), hour 9 gives index 8 ("09"), hour 12 gives index 11
                // ("12"). Hour 0 is handled above as "12".
                this.cb_confstartonhour.SelectedIndex = startDateTime.Hour > 12 ? startDateTime.Hour - 13 : startDateTime.Hour - 1;
            }
            // All schedule boxes start disabled because start-now is checked initially;
            // rbt_confstartnow_CheckedChanged enables them.
            this.cb_confstartonhour.Enabled = false;

            // Initialize minute box.
            for (int i = 0; i < 60; i++)
            {
                // Index equals minute value: index 0 is "00" and index 59 is "59".
                this.cb_confstartonminute.Items.Add(i.ToString("0#"));
            }
            // For a default start of 14:07 this selects "07", and the hour and AM/PM boxes show
            // "02" and PM.
            this.cb_confstartonminute.SelectedIndex = startDateTime.Minute;
            this.cb_confstartonminute.Enabled = false;

            // Initialize am/pm box.
            this.cb_confstartonampm.Items.AddRange(new string[] { 
                                                      LocalizationHelper.LoadString("rs_am_1", YA3.ResourceHelper.GetResourceManager()),
                                                      LocalizationHelper.LoadString("rs_pm_1", YA3.ResourceHelper.GetResourceManager()) });
            // Hours 12 to 23 are PM, so noon selects PM and midnight selects AM.
            this.cb_confstartonampm.SelectedIndex = startDateTime.Hour > 11 ? 1 : 0;
            this.cb_confstartonampm.Enabled = false;
		}

		/// <summary>
		/// Returns false only when a scheduled start is invalid or not in the future. On every
		/// other path it hides the window, stores the settings and fires WindowClosed with the
		/// start type.
		/// </summary>
		private bool ValidateContentAndFireEvent(StartTypeEnum type)
		{
			CollaborationSettings settings;
			if (type != StartTypeEnum.Cancel) //Start or Start&Join
			{
				// An immediate start records the current time; only a scheduled start replaces it
				// with the time from the boxes.
				DateTime startDateTime = DateTime.Now;
				if (this.rbt_confstarton.Checked)
				{
					// Let's check the date value.
					try
					{
						// DateTime's constructor throws for an impossible date such as 31 April,
						// which lands in the catch below and shows the invalid-date message
						// instead of the past-date one.
						startDateTime = GetDateTime();
						DateTime now = DateTime.Now;
						// A start time equal to or earlier than now is rejected, so a scheduled
						// session must lie strictly in the future; the dialog stays open and false
						// is returned.
						if (now.CompareTo(startDateTime) >= 0)
						{
							// Returning before Hide keeps the window visible and fires no event.
							MessageHelper.ShowModalMessage("wrongdttitle",
														   "wrongdttitle",
														   "pastdttext",
														   String.Empty,
														   YA3.ResourceHelper.GetResourceManager());
							return false;
						}
					}
					catch
					{
						MessageHelper.ShowModalMessage("wrongdttitle",
													   "wrongdttitle",
													   "wrongdttext",
													   String.Empty,
													   YA3.ResourceHelper.GetResourceManager());
						return false;
					}
				}
				
				// Let's check the layout value.
				LayoutType layoutType = (LayoutType)(this.cb_confdefaultlayout.SelectedIndex + 1); // Not 0 indexed.

				// Let's prepare for the chating params.
				ResourceManager resource = YA3.ResourceHelper.GetResourceManager();
				// The as cast yields null if the selection is not a string; null matches neither
				// chat branch below, so no private room is added.
				string chattypeSelectedString = this.cb_confprivatetextchat.SelectedItem as string;

				// The arguments are positional. The layout index is shifted by one as described
				// above, and the video type is always AlwaysOnEveryone whatever the boxes show.
				settings = new CollaborationSettings(this.tb_conftopic.Text,
					this.tb_confpassword.Text,
					this.cb_confpublic.Checked,
					this.tb_confId.Text,
					this.rbt_confstartnow.Checked,
					startDateTime,
					layoutType,
					this.cb_confshowuserslist.Checked,
					this.cb_confchangelayout.Checked,
					VideoType.AlwaysOnEveryone,
					true); // Default to true for the first time calling.

				// Always enable video.
				settings.IsVideoEnabled = true;

				ArrayList tempChatSetting = new ArrayList();

				// With every chat option off, Chats becomes an empty array rather than null.
				if (this.cb_confchatwitheveryone.Checked)
				{
					// The corresponding room should be the internal all-users-chatroom.
					tempChatSetting.Add(new ChatRoomSettings((int)ChatParticipantType.Participants,
						LocalizationHelper.LoadString("participants", YA3.ResourceHelper.GetResourceManager())));
				}

				// The chat choice is recognised by comparing the displayed localized text, so
				// these keys must match the ones used to fill the box. "None" matches neither
				// branch and adds no private room.
				if (chattypeSelectedString == LocalizationHelper.LoadString(ChatType.HostsOnly.ToString(), resource))
				{
					// Adds a private room limited to hosts, titled with a localized caption.
					tempChatSetting.Add(new ChatRoomSettings((int)ChatParticipantType.Hosts,
						LocalizationHelper.LoadString("rs_hosts", YA3.ResourceHelper.GetResourceManager())));
				}
				else if (chattypeSelectedString == LocalizationHelper.LoadString(ChatType.HostsAndPresenters.ToString(), resource))
				{
					// Hosts and presenters share one room, so their participant kinds are combined
					// with a bitwise OR of their integer values.
					tempChatSetting.Add(new ChatRoomSettings((int)ChatParticipantType.Hosts|(int)ChatParticipantType.Presenters,
															 LocalizationHelper.LoadString("rs_hosts_and_presenters", YA3.ResourceHelper.GetResourceManager())));
				}

				// The typed ToArray turns the list into a ChatRoomSettings array; it holds zero,
				// one or two rooms.
				settings.Chats = (ChatRoomSettings[])tempChatSetting.ToArray(typeof(ChatRoomSettings));
			}
			else //Cancel
			{
				// If there is need to make params for cancel operation.
				settings = new CollaborationSettings( null, 
					null,
					false,
					null,
					false,
					DateTime.Now,
					LayoutType.Style1,
					false,
					false,
					VideoType.AlwaysOnEveryone,
					true);
			}

			// Hide settings window now.
			this.Hide();

			// Set it before event fires.
			this.collabSettings = settings;

			// Expose event.
			SyriFen.Library.Events.FireAsync (this.windowClosedHandler, new object[] { type, settings });

			// Cancel never fails validation, so only Start and Start-and-join can keep the dialog
			// open.
			return true;
		}

		private DateTime GetDateTime()
		{
			// The year box lists consecutive years, so its index is an offset from the current
			// year: index 2 means two years from now.
			int year = this.cb_confstartonyear.SelectedIndex + DateTime.Now.Year;
			// Month and day boxes list their values from 1 upward, so index 0 is month or day 1.
			int month = this.cb_confstartonmonth.SelectedIndex + 1; // Not 0 indexed
			// Index 0 is day 1, so index 30 is day 31.
			int day = this.cb_confstartonday.SelectedIndex + 1; // Not 0 indexed
			// The minute list starts at "00", so the index is the minute itself.
			int min = this.cb_confstartonminute.SelectedIndex;
			// The hour list starts at "01", so index 0 gives hour 1 and index 11 gives hour 12.
			int hour = this.cb_confstartonhour.SelectedIndex + 1;
			// Converts the 12-hour boxes to 24-hour time: 12 AM gives 0, 12 PM stays 12, 3 PM
			// gives 15, 3 AM stays 3.
			if (this.cb_confstartonampm.SelectedIndex == 1)	// pm
			{
				if (hour < 12) hour += 12;
			}
			else if (hour == 12)	// midnight
			{
				hour = 0;
			}
			// Seconds are always zero. An invalid day for the chosen month makes this constructor
			// throw, which the caller reports.
			return new DateTime(year, month, day, hour, min, 0);
		}

		protected override bool ProcessCmdKey (ref Message msg, Keys keyData)
		{
			// Only key-down messages are inspected, so key-up and character messages go straight
			// to the base class.
			if (msg.Msg == SyriFen.YA3.UI.WM_SYSKEYDOWN || msg.Msg == SyriFen.YA3.UI.WM_KEYDOWN)
			{
				switch (keyData) 
				{
					// Alt+F4 is taken here so it goes through OnClose and listeners get Cancel
					// instead of a bare close.
					case Keys.F4 | Keys.Alt:
						this.OnClose ();
						// Returning true marks the key as handled, so the base class does not
						// close the form itself.
						return true;
				}
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		#region Sidebar Dimmed
		protected override void OnActivated (EventArgs e)
		{
			// The sidebar is drawn undimmed while the window is active and dimmed in OnDeactivate.
			this.sideBarControl1.Dimmed = false;

			base.OnActivated (e);
		}

		protected override void OnDeactivate (EventArgs e)
		{
			this.sideBarControl1.Dimmed = true;

			base.OnDeactivate (e);
		}
		#endregion

		protected override void OnClosing (CancelEventArgs e)
		{
			// A minimized window reports an off-screen location, so saving it then would reopen
			// the window out of view.
			if (this.WindowState != FormWindowState.Minimized)
			{
				// Save the window location.
				object svc = App.ServiceRegistry.Lookup ("SyriFen.Framework.StoreService");
				if (svc != null)
				{
					StoreService store = (StoreService)svc;

					// The key matches the one read in the constructor, so each window type keeps
					// its own position.
					store [GetType ().FullName + ":WindowLocation"] = this.Location;
				}
			}

			// The base call runs after saving, so handlers that cancel the close still find the
			// position stored.
			base.OnClosing (e);
		}
		#endregion

		#region event hooks and property set/display
		/// <summary>
		/// Wraps the private delegate field that ValidateContentAndFireEvent passes to
		/// Events.FireAsync.
		/// </summary>
		public event WindowClosedEventHandler WindowClosed
		{
			// Synchronized add and remove keep subscriptions from different threads from losing
			// each other.
			[MethodImpl (MethodImplOptions.Synchronized)]
			add { this.windowClosedHandler += value; }
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove { this.windowClosedHandler -= value; }
		}

		public string JoinCollabURLPrefix
		{
			get{ return this.joinCollabURLPrefix; }
			// Sets the prefix and rebuilds the link text straight away.
			set
			{
				this.joinCollabURLPrefix = value;
				// Setting the prefix rebuilds the link at once so the text box never shows a stale
				// prefix.
				if (this.joinCollabURLPrefix == null)
					this.tb_conflinkid.Text = this.tb_confId.Text;
				else
					this.tb_conflinkid.Text = this.joinCollabURLPrefix + this.tb_confId.Text;
			}
		}

		/// <summary>
		/// Null until a button or close path has run; after Cancel it holds settings whose topic,
		/// password and ID are null.
		/// </summary>
		public CollaborationSettings CollabSettings
		{
			get { return collabSettings; }
		}

		/// <summary>
		/// Write-only; the constructor calls it with false to set the default state. The enabled
		/// and checked states of the chat, layout and user-list options all follow its inverse.
		/// </summary>
		public bool VideoOnly{
			set{
				this.cb_confprivatetextchat.Enabled = !value;
				this.label13.Enabled = !value;
				this.cb_confchatwitheveryone.Enabled = !value;
				// Video-only mode forces the chat, layout-change and user-list options off and
				// selects the video-only layout; leaving it turns them back on and selects the
				// first layout.
				this.cb_confchatwitheveryone.Checked = !value;
				this.cb_confdefaultlayout.Enabled = !value;
				this.cb_confchangelayout.Enabled = !value;	
				this.cb_confchangelayout.Checked = !value;
				this.cb_confshowuserslist.Enabled = !value;	
				this.cb_confshowuserslist.Checked = !value;
				if (value)
					this.cb_confdefaultlayout.SelectedItem = LocalizationHelper.LoadString("collab_layout_videoonly" , YA3.ResourceHelper.GetResourceManager());
				else
					this.cb_confdefaultlayout.SelectedItem = LocalizationHelper.LoadString("collab_layout_style1" , YA3.ResourceHelper.GetResourceManager());
				if (value)
				{
					this.titlebarControl1.Text = LocalizationHelper.LoadString("collab_SettingsWindow_Title_Video" , YA3.ResourceHelper.GetResourceManager());
					// The form's own Text mirrors the title bar, so the taskbar shows the same
					// caption.
					this.Text = this.titlebarControl1.Text;
				}
				else
				{
					this.titlebarControl1.Text = LocalizationHelper.LoadString("collab_SettingsWindow_Title_Collab" , YA3.ResourceHelper.GetResourceManager());
					this.Text = this.titlebarControl1.Text;
				}
				// Repaints at once so the new title and enabled states appear together.
				this.Refresh();
			}
		}

		#region overrides
		/// <summary>
		/// Give the window a system menu and a minimize box, but no maximize box.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				// Starts from the base parameters so the borderless style and other flags set
				// elsewhere are kept.
				CreateParams createParams = base.CreateParams;

				// 0x000A0000 is WS_SYSMENU (0x00080000) plus WS_MINIMIZEBOX (0x00020000), giving
				// the borderless form a taskbar menu and a minimize command.
				createParams.Style |= 0x000A0000; // WS_SYSMENU | WS_MINIMIZEBOX.
				createParams.Style &= ~0x00010000; // Remove WS_MAXIMIZEBOX.

				// The edited style applies whenever the window handle is created.
				return createParams;
			}
		}
		#endregion
		#endregion

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Help is shown only when the action list service is available; otherwise the request
			// simply goes to the base handler.
			ActionListService action = App.ServiceRegistry.Lookup (typeof (ActionListService).FullName) as ActionListService;
			if (action != null)
				action.ExecuteAction ("ShowHelp", this, new object[] { "CollabWCustom.html" } );
			// The base handler runs in either case.
			base.OnHelpRequested (hevent);
		}

		// Collaboration event and delegate.
		public enum StartTypeEnum {Cancel = 0, Start = 1, StartAndJoin = 2}
		/// <summary>
		/// Receives the start type and the settings built for it; for Cancel these are placeholder
		/// settings with null strings and both checkboxes false.
		/// </summary>
		public delegate void WindowClosedEventHandler (StartTypeEnum action, CollaborationSettings args);
		/// <summary>
		/// Stays null until a listener subscribes through WindowClosed.
		/// </summary>
		private WindowClosedEventHandler windowClosedHandler = null;
	}
}
