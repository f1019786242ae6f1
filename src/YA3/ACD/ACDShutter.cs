/*
 * A docked ACD panel shows an agent's login, busy or available state, call reason and
 * supervisor-help choices in four combos, and turns the user's picks into events (LoggedIn,
 * MadeBusy, AccountCodeSet, GotHelp, SupervisorAdded, AgentAdded, TimerCancelled) raised through
 * Events.FireAsync. The owner fills the lists through Agents, Supervisors, SetBusyReasons and
 * SetCallReasons, calls Init with the current agent and busy flag, and then drives the display
 * through Busy, IsLoggedIn, InACD, Enabled and the status and timer setters. The Starting counter
 * keeps selection handlers from raising events while code changes the combos. Several setters pass
 * their UI work to App.MainUIThread.Execute, and a one-second WinForms timer shows elapsed time in
 * TimerLabel as minutes:seconds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Framework;
using SyriFen.Controls.Services;
using SyriFen.Controls.Library;
using SyriFen.Controls;
using SyriFen.Text;

namespace SyriFen.YA3.ACD
{
	/// <summary>
	/// Summary description for ACDShutter.
	/// </summary>
	public class ACDShutter : ShutterWindow
	{
		public delegate void        LoggedInEventHandler( object sender, LoginEventArgs args );
		public event LoggedInEventHandler    LoggedIn;

		public delegate void        MadeBusyEventHandler( object sender, MakeBusyEventArgs args );
		public event MadeBusyEventHandler    MadeBusy;

		public delegate void        TimerCancelledEventHandler( object sender );
		public event TimerCancelledEventHandler    TimerCancelled;

		public delegate void        GotHelpEventHandler( object sender, GetHelpEventArgs args );
		public event GotHelpEventHandler    GotHelp;

		public delegate void        AccountCodeSetEventHandler( object sender, AccountCodeEventArgs args );
		public event AccountCodeSetEventHandler   AccountCodeSet;

		public delegate void        SupervisorAddedEventHandler( object sender );
		public event SupervisorAddedEventHandler  SupervisorAdded;

		public delegate void		AgentAddedEventHandler( object sender, AgentEventArgs args );
		public event AgentAddedEventHandler  AgentAdded;

		/// <summary>
		/// Lock that guards m_startingRequest, so Starting can be set and read from more than one
		/// thread.
		/// </summary>
		private Object              m_synchObject = new Object();

		private EllipsisLabel LoginStatusLeftLabel;
		private EllipsisLabel ReasonLabel;
		private EllipsisLabel CallReasonLabel;
		private EllipsisLabel GetHelpLabel;
		private EllipsisLabel StatusLeftLabel;
		private EllipsisLabel StatusRightLabel;
		private EllipsisLabel LoginLabel;
		private EllipsisLabel TimerLabel;
		private System.Windows.Forms.Panel ParentPanel;
		private MirrorablePanel AgentPanel;
		private MirrorablePanel AvailabilityPanel;
		private MirrorablePanel GetHelpPanel;
		private MirrorablePanel CallReasonPanel;
		private MirrorablePanel StatusPanel;
		private ComboBoxControl AgentCombo;
		private ComboBoxControl SupervisorCombo;
		private ComboBoxControl CallReasonCombo;
		private AvailabilityCombo AvailCombo;

		private SyriFen.Controls.IconControl m_StatusIcon;
		private readonly System.Resources.ResourceManager m_ResourceManager;

		private readonly System.Reflection.Assembly assembly;

		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// Zero when idle and negative while setup is in progress. Each Starting = true lowers it
		/// by one, and each Starting = false raises it back toward zero.
		/// </summary>
		private int m_startingRequest;
        /// <summary>
        /// Set when the availability combo raised its own make-busy. The Busy setter reads and
        /// clears it, so a busy state the user picked keeps its reason text in the combo.
        /// </summary>
        private bool m_BusyPending;

		/// <summary>
		/// When true, the next make-busy from the availability combo is not forwarded as MadeBusy,
		/// and the flag is cleared.
		/// </summary>
		private bool m_SuppressAvailabilityEvent;

		private bool m_Busy;
		private bool m_Enabled;
		private bool m_LoggedIn;
		/// <summary>
		/// Starts true. The InACD setter sets it to the opposite of InACD.
		/// </summary>
		private bool m_BusyAvailable = true;
	    /// <summary>
	    /// Elapsed-time counter shown in TimerLabel. Seconds are carried into m_Minutes only when
	    /// SecondsToText runs.
	    /// </summary>
	    private int m_Seconds;
	    private int m_Minutes;
		private bool m_InACD;

		private string m_Status;

		// Reason string to use when there is no reason code for the
		// current state.  For backward compatibility, this can default
		// to an empty string.
		// Reasons include:
		//  DND call
		//  On a call
		//  Not Ready
		private string m_NoReasonString;

		private System.Windows.Forms.ContextMenuStrip contextMenu1;
		private System.Windows.Forms.ToolStripMenuItem alwaysOnTopMenuItem;
		
		/// <summary>
		/// Owner form stored while always-on-top is checked. It is put back as Owner on the second
		/// click.
		/// </summary>
		private System.Windows.Forms.Form savedOwnerForm;
		/// <summary>
		/// Window size limits saved by OnAvailComboResized and put back by OnAvailComboRestored.
		/// </summary>
		private System.Drawing.Size		m_OriginalMaxSize;
		private System.Drawing.Size		m_OriginalMinSize;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public string NoReasonString
		{
			get	{ return m_NoReasonString;	}
			set	{ m_NoReasonString = value;	}
		}

		public ACDShutter()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ResourceManager rm = new ResourceManager( typeof( ACDShutter ) );
			// The window title is the grab panel's display name, " - ", then the trimmed product
			// name.
			Text = rm.GetString( "yaGrabPanel1.DisplayName" ) + " - " + LocalizationHelper.LoadString( "productname", ResourceHelper.GetResourceManager() ).Trim();

			assembly = System.Reflection.Assembly.GetExecutingAssembly();
			m_ResourceManager = ResourceHelper.GetResourceManager();

			// Makes the docked content 4 pixels shorter than the window.
			dockablePanel.Height = Height - 4;
			LoadState();

			m_StatusIcon.OnImage = Gfx.LoadImage( assembly, "SyriFen.YA3.Resources.ACD_Log_in.gif" );
			m_StatusIcon.OffImage = Gfx.LoadImage( assembly, "SyriFen.YA3.Resources.ACD_Log_in.gif" );
			m_StatusIcon.Color = AppColors.Surface;
			OnStockPaintObjectsChanged();

			TimerLabel.Text = string.Empty;
			TimerLabel.Visible = true;

			m_NoReasonString = GetString( "noreason" );

			m_Enabled = true; // First toggling should make it disabled!!!

			// Colours are applied again on every appearance change. Size changes of the content
			// panel refit the combo drop-down widths and the status label split.
			AppearanceService.Instance.Change += OnStockPaintObjectsChanged;
			ParentPanel.SizeChanged += OnACDShutterSizeChanged;

			AgentCombo.LastItem = GetString( "additem" );
			
			//this is needed only if the panel is expanded
			if(ParentPanel != null)
			{
				this.ParentPanel.Visible = !this.Collapsed;
			}
		}

		/// <summary>
		/// Empties all four lists but leaves texts, flags and the timer as they are.
		/// </summary>
		public void Reset()
		{
			AgentCombo.Items.Clear();

			AvailCombo.Clear();
			SupervisorCombo.Items.Clear();
			CallReasonCombo.Items.Clear();
		}

		/// <summary>
		/// Returns a new ACDEntity only when a non-empty agent number is missing from AgentCombo.
		/// It returns null when the agent is already listed or no agent is given. An empty agent
		/// string means logged out.
		/// </summary>
		public ACDEntity Init( string agent, bool busy )
		{
			// Suppresses the selection handlers while the combos are set up, so no LoggedIn or
			// GotHelp events fire during Init.
			Starting = true;
			ACDEntity sp= null;

			m_Busy = busy;
			m_LoggedIn = agent.Length > 0;

			if( m_LoggedIn )
			{
				sp = SetAgent( agent );
			}

			SetLoggedIn();
			SetBusy();

			SetSupervisorComboState( false );

			// These events let the availability combo lock the window size while it is resized,
			// and undo the lock afterwards.
			AvailCombo.OnResizedEvent += new AvailabilityCombo.ResizedEvent(OnAvailComboResized);
			AvailCombo.OnRestoredEvent += new AvailabilityCombo.RestoredEvent(OnAvailComboRestored);

		
			AdjustWidthOfReasonCombo(AvailCombo);
			AdjustWidthOfEntityCombo(SupervisorCombo);
			AdjustWidthOfReasonCombo(CallReasonCombo);
			AdjustWidthOfEntityCombo(AgentCombo);
			Starting = false;

			return sp;
		}
		
		/// <summary>
		/// Sets the drop-down width to the widest item text plus 16 pixels, kept between 100 pixels
		/// and ParentPanel's width. For example, a 70-pixel widest text gives 86, which is raised
		/// to 100. An empty list uses the combo's own width. Every item must be an IReason, or the
		/// foreach cast throws.
		/// </summary>
		private void AdjustWidthOfReasonCombo(ComboBoxControl combo)
		{
			using (Graphics gr = combo.CreateGraphics())
			{
				int maxWidth = 0;
				if (combo.Items.Count > 0)
				{
					foreach (IReason reason in combo.Items)
					{
						Size size = gr.MeasureString(reason.ToString(),combo.Font).ToSize();
						int realWidth = size.Width + 16;
						if(realWidth > maxWidth)
							maxWidth = realWidth;
						
					}
					// The panel-width cap is tested first, so it wins even when the panel is
					// narrower than 100 pixels.
					if(maxWidth > ParentPanel.Width)
						combo.DropDownWidth = ParentPanel.Width;
					else if(maxWidth < 100)
						combo.DropDownWidth = 100;
					else
						combo.DropDownWidth = maxWidth;
				}
				else
					combo.DropDownWidth = combo.Width;
			}
		}

		/// <summary>
		/// Same measure as AdjustWidthOfReasonCombo but with no 100-pixel minimum. Items may be any
		/// object and are measured by ToString.
		/// </summary>
		private void AdjustWidthOfEntityCombo(ComboBoxControl combo)
		{
			using (Graphics gr = combo.CreateGraphics())
			{
				int maxWidth = 0;
				if (combo.Items.Count > 0)
				{
					// The loop runs over a copy of the items, not the combo's live collection.
					ArrayList items = new ArrayList(combo.Items);
					foreach(object item in items)
					{
						Size size = gr.MeasureString(item.ToString(),combo.Font).ToSize();
						int realWidth = size.Width + 16;
						if(realWidth > maxWidth)
							maxWidth = realWidth;
						
					}
					if(maxWidth > ParentPanel.Width)
						combo.DropDownWidth = ParentPanel.Width;
					else
						combo.DropDownWidth = maxWidth;
				}
				else
					combo.DropDownWidth = combo.Width;
			}
		}

		/// <summary>
		/// True while at least one Starting = true has not yet been matched. For example, two sets
		/// of true give -2, and one false then leaves -1, still starting. A false at zero is
		/// ignored, so the counter never goes positive.
		/// </summary>
		public bool Starting
		{
			get
			{
				lock ( m_synchObject )
				{
					return ( m_startingRequest < 0 );
				}
			}
			set
			{
				lock ( m_synchObject )
				{
					if ( value )
					{
						--m_startingRequest;
					}
					else if ( m_startingRequest < 0 )
					{
						++m_startingRequest;
					}
				}
			}
		}

		/// <summary>
		/// An empty group shows the "noactiveacd" text. Otherwise the "incomingfrom" text is
		/// followed by a space and the group.
		/// </summary>
		public void SetStatus( string group )
		{
			if ( group.Length == 0 )
			{
				m_Status = GetString( "noactiveacd" );
			}
			else
			{
				m_Status = GetString( "incomingfrom" ) + " " + group;
			}
			StatusRightLabel.Text = m_Status;
		}

		public void ClearStatus()
		{
			m_Status = string.Empty;
			StatusRightLabel.Text = m_Status;
		}

		public string Status
		{
			get
			{
				return m_Status;
			}
			set
			{
				m_Status = value;
				StatusRightLabel.Text = m_Status;
			}
		}

		/// <summary>
		/// Reports the one-second timer's state, which StartTimer and StopTimer switch.
		/// </summary>
		public bool WorkTimerOn
		{
			get
			{
				return ( timer.Enabled );
			}
		}

		/// <summary>
		/// The loop doesn't stop at a match, so when numbers repeat the last matching item is
		/// selected. Nothing changes if no item matches.
		/// </summary>
		public void SetAgentCombo( string agent )
		{
			for ( int i = 0; i < AgentCombo.Items.Count; ++i )
			{
				ACDEntity sp = AgentCombo.Items[i] as ACDEntity;
				if ( ( sp != null ) && ( agent == sp.Number ) )
				{
					AgentCombo.SelectedIndex = i;
				}
			}
		}

		/// <summary>
		/// Selects the first item whose Number equals agent. i reaches last only when no item
		/// matched, including when the list is empty. In that case an enabled entity with an empty
		/// label is returned, and this method does not add it to the combo.
		/// </summary>
		public ACDEntity SetAgent( string agent )
		{
			ACDEntity sp = null;
			int last = AgentCombo.Items.Count;
			int i;
			for ( i = 0; i < last; ++i )
			{
				ACDEntity entity = AgentCombo.Items[i] as ACDEntity;
				if ( ( entity != null ) && ( agent == entity.Number ) )
				{
					AgentCombo.SelectedIndex = i;
					break;
				}
			}
			if ( i == last )
			{
				sp = new ACDEntity( agent, string.Empty, true );
			}
			return sp;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaches the size handler added in the constructor.
				ParentPanel.SizeChanged -= new System.EventHandler(OnACDShutterSizeChanged);
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ACDShutter));
			this.AvailCombo = new SyriFen.YA3.ACD.AvailabilityCombo();
			this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.alwaysOnTopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LoginStatusLeftLabel = new SyriFen.Controls.EllipsisLabel();
			this.CallReasonLabel = new SyriFen.Controls.EllipsisLabel();
			this.ReasonLabel = new SyriFen.Controls.EllipsisLabel();
			this.LoginLabel = new SyriFen.Controls.EllipsisLabel();
			this.AgentCombo = new SyriFen.Controls.ComboBoxControl();
			this.CallReasonCombo = new SyriFen.Controls.ComboBoxControl();
			this.SupervisorCombo = new SyriFen.Controls.ComboBoxControl();
			this.TimerLabel = new SyriFen.Controls.EllipsisLabel();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.AgentPanel = new SyriFen.Controls.MirrorablePanel();
			this.AvailabilityPanel = new SyriFen.Controls.MirrorablePanel();
			this.GetHelpPanel = new SyriFen.Controls.MirrorablePanel();
			this.GetHelpLabel = new SyriFen.Controls.EllipsisLabel();
			this.CallReasonPanel = new SyriFen.Controls.MirrorablePanel();
			this.ParentPanel = new System.Windows.Forms.Panel();
			this.StatusPanel = new SyriFen.Controls.MirrorablePanel();
			this.StatusLeftLabel = new SyriFen.Controls.EllipsisLabel();
			this.StatusRightLabel = new SyriFen.Controls.EllipsisLabel();
			this.m_StatusIcon = new SyriFen.Controls.IconControl();
			this.yaGrabPanel1.SuspendLayout();
			this.dockablePanel.SuspendLayout();
			this.contextMenu1.SuspendLayout();
			this.AgentPanel.SuspendLayout();
			this.AvailabilityPanel.SuspendLayout();
			this.GetHelpPanel.SuspendLayout();
			this.CallReasonPanel.SuspendLayout();
			this.ParentPanel.SuspendLayout();
			this.StatusPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			// 
			// yaGrabPanel1
			// 
			this.yaGrabPanel1.ContextMenuStrip = this.contextMenu1;
			this.yaGrabPanel1.Controls.Add(this.LoginStatusLeftLabel);
			this.yaGrabPanel1.Controls.Add(this.shutterControl1);
			this.yaGrabPanel1.Controls.Add(this.ParentPanel);
			this.yaGrabPanel1.Controls.Add(this.m_StatusIcon);
			this.yaGrabPanel1.Controls.Add(this.TimerLabel);
			resources.ApplyResources(this.yaGrabPanel1, "yaGrabPanel1");
			this.yaGrabPanel1.DisplayNameX = 29;
			this.yaGrabPanel1.HasGrabHandleOnLeftSide = true;
			this.yaGrabPanel1.Name = "yaGrabPanel1";
			this.yaGrabPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnYAGrabPanel1MouseDown);
			this.yaGrabPanel1.Controls.SetChildIndex(this.TimerLabel, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.m_StatusIcon, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.ParentPanel, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.shutterControl1, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.LoginStatusLeftLabel, 0);
			// 
			// dockablePanel
			// 
			this.dockablePanel.HelpString = "ACD.html";
			resources.ApplyResources(this.dockablePanel, "dockablePanel");
			// 
			// AvailCombo
			// 
			resources.ApplyResources(this.AvailCombo, "AvailCombo");
			this.AvailCombo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.AvailCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.AvailCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.AvailCombo.DropDownWidth = 100;
			this.AvailCombo.FixedWidth = false;
			this.AvailCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			this.AvailCombo.MaxTextLength = 256;
			this.AvailCombo.Name = "AvailCombo";
			this.AvailCombo.SelectionStart = 0;
			this.AvailCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.AvailCombo.TextAlignment = System.Drawing.StringAlignment.Far;
			this.AvailCombo.OnMakeBusyEvent += new SyriFen.YA3.ACD.AvailabilityCombo.MakeBusyEvent(this.AvailCombo_OnMakeBusyEvent);
			this.AvailCombo.OnCancelTimerEvent += new SyriFen.YA3.ACD.AvailabilityCombo.CancelTimerEvent(this.AvailCombo_OnCancelTimerEvent);
			this.AvailCombo.OnCancelBusyEvent += new SyriFen.YA3.ACD.AvailabilityCombo.CancelBusyEvent(this.AvailCombo_OnCancelBusyEvent);
			// 
			// contextMenu1
			// 
			this.contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alwaysOnTopMenuItem});
			this.contextMenu1.Name = "contextMenu1";
			this.contextMenu1.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.OnContextMenu1_Closed);
			resources.ApplyResources(this.contextMenu1, "contextMenu1");
			// 
			// alwaysOnTopMenuItem
			// 
			this.alwaysOnTopMenuItem.MergeIndex = 0;
			this.alwaysOnTopMenuItem.Name = "alwaysOnTopMenuItem";
			resources.ApplyResources(this.alwaysOnTopMenuItem, "alwaysOnTopMenuItem");
			this.alwaysOnTopMenuItem.Click += new System.EventHandler(this.OnAlwaysOnTopMenuItemClick);
			// 
			// LoginStatusLeftLabel
			// 
			resources.ApplyResources(this.LoginStatusLeftLabel, "LoginStatusLeftLabel");
			this.LoginStatusLeftLabel.BackColor = System.Drawing.Color.Transparent;
			this.LoginStatusLeftLabel.Name = "LoginStatusLeftLabel";
			this.LoginStatusLeftLabel.WordWrap = false;
			// 
			// CallReasonLabel
			// 
			resources.ApplyResources(this.CallReasonLabel, "CallReasonLabel");
			this.CallReasonLabel.Name = "CallReasonLabel";
			this.CallReasonLabel.WordWrap = false;
			// 
			// ReasonLabel
			// 
			resources.ApplyResources(this.ReasonLabel, "ReasonLabel");
			this.ReasonLabel.Name = "ReasonLabel";
			this.ReasonLabel.WordWrap = false;
			// 
			// LoginLabel
			// 
			resources.ApplyResources(this.LoginLabel, "LoginLabel");
			this.LoginLabel.Name = "LoginLabel";
			this.LoginLabel.WordWrap = false;
			// 
			// AgentCombo
			// 
			resources.ApplyResources(this.AgentCombo, "AgentCombo");
			this.AgentCombo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.AgentCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.AgentCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.AgentCombo.DropDownWidth = 100;
			this.AgentCombo.FixedWidth = false;
			this.AgentCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			this.AgentCombo.MaxTextLength = 32767;
			this.AgentCombo.Name = "AgentCombo";
			this.AgentCombo.SelectionStart = 0;
			this.AgentCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.AgentCombo.TextAlignment = System.Drawing.StringAlignment.Far;
			this.AgentCombo.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.AgentCombo_LastItemSelected);
			this.AgentCombo.SelectedIndexChanged += new System.EventHandler(this.OnAgentComboSelectedIndexChanged);
			// 
			// CallReasonCombo
			// 
			resources.ApplyResources(this.CallReasonCombo, "CallReasonCombo");
			this.CallReasonCombo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.CallReasonCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.CallReasonCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CallReasonCombo.DropDownWidth = 100;
			this.CallReasonCombo.FixedWidth = false;
			this.CallReasonCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			this.CallReasonCombo.MaxTextLength = 32767;
			this.CallReasonCombo.Name = "CallReasonCombo";
			this.CallReasonCombo.SelectionStart = 0;
			this.CallReasonCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.CallReasonCombo.TextAlignment = System.Drawing.StringAlignment.Far;
			this.CallReasonCombo.SelectedIndexChanged += new System.EventHandler(this.OnCallReasonComboSelectedIndexChanged);
			// 
			// SupervisorCombo
			// 
			resources.ApplyResources(this.SupervisorCombo, "SupervisorCombo");
			this.SupervisorCombo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.SupervisorCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.SupervisorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SupervisorCombo.DropDownWidth = 100;
			this.SupervisorCombo.FixedWidth = false;
			this.SupervisorCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			this.SupervisorCombo.MaxTextLength = 32767;
			this.SupervisorCombo.Name = "SupervisorCombo";
			this.SupervisorCombo.SelectionStart = 0;
			this.SupervisorCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.SupervisorCombo.TextAlignment = System.Drawing.StringAlignment.Far;
			this.SupervisorCombo.SelectedIndexChanged += new System.EventHandler(this.OnSupervisorComboSelectedIndexChanged);
			// 
			// TimerLabel
			// 
			resources.ApplyResources(this.TimerLabel, "TimerLabel");
			this.TimerLabel.BackColor = System.Drawing.Color.Transparent;
			this.TimerLabel.Name = "TimerLabel";
			this.TimerLabel.WordWrap = false;
			// 
			// timer
			// 
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// AgentPanel
			// 
			resources.ApplyResources(this.AgentPanel, "AgentPanel");
			this.AgentPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
			this.AgentPanel.Controls.Add(this.AgentCombo);
			this.AgentPanel.Controls.Add(this.LoginLabel);
			this.AgentPanel.Name = "AgentPanel";
			// 
			// AvailabilityPanel
			// 
			resources.ApplyResources(this.AvailabilityPanel, "AvailabilityPanel");
			this.AvailabilityPanel.Controls.Add(this.AvailCombo);
			this.AvailabilityPanel.Controls.Add(this.ReasonLabel);
			this.AvailabilityPanel.Name = "AvailabilityPanel";
			// 
			// GetHelpPanel
			// 
			resources.ApplyResources(this.GetHelpPanel, "GetHelpPanel");
			this.GetHelpPanel.Controls.Add(this.SupervisorCombo);
			this.GetHelpPanel.Controls.Add(this.GetHelpLabel);
			this.GetHelpPanel.Name = "GetHelpPanel";
			// 
			// GetHelpLabel
			// 
			resources.ApplyResources(this.GetHelpLabel, "GetHelpLabel");
			this.GetHelpLabel.Name = "GetHelpLabel";
			this.GetHelpLabel.WordWrap = false;
			// 
			// CallReasonPanel
			// 
			resources.ApplyResources(this.CallReasonPanel, "CallReasonPanel");
			this.CallReasonPanel.Controls.Add(this.CallReasonLabel);
			this.CallReasonPanel.Controls.Add(this.CallReasonCombo);
			this.CallReasonPanel.Name = "CallReasonPanel";
			// 
			// ParentPanel
			// 
			resources.ApplyResources(this.ParentPanel, "ParentPanel");
			this.ParentPanel.Controls.Add(this.StatusPanel);
			this.ParentPanel.Controls.Add(this.AgentPanel);
			this.ParentPanel.Controls.Add(this.AvailabilityPanel);
			this.ParentPanel.Controls.Add(this.GetHelpPanel);
			this.ParentPanel.Controls.Add(this.CallReasonPanel);
			this.ParentPanel.Name = "ParentPanel";
			// 
			// StatusPanel
			// 
			resources.ApplyResources(this.StatusPanel, "StatusPanel");
			this.StatusPanel.Controls.Add(this.StatusLeftLabel);
			this.StatusPanel.Controls.Add(this.StatusRightLabel);
			this.StatusPanel.Name = "StatusPanel";
			// 
			// StatusLeftLabel
			// 
			resources.ApplyResources(this.StatusLeftLabel, "StatusLeftLabel");
			this.StatusLeftLabel.Name = "StatusLeftLabel";
			this.StatusLeftLabel.WordWrap = false;
			// 
			// StatusRightLabel
			// 
			resources.ApplyResources(this.StatusRightLabel, "StatusRightLabel");
			this.StatusRightLabel.Name = "StatusRightLabel";
			this.StatusRightLabel.WordWrap = false;
			this.StatusRightLabel.TextChanged += new System.EventHandler(this.StatusRightLabel_TextChanged);
			// 
			// m_StatusIcon
			// 
			resources.ApplyResources(this.m_StatusIcon, "m_StatusIcon");
			this.m_StatusIcon.BackColor = System.Drawing.Color.Transparent;
			this.m_StatusIcon.Color = null;
			this.m_StatusIcon.Name = "m_StatusIcon";
			this.m_StatusIcon.OffImage = null;
			this.m_StatusIcon.On = true;
			this.m_StatusIcon.OnImage = null;
			this.m_StatusIcon.TabStop = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "ACDShutter";
			this.Controls.SetChildIndex(this.sideBarControl1, 0);
			this.Controls.SetChildIndex(this.dockablePanel, 0);
			this.yaGrabPanel1.ResumeLayout(false);
			this.dockablePanel.ResumeLayout(false);
			this.contextMenu1.ResumeLayout(false);
			this.AgentPanel.ResumeLayout(false);
			this.AvailabilityPanel.ResumeLayout(false);
			this.GetHelpPanel.ResumeLayout(false);
			this.CallReasonPanel.ResumeLayout(false);
			this.ParentPanel.ResumeLayout(false);
			this.StatusPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Hides the combo area while the shutter is collapsed and shows it again when it is
		/// expanded.
		/// </summary>
		protected override void OnExpandCollapse( EventArgs e )
		{
			base.OnExpandCollapse (e);

			if(ParentPanel != null)
			{
				//this is needed only if the panel is collapsed          
				if( Collapsed )
				{
					ParentPanel.Visible = false;
				}
				else
				{
					ParentPanel.Visible = true;
				}
			}
		}

		/// <summary>
		/// The first context-menu item's check mark holds the toggle state. Unchecked means make
		/// the window topmost, and checked means restore it.
		/// </summary>
		private void OnAlwaysOnTopMenuItemClick( object sender, EventArgs e )
		{
			System.Windows.Forms.ToolStripMenuItem ctxMenuItem = this.contextMenu1.Items[0] as System.Windows.Forms.ToolStripMenuItem;
			int parentHandle;
			if ( !ctxMenuItem.Checked )
			{
				// The owner is detached before going topmost and restored on the second click;
				// savedOwnerForm is null until the first click. Mono unmaps a shown form whose owner
				// is taken away, so there the owner is kept (an owned window stays above there too).
				this.savedOwnerForm = this.Owner;
				if ( Type.GetType( "Mono.Runtime" ) == null )
				{
					this.Owner = null;
				}

				Win32Utility.SetWindowPos( this.Handle, new IntPtr( Win32Utility.HWND_TOPMOST ), 0, 0, 0, 0, Win32Utility.SWP_NOSIZE | Win32Utility.SWP_NOMOVE );

				// Follows the GWL_HWNDPARENT owner chain up to the top owner window, which then
				// gets this form's icon as its big icon.
				IntPtr childHandle = this.Handle;
				parentHandle = childHandle.ToInt32();
				int tempHandle = Win32Utility.GetWindowLong( this.Handle, Win32Utility.GWL_HWNDPARENT );
				while ( tempHandle != 0 )
				{
					parentHandle = tempHandle;
					tempHandle = Win32Utility.GetWindowLong( new IntPtr( tempHandle ), Win32Utility.GWL_HWNDPARENT );
				}

				Win32Utility.SendMessage( new IntPtr( parentHandle ), Win32Utility.WM_SETICON, Win32Utility.ICON_BIG, this.Icon.Handle.ToInt32() );

				this.savedOwnerForm.Activate();
				this.Activate();

			}
			else
			{
				this.Owner = this.savedOwnerForm;
				this.savedOwnerForm = null;
				Win32Utility.SetWindowPos( this.Handle, new IntPtr( Win32Utility.HWND_NOTOPMOST ), 0, 0, 0, 0, Win32Utility.SWP_NOSIZE | Win32Utility.SWP_NOMOVE );
			}
			// Flipped only after the window change, so the next click takes the other branch.
			ctxMenuItem.Checked = !ctxMenuItem.Checked;

		}

		/// <summary>
		/// The menu is attached only for a right-press in the top 38 pixels. Any press lower down,
		/// or with the left button held, detaches it.
		/// </summary>
		private void OnYAGrabPanel1MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// if the user clicked below the title area or if the left button is down, we are moving the dialog.
			if(e.Y > 38 || (MouseButtons & MouseButtons.Left) == MouseButtons.Left)
			{
				this.yaGrabPanel1.ContextMenuStrip = null;
				return;
			}
			this.yaGrabPanel1.ContextMenuStrip = this.contextMenu1;
		}

		private void OnContextMenu1_Closed( object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e )
		{
			// Detached once the menu closes, so a later right-click outside the title area doesn't
			// open it.
			this.yaGrabPanel1.ContextMenuStrip = null;

		}

		private void OnAvailComboResized(object sender)
		{
			m_OriginalMaxSize = MaximumSize;
			m_OriginalMinSize = MinimumSize;

			// Pins both limits to the current width and the saved maximum height, so the window
			// can't be resized until OnAvailComboRestored runs.
			Size bigSize = new Size(Width,m_OriginalMaxSize.Height);
			MaximumSize = bigSize;
			MinimumSize = bigSize;
		}

		private void OnAvailComboRestored(object sender)
		{
			MaximumSize = m_OriginalMaxSize;
			MinimumSize = m_OriginalMinSize;
		}

		private void AvailCombo_OnCancelBusyEvent( object sender )
		{
			//make not busy
			MakeBusyEventArgs MBEA = new MakeBusyEventArgs( 0, false );
			if ( MadeBusy != null )
			{
				SyriFen.Library.Events.FireAsync(MadeBusy,this,MBEA);
			}

		}

		private void AvailCombo_OnMakeBusyEvent( object sender, AvailabilityCombo.MakeBusyEventArgs args )
		{
			// Any running count stops when busy is chosen. The reason code from the combo is
			// passed on in MadeBusy.
			timer.Stop();

			if ( !m_SuppressAvailabilityEvent )
			{
				//make busy
				MakeBusyEventArgs MBEA = new MakeBusyEventArgs( args.Reason, true );
				if ( MadeBusy != null )
				{
					SyriFen.Library.Events.FireAsync(MadeBusy,this,MBEA);
				}
			}
			else
			{
				m_SuppressAvailabilityEvent = false;
			}
            // Set even when the event was suppressed, so the following Busy = true keeps the combo
            // text.
            m_BusyPending = true;
		}

		private void AvailCombo_OnCancelTimerEvent( object sender )
		{
			timer.Stop();

			if ( TimerCancelled != null )
			{
				SyriFen.Library.Events.FireAsync( TimerCancelled, this );
			}
		}

		/// <summary>
		/// Busy adds the busy overlay to the icon. Not busy shows "available" for a logged-in agent
		/// and empty text otherwise.
		/// </summary>
		private void  SetBusy() 
		{
			if ( m_Busy ) 
			{	
				// When Init passes a busy flag, this returns the counter from -1 to 0. The rest of
				// Init then runs with Starting false, and its own Starting = false leaves the
				// counter at 0.
				if ( Starting )
				{
					TimerLabel.Text = GetString( "noreason" );
					Starting = false;
				}

			    m_StatusIcon.OverlayImage = Gfx.LoadImage( assembly, "SyriFen.YA3.Resources.overlay_busy.gif" );
			}
			else
			{
				if( m_LoggedIn )
				{
					AvailCombo.Text = GetString( "available" );
					m_StatusIcon.OverlayImage = null;
				}
				else
				{
					AvailCombo.Text = string.Empty;
					m_StatusIcon.OverlayImage = null;
				}
			}
		}

		/// <summary>
		/// Logged out disables the availability combo and shows the "loggedout" text with the icon
		/// off. Logged in turns the icon on, sets busy or available texts, and resets the status
		/// line.
		/// </summary>
		private void SetLoggedIn()
		{
			if( !m_LoggedIn )
			{
				AgentCombo.Text = GetString( "loggedout" );
				m_StatusIcon.On = false;
				m_StatusIcon.OverlayImage = null;

				AvailCombo.Enabled = false;
				AvailCombo.Text = string.Empty;
			}
			else
			{
				AvailCombo.Enabled = true;

				m_StatusIcon.On = true;

				if( !m_Busy )
				{
					m_StatusIcon.OverlayImage = null;
					SetBusyString( string.Empty );
					AvailCombo.Text = GetString( "available" );
				}
				else
				{
                    m_StatusIcon.OverlayImage = Gfx.LoadImage( assembly, "SyriFen.YA3.Resources.overlay_busy.gif" );
					SetBusyString( GetString( "noreason" ) );
					SetAvailString( GetString( "noreason" ) );
				}

				Status = GetString( "noactiveacd" );
			}
		}

		/// <summary>
		/// Resets the count so the label shows "0:00" at once, then starts both this timer and the
		/// combo's own.
		/// </summary>
		private void StartTimer()
		{
			m_Seconds = 0;
			m_Minutes = 0;
			TimerLabel.Text = SecondsToText();
			timer.Enabled = true;
			timer.Start();
			AvailCombo.StartTimer();
		}

		public void StopTimer()
		{
			// While in an ACD call the last count stays visible. Otherwise the label is cleared.
			if ( !InACD )
			{
				TimerLabel.Text = string.Empty;
			}

			m_Seconds = 0;
			m_Minutes = 0;
			timer.Stop();
			timer.Enabled = false;
			AvailCombo.StopTimer();
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			// Only seconds grow here. For example, 59 becomes 60, and SecondsToText then turns it
			// into 1:00.
			m_Seconds++;

			TimerLabel.Text = SecondsToText();
		}

		private void OnCallReasonComboSelectedIndexChanged( object sender, EventArgs e )
		{
			// A cleared selection (index -1) or a change made while Starting raises nothing.
			// Otherwise the chosen reason's Code is sent as AccountCodeSet.
			if ( !Starting && ( CallReasonCombo.SelectedIndex != -1 ) )
			{
				IReason reason = CallReasonCombo.SelectedItem as IReason;
				if (reason != null)
				{
					AccountCodeEventArgs ACEA = new AccountCodeEventArgs( reason.Code );
					if ( AccountCodeSet != null )
					{
						SyriFen.Library.Events.FireAsync(AccountCodeSet,this,ACEA);
					}
				}
			}
		}

		private void OnSupervisorComboSelectedIndexChanged( object sender, EventArgs e )
		{
			if ( !Starting && ( SupervisorCombo.SelectedIndex != -1 ) )
			{
				ACDEntity sp = SupervisorCombo.SelectedItem  as ACDEntity;
				// An enabled entity with an empty Number is the "additem" entry that the
				// Supervisors setter adds, so it raises SupervisorAdded. Any other enabled entity
				// asks for help from its number.
				if ((sp != null) && (sp.Enabled))
				{
					if ( sp.Number.Length == 0 )
					{
						if ( SupervisorAdded != null )
						{
							SyriFen.Library.Events.FireAsync(SupervisorAdded,this);
						}
					}
					else
					{
						GetHelpEventArgs GHEA = new GetHelpEventArgs( sp.Number );
						if ( GotHelp != null )
						{
							SyriFen.Library.Events.FireAsync(GotHelp,this,GHEA);
						}
					}
				}
				else
				{
					// Disabled items can't stay selected, so the selection and text are cleared.
					SupervisorCombo.SelectedIndex = -1;
					SupervisorCombo.Text = string.Empty;
				}
			}

			//Clear Supervisor if previously selected when not in ACD
			if(!InACD)
			{
				SupervisorEnabled = false;
			}
		}

		/// <summary>
		/// Raised when the combo's last item, set to the "additem" text in the constructor, is
		/// picked.
		/// </summary>
		private void AgentCombo_LastItemSelected( object sender, EventArgs e )
		{
			if ( !Starting )
			{
				AgentEventArgs AEA = new AgentEventArgs();

				if ( AgentAdded != null )
				{
					SyriFen.Library.Events.FireAsync(AgentAdded,this,AEA);
				}
			}
		}

		private void OnAgentComboSelectedIndexChanged( object sender, EventArgs e )
		{
			if ( !Starting && ( AgentCombo.SelectedIndex != -1 ) )
			{
				ACDEntity sp = AgentCombo.SelectedItem as ACDEntity;
				// Matches by localized label. The "loggedout" entry from the Agents setter sends a
				// logout with number "0", and any entry but "additem" sends a login with its
				// Number.
				if ( ( sp != null ) && ( sp.Label == GetString( "loggedout" ) ) )
				{
					LoginEventArgs LEA = new LoginEventArgs( "0", false );
					if ( LoggedIn != null )
					{
						SyriFen.Library.Events.FireAsync(LoggedIn,this,LEA);
					}
				}
				else if ( ( sp != null ) && ( sp.Label != GetString( "additem" ) ) )
				{
					LoginEventArgs LEA = new LoginEventArgs( sp.Number, true );
					if ( LoggedIn != null )
					{
						SyriFen.Library.Events.FireAsync(LoggedIn,this,LEA);
					}
				}
			}
		}

		private void OnStockPaintObjectsChanged()
		{
			AvailCombo.BackColor = AppColors.FlatControl.Basis.Color;
			AgentCombo.BackColor = AppColors.FlatControl.Basis.Color;
			SupervisorCombo.BackColor = AppColors.FlatControl.Basis.Color;
			CallReasonCombo.BackColor = AppColors.FlatControl.Basis.Color;	
			AgentPanel.BackColor = AppColors.FlatControl.Basis.Color;
			GetHelpPanel.BackColor = AppColors.FlatControl.Basis.Color;
			CallReasonPanel.BackColor = AppColors.FlatControl.Basis.Color;
			AvailabilityPanel.BackColor = AppColors.FlatControl.Basis.Color;
			StatusPanel.BackColor = Color.Transparent;		

			// The BlackGlass surface style uses surface text colours. Other styles use flat-area
			// colours.
			LoginStatusLeftLabel.ForeColor = ( AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass ) ? AppColors.Surface.Text.Color : AppColors.FlatArea.Text.Color;
			TimerLabel.ForeColor = ( AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass ) ? AppColors.Surface.Text.Color : AppColors.FlatArea.Text.Color;
			m_StatusIcon.Color = ( AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass ) ? AppColors.Surface : AppColors.FlatArea;
			ParentPanel.BackColor = AppColors.FlatArea.Basis.Color;

			this.Refresh();
		}

		/// <summary>
		/// Carries one step in each direction, which matches the one-per-tick increment. For
		/// example, 60 seconds with 0 minutes becomes 0 and 1, giving "1:00". Five seconds gives
		/// "0:05", and -1 seconds borrows a minute and shows 59.
		/// </summary>
		private string SecondsToText()
		{
			if ( m_Seconds >= 60 )
			{
				m_Seconds = m_Seconds - 60;
				m_Minutes++;
			}
			else if ( m_Seconds < 0 )
			{
				m_Minutes--;
				m_Seconds = 59;
			}

			string seconds = ( m_Seconds > 9 ) ? m_Seconds.ToString() : "0" + m_Seconds;
			string minutes = m_Minutes.ToString();

			return minutes + ":" + seconds;
		}

		private string GetString(string key)
		{
			return LocalizationHelper.LoadString(key, m_ResourceManager);
		}

		#region Public functions

		/// <summary>
		/// Lets SetIcon run SetIconState through App.MainUIThread.Execute.
		/// </summary>
		private delegate void SetIconInvoker( IconState state );
		public enum IconState
		{
			loggedin = 0,
			loggedout = 1,
			busy = 2,
			loggedoutbusy = 3
		}
		/// <summary>
		/// On shows logged in or out, and the overlay shows busy. loggedoutbusy combines an off
		/// icon with the busy overlay.
		/// </summary>
		private void SetIconState( IconState state )
		{
			switch ( state )
			{
				case IconState.loggedin:
					m_StatusIcon.On = true;
					m_StatusIcon.OverlayImage = null;
					break;

				case IconState.loggedout:
					m_StatusIcon.On = false;
					m_StatusIcon.OverlayImage = null;
					break;

				case IconState.busy:
					m_StatusIcon.On = true;
					m_StatusIcon.OverlayImage = Gfx.LoadImage( assembly, "SyriFen.YA3.Resources.overlay_busy.gif" );
					break;

				case IconState.loggedoutbusy:
					m_StatusIcon.On = false;
					m_StatusIcon.OverlayImage = Gfx.LoadImage( assembly, "SyriFen.YA3.Resources.overlay_busy.gif" );
					break;
			}
		}

		public bool Enabled
		{
			get
			{
				return m_Enabled;
			}
			set
			{
				m_Enabled = value;
				AvailCombo.Enabled = m_Enabled;
				// The call-reason combo is never enabled here. It only stays enabled if it already
				// was and m_Enabled is true.
				CallReasonCombo.Enabled = CallReasonCombo.Enabled && m_Enabled;
				SupervisorCombo.Enabled = m_Enabled;
				AgentCombo.Enabled = m_Enabled;
				
				// Disabling also clears every list and text. The lists come back only when the
				// owner sets Agents, Supervisors and the reasons again.
				if ( !m_Enabled )
				{
					SetIconState( IconState.loggedout );
					AvailCombo.Clear();
					CallReasonCombo.Items.Clear(); // This is not repopulated from a file!!!
					SupervisorCombo.Items.Clear(); // This is not repopulated from a file!!!
					AgentCombo.Items.Clear(); // This is not repopulated from a file!!!
					Status = string.Empty;
					TimerLabel.Text = string.Empty;
					AgentCombo.Text = string.Empty;
					AvailCombo.Text = string.Empty;
				}
			}
		}

		public void SetIcon( IconState state )
		{
			App.MainUIThread.Execute( new SetIconInvoker( SetIconState ), state );
		}

		public void ClearSupervisor()
		{
			SupervisorCombo.Text = string.Empty;
		}

		public void DisableSupervisor()
		{
			SupervisorCombo.Enabled = false;
		}

		/// <summary>
		/// Only sets the prompt text. Which items are enabled is decided by
		/// SetSupervisorComboState.
		/// </summary>
		public bool SupervisorEnabled
		{
			set
			{
				if ( value )
				{
					SupervisorCombo.Text = GetString( "chooseone" );
				}
				else
				{
					SupervisorCombo.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// true starts the count and false stops it, both on the main UI thread.
		/// </summary>
		public void SetCancelTimer( bool state )
		{
			if ( state )
			{
				App.MainUIThread.Execute( new MethodInvoker( StartTimer ) );
			}
			else
			{
				App.MainUIThread.Execute( new MethodInvoker( StopTimer ) );
			}
		}

		public bool Busy
		{
			get
			{
				return m_Busy;
			}
			set
			{
				m_Busy = value;
				// Item 1 of the availability list is shown for a busy state set from outside, so
				// SetBusyReasons must have added at least two reasons before Busy is set true.
				App.MainUIThread.Execute( new MethodInvoker( SetBusy ) );
				if ( !m_BusyPending && m_Busy ) {
					AvailCombo.Text = ((IReason)AvailCombo.Items[1]).Label;
				}
				// Cleared on every set, so the pending mark covers one Busy change only.
				m_BusyPending = false;
				
				if( !m_Busy )
				{
					TimerLabel.Text = string.Empty;
					
				}
			}
		}

		public void SetBusyString( string busy )
		{
			TimerLabel.Text = busy;
		}

		public void SetBusyStringDND()
		{
			TimerLabel.Text = GetString( "dnd" );
		}

		public void ClearBusyString()
		{
			TimerLabel.Text = string.Empty;
		}

		public void SetAvailString( string str )
		{
			AvailCombo.Text = str;
		}

		public void SetAvailStringDND( bool on )
		{
			if ( on )
			{
				AvailCombo.Text = GetString( "dnd" );
			}
			else
			{
				AvailCombo.Text = string.Empty;
			}
		}

		public void SetAvailStringAvailable()
		{
			// Item 0 of the availability list holds the available reason.
			AvailCombo.Text = ((IReason)AvailCombo.Items[0]).Label;
		}

		public bool InACD
		{
			get
			{
				return m_InACD;
			}
			// Entering an ACD call enables account codes and supervisor items, and locks the agent
			// combo. Leaving reverses this and sets BusyAvailable to true.
			set
			{
				m_InACD = value;
				SetAccountCodeComboState( m_InACD );
				AgentCombo.Enabled = !m_InACD;
				SetSupervisorComboState( m_InACD );
				BusyAvailable = !m_InACD;

			}
		}

		/// <summary>
		/// Sets the Account Code Combo Box State.
		/// </summary>
		public void SetAccountCodeComboState( bool enabled )
		{
			// Enabling shows the "chooseone" prompt when the text is empty or not in ACD.
			// Disabling clears the text and selection only when the prompt shows or not in ACD, so
			// a reason chosen during the call survives.
			CallReasonCombo.Enabled = enabled;

			if( enabled )
			{
				if( ( CallReasonCombo.Text == string.Empty ) || !m_InACD )
				{
					CallReasonCombo.Text = GetString( "chooseone" );
				}
			}
			else
			{
				if ( ( CallReasonCombo.Text == GetString( "chooseone" ) ) || !m_InACD )
				{
					CallReasonCombo.Text = string.Empty;
					CallReasonCombo.SelectedIndex = -1;
				}
			}
		}

		/// <summary>
		/// Sets the Supervisor Combo Box State.
		/// </summary>
		/// <param name="enabled"></param>
		public void SetSupervisorComboState( bool enabled )
		{
			// Every item must be a ComboBoxItem. Entries other than "additem" follow enabled, and
			// "additem" stays clickable in both states.
			foreach( ComboBoxItem item in SupervisorCombo.Items )
			{
				ACDEntity sp = item as ACDEntity;

				if( (sp != null) && ( sp.Label != GetString( "additem" ) ) )
				{
					item.Enabled = enabled;
				}
				else
				{
					//Always allow "Add Item" to be clicked
					item.Enabled = true;
				}
			}
			if( enabled )
			{
				SupervisorCombo.Text = GetString( "chooseone" );
			}
			else
			{
				SupervisorCombo.Text = string.Empty;
				SupervisorCombo.SelectedIndex= -1;
			}
		}

		public bool BusyAvailable
		{
			get
			{
				return m_BusyAvailable;
			}
			set
			{
				m_BusyAvailable = value;
			}
		}

		/// <summary>
		/// Appends to the list without clearing it first.
		/// </summary>
		public void SetCallReasons( IReason [] reasons )
		{
			for ( int i = 0; i < reasons.Length; i++ )
			{
				CallReasonCombo.Items.Add( reasons[i] );
			}
		}

		/// <summary>
		/// Set the list of Busy Reasons.
		/// </summary>
		/// <param name="reasons">IReason array</param>
		public void SetBusyReasons( IReason [] reasons )
		{
			// Adding items may change the selection, so handlers are muted while the list is
			// filled.
			Starting = true;
			for ( int i = 0; i < reasons.Length; i++ )
			{
				AvailCombo.Items.Add( reasons[i] );
			}
			Starting = false;
			AvailCombo.Enabled = true;

			if( m_Busy )
			{
				// Selects the busy reason at index 1 when the agent is already busy.
				AvailCombo.SelectedIndex = 1;
			}
		}

		public void SetWorkTimer( int wt )
		{
		}

		public bool IsLoggedIn
		{
			get
			{
				return m_LoggedIn;
			}
			// Logging out also clears the busy flag and the busy, availability and status texts.
			// SetBusy runs on the calling thread, while SetLoggedIn is passed to the main UI
			// thread.
			set
			{
				m_LoggedIn = value;

				if( !m_LoggedIn )
				{
					m_Busy = false;
					SetBusyString( string.Empty );
					SetAvailString( string.Empty );
					Status = string.Empty;
				}

				SetBusy();
				App.MainUIThread.Execute( new MethodInvoker( SetLoggedIn ) );
			}
		}

		public System.Collections.ArrayList Agents
		{
			set
			{
				// Rebuilds the list with the "loggedout" entry first, which has an empty number,
				// then each given entity set enabled. Nothing is selected afterwards.
				AgentCombo.Enabled = true;
				AgentCombo.Items.Clear();
				AgentCombo.Items.Add( new ACDEntity( string.Empty, GetString( "loggedout" ), true ) );
				foreach( ACDEntity o in value )
				{
					o.Enabled = true;
					AgentCombo.Items.Add( o );
				}
				AgentCombo.SelectedIndex = -1;
			}
		}

		public System.Collections.ArrayList Supervisors
		{
			set
			{
				// "additem" stays last because each supervisor is inserted before it. For example,
				// [add] becomes [A, add] and then [A, B, add].
				SupervisorCombo.Items.Clear();
				SupervisorCombo.Items.Add( new ACDEntity( string.Empty, GetString( "additem" ), true ) );
				foreach( ACDEntity o in value )
				{
					SupervisorCombo.Items.Insert(SupervisorCombo.Items.Count-1, o );
				}
				SupervisorCombo.SelectedIndex = -1;
			}
		}

		public void SetStatusString( string str )
		{
			AvailCombo.Text = str;
		}

		#endregion // Public functions

		/// <summary>
		/// Refits only the agent combo's drop-down width.
		/// </summary>
		internal void Adjust_AgentCombo_Width()
		{
			this.AdjustWidthOfEntityCombo(AgentCombo);
		}

		private void OnACDShutterSizeChanged(object sender, EventArgs e)
		{
			AdjustWidthOfReasonCombo(AvailCombo);
			AdjustWidthOfEntityCombo(SupervisorCombo);
			AdjustWidthOfReasonCombo(CallReasonCombo);
			AdjustWidthOfEntityCombo(AgentCombo);
			AdjustWidthOfStatusLabels();
		}

		/// <summary>
		/// Splits StatusPanel's width between the two labels in proportion to their measured text
		/// widths. For example, widths 60 and 140 in a 300-pixel panel give 90 and 209, with a
		/// 1-pixel gap. An empty label gets width 0, and if the left label is empty the right one
		/// gets the full width less 1.
		/// </summary>
		private void AdjustWidthOfStatusLabels()
		{
			int leftWidth = 0;
			int rightWidth = 0;
			if (StatusLeftLabel.Text.Length != 0)
				leftWidth = StringTools.MeasureAccurateStringWidth(Graphics.FromHwnd(this.Handle), StatusLeftLabel.Text, StatusLeftLabel.Font);
			if (StatusRightLabel.Text.Length != 0)
				rightWidth = StringTools.MeasureAccurateStringWidth(Graphics.FromHwnd(this.Handle), StatusRightLabel.Text, StatusRightLabel.Font);
			int parentWidth = StatusPanel.Width;
			StatusLeftLabel.Width = (leftWidth != 0) ? ((int)(((double)leftWidth / (leftWidth + rightWidth)) * parentWidth)) : 0;
			StatusRightLabel.Width = (rightWidth != 0) ? (parentWidth - StatusLeftLabel.Width -1) : 0;
			StatusRightLabel.Left = StatusLeftLabel.Right + 1;
		}

		/// <summary>
		/// Any change to the right label's text splits the widths again.
		/// </summary>
		private void StatusRightLabel_TextChanged(object sender, EventArgs e)
		{
			AdjustWidthOfStatusLabels();
		}
	}
}
