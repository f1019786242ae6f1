#region Using directives

using System;
using SyriFen.YA3.Acceleration;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.PIM;
using System.Runtime.Serialization;
using System.Resources;
using Microsoft.Win32;

#endregion

namespace SyriFen.YA3
{
	/// <summary>
	/// Closable SyriFen you away window
	/// </summary>
	public class ShutterWindow : FloatingForm, IAccelerate
	{
		protected SideBarControl sideBarControl1;
		
		/// <summary>
		/// Contains name caption.  The name caption belongs to this control so that we can paint the edge next to it and all that fun stuff.
		/// </summary>
		protected YAGrabPanel yaGrabPanel1;
		
		/// <summary>
		/// Shutter control toggles whether this contorl is collapsed or expanded.  It also renders the side bar of the
		/// expanded state.
		/// </summary>
		protected ShutterControl shutterControl1;
		private readonly IContainer components = null;
		
		/// <summary>
		/// The height of the window when in the expanded state
		/// </summary>
		private int expandedHeight;
		
		/// <summary>
		/// The height of the window when in the expanded state
		/// </summary>
		private int expandedMinimumHeight;
		
		/// <summary>
		/// The height of the window when in the expanded state
		/// </summary>
		private int expandedMaximumHeight;

		/// <summary>
		/// The room the dock panel leaves in the form, taken while the panel is still in it. Docked,
		/// the panel sits in the main window's dock area, out of this hidden form; undocked, it comes
		/// back into the form at its own height. Other code may change the form's height: the panel's
		/// collapsed and expanded heights are the form's less this room.
		/// </summary>
		private int panelMargin;

		
		/// <summary>
		/// Store disposed state to prevent disposed controls from being accessed
		/// </summary>
		private bool disposed = false;
		
		
		/// <summary>
		/// Used as a flag to make sure we know we are still loading. This is used so we don't shrink our initial state.
		/// </summary>
		private bool loading;
		
		/// <summary>
		/// Menu name for tagging.  This controls the name that will be used to display the menu item in the file menu.
		/// </summary>
		private string m_MenuName;
		
		/// <summary>
		/// Number of pixels to display in title bar when in the 'collapsed' state.
		/// </summary>
		private static readonly int CollapsedHeight = 40;

		/// <summary>
		/// The shutter control that toggles the collapsed state
		/// </summary>
		protected ShutterControl ShutterControl
		{
			get
			{
				return shutterControl1;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>


		public ShutterWindow()
		{
			loading = true;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AutoScaleMode = AutoScaleMode.None;
			
			
			// We put the grab panel tied to the main dockable panel control we setup.  This
			// lets us drag the contorl around.
			yaGrabPanel1.MouseDown += new MouseEventHandler(dockablePanel.GrabbableMouseDown);
			yaGrabPanel1.MouseUp += new MouseEventHandler(dockablePanel.GrabbableMouseUp);
			yaGrabPanel1.MouseDrag += new MouseMoveEventHandler(dockablePanel.GrabbableMouseMove);
			
			// We do the same for the side bar.  This is needed because the side bar covers part of the grabbable area.
			// This lets us make sure that if we drag the edge of the control we still get the move and resize.
			sideBarControl1.MouseDown += new MouseEventHandler(dockablePanel.GrabbableMouseDown);
			sideBarControl1.MouseUp += new MouseEventHandler(dockablePanel.GrabbableMouseUp);
			sideBarControl1.MouseDrag += new MouseMoveEventHandler(dockablePanel.GrabbableMouseMove);
			sideBarControl1.MouseResizeFinished += new MouseMoveEventHandler(OnSideBarControl1MouseResizeFinished);

			// The dock panel is named after the concrete subclass, so each window type gets its
			// own name.
			dockablePanel.Name = GetType().Name;
			
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// override get_CreateParams to disable the close item of the window menu
		/// </summary>
		protected override CreateParams CreateParams
		{
		  get
		  {
			CreateParams baseParams = base.CreateParams;

			// CS_NOCLOSE removes Close from the window menu. The class style is applied when the
			// window class is registered.
			baseParams.ClassStyle |= 0x200;  // CS_NOCLOSE

			return baseParams;
		  }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		

		protected override void Dispose( bool disposing )
		{
			// This flag is set before the base disposal so that deactivation and help requests
			// raised during teardown do not reach disposed child controls.
			disposed = true;

			if( disposing )
			{
				if (components != null) 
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
			ResourceManager resources = new ResourceManager(typeof (ShutterWindow));

			sideBarControl1 = new SyriFen.Controls.SideBarControl();
			yaGrabPanel1 = new YAGrabPanel();
			shutterControl1 = new SyriFen.Controls.ShutterControl();
			dockablePanel.SuspendLayout();
			yaGrabPanel1.SuspendLayout();

			SuspendLayout();

			// 
			// dockablePanel
			// 
			dockablePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dockablePanel.Controls.Add(yaGrabPanel1);
			dockablePanel.Location = new Point(0, 2);
			dockablePanel.Name = "dockablePanel";
			dockablePanel.Size = new Size(334, 131);
			// 
			// sideBarControl1
			// 
			sideBarControl1.CloseButton_ToolTip = "";
			sideBarControl1.CollapseButton_ToolTip = "";
			sideBarControl1.Collapsed = false;
			sideBarControl1.Dimmed = true;
			sideBarControl1.Dock = DockStyle.Right;
			sideBarControl1.ExpandButton_ToolTip = "";
			sideBarControl1.HasCloseButton = false;
			sideBarControl1.HasCollapseExpandButton = false;
			sideBarControl1.HasMinimizeButton = false;
			sideBarControl1.Location = new Point(334, 0);
			sideBarControl1.MinimizeButton_ToolTip = "";
			sideBarControl1.Name = "sideBarControl1";
			sideBarControl1.Resizable = true;
			sideBarControl1.Size = new Size(26, 134);
			sideBarControl1.TabIndex = 1;
			sideBarControl1.UserMovable = true;
			// 
			// yaGrabPanel1
			// 
			yaGrabPanel1.Controls.Add(shutterControl1);
			yaGrabPanel1.DisplayName = "Your Name Goes Here";
			yaGrabPanel1.DisplayNameX = 29;
			yaGrabPanel1.Dock = DockStyle.Fill;
			yaGrabPanel1.HasGrabHandleOnLeftSide = true;
			yaGrabPanel1.Location = new Point(0, 0);
			yaGrabPanel1.Name = "yaGrabPanel1";
			yaGrabPanel1.Size = new Size(334, 131);
			yaGrabPanel1.TabIndex = 0;
			// 
			// shutterControl1
			// 
			shutterControl1.BackColor = Color.Transparent;
			shutterControl1.Collapsed = false;
			shutterControl1.Location = new Point(14, 6);
			shutterControl1.Name = "shutterControl1";
			shutterControl1.Size = new Size(13, 17);
			shutterControl1.TabIndex = 0;
			shutterControl1.Text = "";
			shutterControl1.StateChanged += new EventHandler(shutterControl1_StateChanged);
			// 
			// ShutterWindow
			// 
			AutoScaleMode = AutoScaleMode.None;
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(360, 134);
			Controls.Add(sideBarControl1);
			FormBorderStyle = FormBorderStyle.None;
			Location = new Point(0, 0);
			MaximumSize = new Size(500, 300);
			MinimumSize = new Size(230, 46);
			Name = "ShutterWindow";
			Text = "";
			Controls.SetChildIndex(sideBarControl1, 0);
			Controls.SetChildIndex(dockablePanel, 0);
			dockablePanel.ResumeLayout(false);
			yaGrabPanel1.ResumeLayout(false);

			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// OnActivated
		/// </summary>
		/// <param name="e"></param>
		protected override void OnActivated(EventArgs e)
		{
			sideBarControl1.Dimmed = false;
			base.OnActivated (e);
		}

		/// <summary>
		/// OnDeactive
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDeactivate(EventArgs e)
		{
			// Deactivation can arrive while the form is being disposed, so the side bar is touched
			// only while it is still alive.
			if (!disposed)
			{
				sideBarControl1.Dimmed = true;
			}
			base.OnDeactivate (e);
		}

		/// <summary>
		/// This follows our form from the base class, it paints the white line on the top/left and the black line on the bottom/right
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// A docked window is left for its host to frame. Only a floating window draws its own
			// border.
			if (!dockablePanel.Docked)
			{
				Graphics graphics = e.Graphics;
				
				// Left-Top white band, right-bottom shadow band
				graphics.DrawLine(AppColors.Surface.Highlight.ThinPen, 1, 1, Width - this.sideBarControl1.Width - 2, 1);
				// The border stops short of the side bar, which draws its own edge.
				graphics.DrawLine(AppColors.Surface.Shadow.ThinPen, 1, Height - 2, Width - this.sideBarControl1.Width - 2, Height - 2);
				
				// Black Rectangle
				graphics.DrawRectangle(Pens.Black, 0, 0, Width - this.sideBarControl1.Width - 1, Height - 1);
			}
		}

		#region Expand/Collapse Code
		/// <summary>
		/// Toggle the state of the control and store the size of the control in expanded form.
		/// </summary>
		private void shutterControl1_StateChanged(object sender, EventArgs args)
		{
			ShutterControl shutterControl = (ShutterControl)sender;
			Size size = this.MaximumSize;
			Size minimumSize = this.MinimumSize;

			if (shutterControl.Collapsed)
			{
				SuspendLayout();
				// Record the expanded height before the height is changed, so that expanding again
				// can restore it.
				expandedHeight = dockablePanel.Height + panelMargin;
				yaGrabPanel1.Collapsed(true, yaGrabPanel1.Width);
				// While collapsed, the maximum and minimum heights are both pinned to
				// CollapsedHeight, so the window cannot be resized vertically until it is expanded
				// again.
				this.Height = CollapsedHeight;  // new height for collapsed look
				size.Height = CollapsedHeight;
				MaximumSize = size;

				minimumSize.Height = CollapsedHeight;
				MinimumSize = minimumSize;
				ResumeLayout(true);
				dockablePanel.Height = Height - panelMargin;
				Refresh();
			}
			else
			{
				SuspendLayout();
				// The maximum height is restored before the height is set. Otherwise the saved
				// height would be clamped to the collapsed maximum of 40.
				size.Height = expandedMaximumHeight;
				MaximumSize = size;
				
				Height = expandedHeight;
				minimumSize.Height = expandedMinimumHeight;
				MinimumSize = minimumSize;
				ResumeLayout(true);
				// The dock panel fills the width left of the side bar. For example, a 360 wide
				// window with a 26 wide side bar gives 334. Docked, it keeps the dock's width.
				dockablePanel.Height = Height - panelMargin;
				if (!dockablePanel.Docked)
				{
					dockablePanel.Width = Width - sideBarControl1.Width;
				}

				// While loading, the grab panel is left alone, so restoring the initial state does
				// not change its layout.
				if (!this.loading)
				{
					yaGrabPanel1.Collapsed(false, yaGrabPanel1.Width);
				}
				Refresh();
			}

			OnExpandCollapse(args);
		}

		/// <summary>
		/// Handle setting the expanded height when the control is resized.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <param name="dx"></param>
		/// <param name="dy"></param>
		private void OnSideBarControl1MouseResizeFinished(object sender,
													  MouseEventArgs args,
													  int dx,
													  int dy)
		{
			// Only resizes made while expanded count. A resize while collapsed would otherwise
			// replace the expanded height with 40.
			if (!shutterControl1.Collapsed)
			{
				expandedHeight = Height;
			}
		}
		#endregion

		#region Save State & Load State
		/// <summary>
		/// Receicve notification from parent specifying that this control needs to save any
		/// state that it wishes to persist.  This function is typically called when Windows 
		/// is shutting down.  The control saves its state into the store service under its type name.
		/// </summary>
		public virtual void SaveState()
		{
			dockablePanel.SaveState();
			StoreService storeService = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
			if (storeService != null)
			{
				State state = new State();
				state.ExpandedHeight = expandedHeight;
				// Collapsible is true when the window is expanded. LoadState reads it the same
				// way, so both sides must change together.
				state.Collapsible = !Collapsed;
				// The store key is the concrete type's full name, so each subclass keeps separate
				// state. Two instances of the same type share one entry.
				string storeKey = GetType().FullName;
				storeService[storeKey] = state;
			}
		}
		
		protected void LoadState()
		{
			// The designer limits are captured here, before any collapse can pin them to
			// CollapsedHeight. Expanding restores them from these fields.
			expandedMaximumHeight = MaximumSize.Height;
			expandedMinimumHeight = MinimumSize.Height;
			panelMargin = Height - dockablePanel.Height;
			State state = null;
			StoreService storeService = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
			if (storeService != null)
			{
				string storeKey = GetType().FullName;
				state = (State)storeService[storeKey];
			}
			// A window saved as collapsed gets its minimum height lowered before the dock panel
			// restores its saved size, so a height down to CollapsedHeight is not raised to the
			// designer minimum.
			if (state != null && !state.Collapsible)
			{
				Size size = MinimumSize;
				size.Height = CollapsedHeight;
				MinimumSize = size;
			}
			
			dockablePanel.LoadState();
			
			if (state != null)
			{
				expandedHeight = state.ExpandedHeight;
				// Zero means the value was absent from the stored data, because the State
				// constructor leaves it at its default. The minimum height is used instead.
				if (expandedHeight == 0)
				{
					expandedHeight = MinimumSize.Height;
				}
				if (state.Collapsible)
				{
					Collapsed = false;
				}
				else
				{
					// The height is set before collapsing because the StateChanged handler copies
					// the current Height into expandedHeight as it collapses.
					Height = expandedHeight;
					Collapsed = true;
				}
			}
			
			// From here on, expanding also expands the grab panel.
			loading = false;
		}
		#endregion
		
		#region Accelerate handling routines
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The form's own key handling runs first. The accelerator table is consulted only when
			// that handling did not consume the key.
			return base.ProcessCmdKey (ref msg, keyData) || Accelerator.ProcessCommandKey(this, ref msg, keyData);
		}

		/// <summary>
		/// This exposes command key routing through IAccelerate to callers outside the form.
		/// </summary>
		public bool RouteCommandKey(ref Message msg, Keys keyData)
		{
			return ProcessCmdKey(ref msg, keyData);
		}
		
		#endregion

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Help requests that arrive after disposal are ignored.
			if (disposed)
			{
				return;
			}
			
			ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionListService != null)
			{
				actionListService.ExecuteAction("ShowHelp", this, new object[] {this.dockablePanel.HelpString});
				// When the action service exists, help is marked handled, so the base help
				// handling is skipped.
				hevent.Handled = true;
			}
			if (!hevent.Handled)
			{
				base.OnHelpRequested(hevent);
			}
		}

		/// <summary>
		/// Raised when control is expanded and collapsed 
		/// </summary>
		public event EventHandler ExpandCollapse;
		
		/// <summary>
		/// Protected function reponsible for raising ExpandCollapse
		/// event.
		/// </summary>
		/// <param name="e">EventData</param>
		protected virtual void OnExpandCollapse(EventArgs e)
		{
			if (ExpandCollapse != null)
			{
				// Invokes the delegates. 
				ExpandCollapse(this, e);
			}
		}

		/// <summary>
		/// Gets or sets whether the control is collapsed.  The shutter control manages
		/// this value and resizes f the control is changed.
		/// </summary>
		public bool Collapsed 
		{
			get
			{
				// This guards against reads before InitializeComponent has created the shutter
				// control.
				if (this.shutterControl1 == null)
				{
					return false;
				}
				return this.shutterControl1.Collapsed;
			}
			
			set
			{
				if (this.shutterControl1 != null)
				{
					// Setting this value raises StateChanged on the shutter control, which
					// performs the resize.
					this.shutterControl1.Collapsed = value;
				}
			}
		}
		
		/// <summary>
		/// The minimum width that the control needs in order to display it's name
		/// caption and side bar.
		/// </summary>
		public int MinWidth {
			get {
				Graphics graphics = Graphics.FromHwnd(Handle);
				// The width is the caption text width plus the side bar width plus a fixed 190
				// pixels.
				return (int)(graphics.MeasureString(yaGrabPanel1.DisplayName, yaGrabPanel1.Font).Width + sideBarControl1.Width + 190);
			}
		}
		
		/// <summary>
		/// Name displayed in control on the grabbable area at the top of the control
		/// </summary>
		public string DisplayName {
			get {
				return yaGrabPanel1.DisplayName;
			}
		}
		
		/// <summary>
		/// Name of the control to display in the file menu
		/// </summary>
		public string MenuName {
			get {
				return m_MenuName;
			}
			set {
				m_MenuName = value;
			}
		}
		
		/// <summary>
		/// Does this control appear in the main window View menu for bring to front
		/// </summary>
		public virtual bool ShowInViewMenu {
			get {
				return true;
			}
		}

		[Serializable]
		private class State : ISerializable
		{
			public int ExpandedHeight;
			public bool Collapsible;

			internal State()
			{
			}
			
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("ExpandedHeight", ExpandedHeight);
				info.AddValue("Collapsible", Collapsible);
			}

			/// <summary>
			/// Each field is read on its own. A missing entry leaves that field at its default, 0
			/// or false, instead of failing the whole load.
			/// </summary>
			protected State(SerializationInfo info, StreamingContext context) 
			{
				try 
				{
					ExpandedHeight = info.GetInt32("ExpandedHeight");
				}
				catch (SerializationException) 
				{
				}

				try 
				{
					Collapsible = info.GetBoolean("Collapsible");
				}
				catch (SerializationException) 
				{
				}
			}
		}
		#region Command Handling
		/// <summary>
		/// Activate main menu from keyboard
		/// </summary>
		[Accelerate()]
		public void SetMainMenuFocused()
		{
			ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			actionListService.ExecuteAction("SetMainMenuFocused", this, null);
		}
		
		/// <summary>
		/// Show system menu from keyboard
		/// </summary>
		[Accelerate()]
		public void ShowSystemMenu()
		{
			ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			actionListService.ExecuteAction("ShowSystemMenu", this, null);
		}
		#endregion
	}

}
