/*
 * Paints a narrow vertical bar with a gradient or glass background, stacks optional close,
 * minimize and collapse/expand buttons at its top, and moves or resizes the parent form when the
 * user drags the bar. Mouse input arrives through a MouseCapturer: a left press inside resizeRect
 * sets resizing, each later move is routed to resizing or dragging, and release clears the flag.
 * Every setter for button presence, Dimmed and Collapsed goes through layoutButtons, which
 * repositions the buttons from designer tops captured in the constructor and then repaints.
 * Brushes are static and shared, rebuilt whenever AppColors changes, while each instance
 * separately tracks AppColors for its BackColor and unsubscribes in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Library;
using SyriFen.Application;
using SyriFen.Controls.Services;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	/// <summary>
	/// The four buttons are child controls; their clicks are re-raised as this control's own
	/// events, and mouse drags on the bar itself act on the form returned by FindForm.
	/// </summary>
	public class SideBarControl : UserContainerControl
	{
		/// <summary>
		/// One capturer per instance, subscribed to this control in the constructor and released in
		/// Dispose; its events feed the mouse-down, mouse-up, move and double-click handlers below.
		/// </summary>
		private readonly MouseCapturer mouseCapturer;
		private readonly System.ComponentModel.Container components;
	
		/// <summary>The image loaded for the resize handle.</summary>
		private Image m_resizeHandle;

		/// <summary>
		/// Stays empty until the first Resize event, so Contains is false for every point and no
		/// resize can begin before then.
		/// </summary>
		private Rectangle resizeRect = new Rectangle(0,0,0,0);
		/// <summary>
		/// Chooses the dimmed brushes in OnPaintBackground and is pushed to every button by
		/// layoutButtons.
		/// </summary>
		private bool dimmed;
		private bool resizing; // when true, the user is resizing,
		// when false, the user is maybe moving or just mousing around
		private bool collapsed;
		/// <summary>
		/// When false, no grip is drawn, the cursor never changes over the grip, and moves in
		/// resize mode fall back to dragging.
		/// </summary>
		private bool resizable = true;
		private bool hasCloseButton = true;
		private bool hasMinimizeButton = true;
		/// <summary>
		/// Off by default, unlike the close and minimize flags, so a new sidebar hides the collapse
		/// and expand buttons.
		/// </summary>
		private bool hasCollapseExpandButton;
		/// <summary>
		/// Read on every drag move, so changing it takes effect on the next mouse move without a
		/// repaint.
		/// </summary>
		private bool userMovable = true;

		/// <summary>
		/// This is the Y coordinate of the bottom of the lowest button plus 3, a 0 indicates no buttons.
		/// It is always initially set to 0 and is recalculated on each paint.
		/// This is used as the Y location for the horizontal divider line. When the property
		/// DividerYLocation is read, it is incremented by 1, which is our defined "divider yLocation".
		/// </summary>
		private int dividerYLocation;

		/// <summary>
		/// Set at the start of each OnPaint from the event's Graphics and used only inside that
		/// call.
		/// </summary>
		private Graphics g;
		/// <summary>
		/// Copied from Width and Height at the start of each background and foreground paint.
		/// </summary>
		private int width;
		private int height;

		/// <summary>
		/// Created in InitializeComponent; layoutButtons moves and shows or hides them but never
		/// removes them.
		/// </summary>
		protected SideBarButton closeButton;
		protected SideBarButton minimizeButton;
		protected SideBarButton collapseButton;
		protected SideBarButton expandButton;
	
		/// <summary>
		/// Contains the backup designer offsets for the buttons so that we can move the buttons up
		/// without doing a permanent change to the designer. This allows us to reset at runtime.
		/// </summary>
		private readonly int closeButtonDesignerTop;
		/// <summary>
		/// Read right after InitializeComponent, giving 6, 24 and 53 from the designer layout, so
		/// one button slot is 24 - 6 = 18 pixels.
		/// </summary>
		private readonly int minimizeButtonDesignerTop;
		private readonly int collapseExpandButtonDesignerTop;

		/// <summary>
		/// Start empty; Settooltip turns a null tip into an empty string before storing it here.
		/// </summary>
		private string tooltip_close = "";
		private string tooltip_minimize = "";
		private string tooltip_collapse = "";
		private string tooltip_expand = "";

		/// <summary>
		/// Runs once per type: it subscribes the shared rebuild to AppColors.Changed, then builds
		/// the brushes at once so the first instance can paint.
		/// </summary>
		static SideBarControl()
		{
			AppColors.Changed += new MethodInvoker( CreateSharedBrushes );
			CreateSharedBrushes();
		}

		/// <summary>
		/// Shared by all instances and replaced in place on color changes, so any sidebar
		/// repainting afterwards uses the new colors.
		/// </summary>
		private static Brush gradientBrush;
		private static Brush dimmedGradientBrush;
		private static Brush glassBrush;
		private static Brush dimmedGlassBrush;

		private static void CreateSharedBrushes()
		{
			// Each brush is built for a 26-pixel-wide bar, the default width; the dimmed variants
			// pass smaller second float arguments (0.7 against 2.0 and 1.5) to the same factory
			// methods.
			Gfx.ReplaceBrush( ref gradientBrush, AppColors.Sidebar.CreateGradientBrush( new Rectangle( -1, 0, 26, 1 ), 0f, 2.0f ) );
			Gfx.ReplaceBrush( ref dimmedGradientBrush, AppColors.Sidebar.CreateGradientBrush( new Rectangle( -1, 0, 26, 1 ), 0f, 0.7f, 11 ) );
			Gfx.ReplaceBrush( ref glassBrush, AppColors.Sidebar.CreateGlassBrush( 26, 1.5f, 0.0f ) );
			Gfx.ReplaceBrush( ref dimmedGlassBrush, AppColors.Sidebar.CreateGlassBrush( 26, 0.7f, 0.0f ) );
		}

		public SideBarControl() 
		{
			// Must come first: the designer tops and layoutButtons both read the buttons it
			// creates.
			InitializeComponent();
			this.closeButtonDesignerTop = this.closeButton.Top;
			this.minimizeButtonDesignerTop = this.minimizeButton.Top;
			this.collapseExpandButtonDesignerTop = this.collapseButton.Top;
			this.TabStop = false;
			// With the defaults (close and minimize on, collapse/expand off), this hides collapse
			// and expand above the top edge and leaves the other two at their designer tops.
			layoutButtons();
	
			// ResizeRedraw repaints the whole control on every size change, so the bottom
			// separator and grip follow the new height.
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.SetStyle( ControlStyles.ResizeRedraw, true );
	
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
	
			// Loaded from an embedded resource of this assembly and disposed in Dispose.
			m_resizeHandle = Gfx.LoadImage( asm, "SyriFen.Controls.Resources.icon_resizehandle.gif" );

			// Initialize Mouse Capturer
			this.mouseCapturer = new MouseCapturer();
			// Handlers are attached below, after the subscription and the tooltip setup.
			this.mouseCapturer.subscribe( this );
	
			// Every tooltip is still empty here because the fields start as empty strings; later
			// property sets replace them.
			ToolTips.SetToolTip( this.closeButton, this.tooltip_close );
			ToolTips.SetToolTip( this.minimizeButton, this.tooltip_minimize );
			ToolTips.SetToolTip( this.collapseButton, this.tooltip_collapse );
			ToolTips.SetToolTip( this.expandButton, this.tooltip_expand );
	
			this.mouseCapturer.MouseDown += new MouseEventHandler( this.OnSideBarMouseDown );
			this.mouseCapturer.MouseUp += new MouseEventHandler( this.OnSideBarMouseUp );
			this.mouseCapturer.MouseMove += new MouseMoveEventHandler( this.OnSideBarMouseMove );
			this.mouseCapturer.DoubleCick += new EventHandler( mouseCapturer_DoubleCick );
			// Tracks app color changes for this instance, and the direct call applies the current
			// color right away.
			AppColors.Changed += new MethodInvoker( this.StockPaintObjects_Changed );
			this.StockPaintObjects_Changed();
	
			// Keeps resizeRect pinned to the bottom edge whenever the height changes.
			this.Resize += new EventHandler( this.OnResize );
		}

		private void mouseCapturer_DoubleCick( object sender, EventArgs e )
		{
			// when double clicked, restore the parent window if it is maximized
			Form form = FindForm();
			// Only a maximized form is affected; FindForm returns null when the control is not on
			// a form, which the null check covers.
			if (form != null && form.WindowState == FormWindowState.Maximized)
			{
				// restore the now maximized form to it's previous size
				form.WindowState = FormWindowState.Normal;
			}
		}

		#region Events

		/// <summary>
		/// The button events carry no arguments; the three mouse events pass this control, the
		/// mouse args and the move delta.
		/// </summary>
		public event SideBarButtonClickHandler CloseButtonClick;
		public event SideBarButtonClickHandler MinimizeButtonClick;
		public event SideBarButtonClickHandler CollapseExpandButtonClick;
		public event MouseMoveEventHandler MouseDrag;
		public event MouseMoveEventHandler MouseResize;
		public event MouseMoveEventHandler MouseResizeFinished;

		/// <summary>
		/// Both the collapse and the expand button are wired to this handler, so subscribers get
		/// one event for either; the handler never changes Collapsed, which the subscriber must set
		/// to swap the visible button.
		/// </summary>
		private void collapseButton_Click( object sender, EventArgs e )
		{
			if( CollapseExpandButtonClick != null )
			{
				CollapseExpandButtonClick();
			}
		}

		private void closeButton_Click( object sender, EventArgs e )
		{
			if( CloseButtonClick != null )
			{
				CloseButtonClick();
			}
		}

		private void minimizeButton_Click( object sender, EventArgs e )
		{
			if( MinimizeButtonClick != null )
			{
				MinimizeButtonClick();
			}
		}
		#endregion
		#region Properties

		/// <summary>
		/// This method sets all the buttons to the state of the current property settings, fixing
		/// the dimmed inactive look for all the buttons and properly positioning the buttons based on
		/// which types of buttons are on this sidebar.
		/// </summary>
		private void layoutButtons() 
		{
			// Works in two passes: absent buttons are first hidden above the top edge (Top =
			// -Height, so Bottom = 0), then present ones are placed, each moving up one slot for
			// every earlier button that is absent; with tops 6, 24 and 53, close plus collapse
			// without minimize puts collapse at 53 - (24 - 6) = 35.
			closeButton.Dimmed = dimmed;
			minimizeButton.Dimmed = dimmed;
			collapseButton.Dimmed = dimmed;
			expandButton.Dimmed = dimmed;

			// A Bottom of 0 keeps hidden buttons from pushing the divider down, since OnPaint
			// takes the largest Bottom.
			if (hasCloseButton == false) 
			{
				closeButton.Top = -closeButton.Height;
				closeButton.Visible = false;
			}
			if (hasMinimizeButton == false) 
			{
				minimizeButton.Visible = false;
				minimizeButton.Top = -minimizeButton.Height;
			}
			if (hasCollapseExpandButton == false) 
			{
				collapseButton.Visible = false;
				expandButton.Visible = false;
				collapseButton.Top = -collapseButton.Height;
				expandButton.Top = -expandButton.Height;
			}

			//notice how we have forced them into positions on the screen, bounced down if a button
			//before it doesn't exist
			if (hasCloseButton == true) 
			{
				// All buttons present means the plain designer layout with no shift.
				closeButton.Top = closeButtonDesignerTop;
				closeButton.Visible = true;
				if (hasMinimizeButton == true) 
				{
					minimizeButton.Top = minimizeButtonDesignerTop;
					minimizeButton.Visible = true;
					if (hasCollapseExpandButton == true) 
					{
						collapseButton.Top = collapseExpandButtonDesignerTop;
						expandButton.Top = collapseExpandButtonDesignerTop;
						// Collapse and expand share one spot, and exactly one of them is visible,
						// chosen by collapsed.
						collapseButton.Visible = !collapsed;
						expandButton.Visible = collapsed;
					}
				}
				else if (hasCollapseExpandButton == true) 
				{
					// One slot equals minimizeButtonDesignerTop - closeButtonDesignerTop; collapse
					// moves up by that amount into minimize's place.
					collapseButton.Top = collapseExpandButtonDesignerTop - (minimizeButtonDesignerTop - closeButtonDesignerTop);
					expandButton.Top = collapseExpandButtonDesignerTop - (minimizeButtonDesignerTop - closeButtonDesignerTop);
					collapseButton.Visible = !collapsed;
					expandButton.Visible = collapsed;
				}
			}
			else if (hasMinimizeButton == true) 
			{
				// Without a close button, minimize takes the close button's top.
				minimizeButton.Top = closeButtonDesignerTop;
				minimizeButton.Visible = true;
				if (hasCollapseExpandButton == true) 
				{
					collapseButton.Top = collapseExpandButtonDesignerTop - (minimizeButtonDesignerTop - closeButtonDesignerTop);
					expandButton.Top = collapseExpandButtonDesignerTop - (minimizeButtonDesignerTop - closeButtonDesignerTop);
					collapseButton.Visible = !collapsed;
					expandButton.Visible = collapsed;
				}
			}
			else if (hasCollapseExpandButton == true) 
			{
				// Collapse/expand alone takes the first slot.
				collapseButton.Top = closeButtonDesignerTop;
				expandButton.Top = closeButtonDesignerTop;
				collapseButton.Visible = !collapsed;
				expandButton.Visible = collapsed;
			}
			// Repaints immediately so OnPaint recomputes the divider from the new button
			// positions.
			Refresh();
		}

		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Does the sidebar have a Close button?" )]
		public bool HasCloseButton
		{
			get { return hasCloseButton; } 
			set 
			{
				hasCloseButton = value;
				layoutButtons();
			}
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Tooltip for the close button, if it exists." )]
		public string CloseButton_ToolTip
		{
			get { return tooltip_close; }
			// Stores the text and applies it to the button in one step through Settooltip.
			set { this.Settooltip( ControlType.close , value); }
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Does the sidebar have a Minimize button?" )]
		public bool HasMinimizeButton
		{
			get { return hasMinimizeButton; } 
			set 
			{
				hasMinimizeButton = value;
				layoutButtons();
			}
		}

		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Tooltip for the minimize button, if it exists." )]
		public string MinimizeButton_ToolTip
		{
			get { return tooltip_minimize; }
			set { this.Settooltip( ControlType.minimize , value); }
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Does the sidebar have a Collapse/Expand button?" )]
		public bool HasCollapseExpandButton
		{
			get { return hasCollapseExpandButton; } 
			set 
			{
				hasCollapseExpandButton = value;
				layoutButtons();
			}
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "The tooltip for the collapse button, if it exists." )]
		public string CollapseButton_ToolTip
		{
			get { return tooltip_collapse; }
			set { this.Settooltip( ControlType.collapse , value); }
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "The tooltip for the expand button, if it exists." )]
		public string ExpandButton_ToolTip
		{
			get { return tooltip_expand; }
			set { this.Settooltip( ControlType.expand , value); }
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Setting Dimmed to true will produce the inactive look." )]
		public bool Dimmed
		{
			get { return dimmed; }
			set 
			{
				dimmed = value;
				layoutButtons();
			}
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "Does the sidebar have the resizing handle at the bottom?" )]
		public bool Resizable
		{
			get { return resizable; }
			// Only repaints, because this flag affects the grip and cursor but not the button
			// layout.
			set 
			{
				resizable = value;
				Refresh();
			}
		}
		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "This determines whether the Collapsed or the Expand button is shown, i.e. the state of collapsed vs. expand." )]
		public bool Collapsed
		{
			get { return collapsed; }
			set 
			{
				collapsed = value;
				layoutButtons();
			}
		}

		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ), Description( "The Y-coordinate of the bottom of the divider line, from the top of the Sidebar. The divider line is the one that appears when a close and/or minimize button are present. A value of 0 indicates that there is no divider line." )]
		public int DividerYLocation
		{
			// Only valid after a paint has run; before that it is 0. If the lowest button Bottom
			// is 40, OnPaint stores 43 and draws the shadow at 43 and the highlight at 44, and
			// this getter returns 44.
			get
			{
				if (this.dividerYLocation > 0)
					return this.dividerYLocation + 1;
				else
					return 0;
			}
		}

		[Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Description( "If true, the side bar can be mouse-dragged to move its parent form." )]
		public bool UserMovable
		{
			get { return userMovable; }
			// Read on each drag move, so no layout or repaint is needed.
			set { userMovable = value; }
		}

		#endregion
		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The try/finally makes sure base.Dispose runs even if unsubscribing throws.
			try
			{
				if( disposing )
				{
					if( components != null )
					{
						components.Dispose();
					}
					// Removing the instance handler from the static AppColors event is required,
					// or the static event would keep this control reachable and keep updating it;
					// a new delegate with the same target and method removes the one added in the
					// constructor.
					AppColors.Changed -= new MethodInvoker( this.StockPaintObjects_Changed );
					this.mouseCapturer.unsubscribe( this );
					this.mouseCapturer.MouseDown -= new MouseEventHandler( this.OnSideBarMouseDown );
					this.mouseCapturer.MouseUp -= new MouseEventHandler( this.OnSideBarMouseUp );
					this.mouseCapturer.MouseMove -= new MouseMoveEventHandler( this.OnSideBarMouseMove );
					this.mouseCapturer.DoubleCick -= new EventHandler( mouseCapturer_DoubleCick );
					if (this.m_resizeHandle != null)
					{
						this.m_resizeHandle.Dispose();
						this.m_resizeHandle = null;
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
			Graphics g = e.Graphics;
			this.width = this.Width;
			this.height = Height;

			// Chooses glass or gradient from the global surface style, then uses the dimmed
			// variant when Dimmed is set.
			if (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass)
			{	
				g.FillRectangle( dimmed ? dimmedGlassBrush : glassBrush, 0, 0, width, height );
			}
			else
			{	
				g.FillRectangle( dimmed ? dimmedGradientBrush : gradientBrush, 0, 0, width, height );
			}

			// Starting at x = -1 pushes the left edge off-screen, so only the top, right and
			// bottom edges show; for a width of 26 the right edge lands at x = 25.
			g.DrawRectangle( Pens.Black, -1, 0, width, height - 1 );

			// Highlight along row 1 and column 0, inside the black frame.
			g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 1, 1, width - 2, 1 );
			g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 0, 1, 0, height - 2 );
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			g = e.Graphics;

			this.width = this.Width;
			this.height = this.Height;
			// The expand button is left out because it always shares the collapse button's top; if
			// every button is hidden, each Bottom is 0 and no divider is drawn.
			this.dividerYLocation = Math.Max( Math.Max( this.closeButton.Bottom, this.minimizeButton.Bottom ), this.collapseButton.Bottom );

			if (this.dividerYLocation > 0)
			{
				// The divider sits 3 pixels below the lowest button, with a shadow row and then a
				// highlight row.
				this.dividerYLocation += 3;
				if (this.dimmed)
				{
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 0, this.dividerYLocation, width-2, this.dividerYLocation );

					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 0, this.dividerYLocation + 1, width-2, this.dividerYLocation + 1 );
				}
				else
				{
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 0, this.dividerYLocation, width-2, this.dividerYLocation );
					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 0, this.dividerYLocation + 1, width-2, this.dividerYLocation + 1 );
				}
			}

			if( this.resizable )
			{
				if (this.dimmed)
				{
					// Separator two rows above the 20-pixel resize strip that OnResize builds at
					// the bottom.
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 0, this.height - 22, this.width - 2, this.height - 22);
					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 0, this.height - 21, this.width - 2, this.height - 21);
				}
				else
				{
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 0, this.height - 22, this.width - 2, this.height - 22);
					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 0, this.height - 21, this.width - 2, this.height - 21);
				}

				Rectangle clipR = e.ClipRectangle;

				// The grip is drawn only when the clip area reaches below height - 17, so repaints
				// of the upper area skip it; at height 300 the grip spans rows 283 to 296.
				if (clipR.Top + e.ClipRectangle.Height > this.height - 17)
				{
					// The translation places the 14-pixel grip at x = 9; ResetTransform afterwards
					// leaves base.OnPaint and Paint subscribers with an untouched Graphics.
					g.TranslateTransform( 9, this.height - 17 );
					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 0, 13, 13, 0 );
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 1, 13, 13, 1 );
					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 4, 13, 13, 4 );
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 5, 13, 13, 5 );
					g.DrawLine( AppColors.Sidebar.Highlight.ThinPen, 8, 13, 13, 8 );
					g.DrawLine( AppColors.Sidebar.Shadow.ThinPen, 9, 13, 13, 9 );
					g.ResetTransform();
				}
			}

			// Raises the Paint event after this control's own drawing, so subscribers draw on top.
			base.OnPaint( e );
		}

		/// <summary>
		/// Designer layout: all buttons sit at x = 4 with tops 6, 24 and 53, collapse and expand
		/// overlap at 53, and the control's default size is 26 by 300.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SideBarControl));
			this.closeButton = new SyriFen.Controls.SideBarButton();
			this.minimizeButton = new SyriFen.Controls.SideBarButton();
			this.collapseButton = new SyriFen.Controls.SideBarButton();
			this.expandButton = new SyriFen.Controls.SideBarButton();
			this.SuspendLayout();
			// closeButton
			this.closeButton.BackColor = System.Drawing.Color.Transparent;
			this.closeButton.Dimmed = false;
			this.closeButton.Location = new System.Drawing.Point( 4, 6 );
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 3;
			this.closeButton.TabStop = false;
			this.closeButton.UseVisualStyleBackColor = false;
			this.closeButton.Click += new System.EventHandler( this.closeButton_Click );
			// minimizeButton
			this.minimizeButton.BackColor = System.Drawing.Color.Transparent;
			this.minimizeButton.ButtonType = SyriFen.Controls.SideBarButton.Type.Minimize;
			this.minimizeButton.Dimmed = false;
			this.minimizeButton.Location = new System.Drawing.Point( 4, 24 );
			this.minimizeButton.Name = "minimizeButton";
			this.minimizeButton.TabIndex = 2;
			this.minimizeButton.TabStop = false;
			this.minimizeButton.UseVisualStyleBackColor = false;
			this.minimizeButton.Click += new System.EventHandler( this.minimizeButton_Click );
			// collapseButton
			this.collapseButton.BackColor = System.Drawing.Color.Transparent;
			this.collapseButton.ButtonType = SyriFen.Controls.SideBarButton.Type.Collapse;
			this.collapseButton.Dimmed = false;
			this.collapseButton.Location = new System.Drawing.Point( 4, 53 );
			this.collapseButton.Name = "collapseButton";
			this.collapseButton.TabIndex = 1;
			this.collapseButton.TabStop = false;
			this.collapseButton.UseVisualStyleBackColor = false;
			this.collapseButton.Click += new System.EventHandler( this.collapseButton_Click );
			// expandButton
			this.expandButton.BackColor = System.Drawing.Color.Transparent;
			this.expandButton.ButtonType = SyriFen.Controls.SideBarButton.Type.Expand;
			this.expandButton.Dimmed = false;
			this.expandButton.Location = new System.Drawing.Point( 4, 53 );
			this.expandButton.Name = "expandButton";
			this.expandButton.TabIndex = 0;
			this.expandButton.TabStop = false;
			this.expandButton.UseVisualStyleBackColor = false;
			this.expandButton.Click += new System.EventHandler( this.collapseButton_Click );
			// SideBarControl
			this.Controls.Add( this.expandButton );
			this.Controls.Add( this.collapseButton );
			this.Controls.Add( this.minimizeButton );
			this.Controls.Add( this.closeButton );
			this.Name = "SideBarControl";
			this.Size = new System.Drawing.Size( 26, 300 );
			this.ResumeLayout( false );
		}

		/// <summary>
		/// Tells Settooltip which button and which stored tooltip text to update.
		/// </summary>
		private enum ControlType
		{
			close,
			minimize,
			collapse,
			expand
		}

		/// <summary>
		/// This function is called from within mouseCapturer.MouseDown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnSideBarMouseDown(object sender, MouseEventArgs args)
		{
			// Only a left press can begin a resize; a press outside resizeRect leaves resizing
			// false, so later moves drag the form.
			if( args.Button != MouseButtons.Left ) return;

			// Check to see if mouse was clicked in the resizing rectangle
			try
			{
				if( this.resizeRect.Contains(args.X,args.Y) )
				{
					this.resizing = true;
				}
			}
			catch( Exception ex )
			{
				// Logged with the handler name, then rethrown unchanged.
				Log.LogError( "SideBarControl", "OnSideBarMouseDown", ex );
				throw;
			}
		} // end of OnSideBarMouseDown

		/// <summary>
		/// This function is called from within mouseCapturer.MouseUp
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnSideBarMouseUp( object sender, MouseEventArgs args )
		{
			// Ignores other buttons, so a right release does not end a left-button resize.
			if( args.Button != MouseButtons.Left ) return;

			try
			{
				// MouseResizeFinished is raised with a zero delta, and only when the press started
				// a resize.
				if( this.resizing && this.MouseResizeFinished != null )
				{
					this.MouseResizeFinished( this, args, 0, 0 );
				}

				// we're either not resizing or we just finished
				this.resizing = false;
			}
			catch( Exception ex )
			{
				Log.LogError( "SideBarControl", "OnSideBarMouseUp", ex );
				throw;
			}
		} // end of OnSideBarMouseUp

		/// <summary>
		/// This function is called from within mouseCapturer.MouseMove
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <param name="dx"></param>
		/// <param name="dy"></param>
		private void OnSideBarMouseMove( object sender, MouseEventArgs args, int dx, int dy )
		{
			// Any held button drives a move, but only a left press can have set resizing, so other
			// buttons always drag.
			if( MouseButtons.None == args.Button ) return;

			try
			{
				// resizing holds from mouse-down until mouse-up, so a whole gesture stays either a
				// resize or a drag.
				if( resizing ) this.OnResizeMouseMove( sender, args, dx, dy );
				else this.OnDragMouseMove( sender, args, dx, dy );
			}
			catch( Exception ex )
			{
				Log.LogError( "SideBarControl", "OnSideBarMouseMove", ex );
				throw;
			}
		} // end of OnSideBarMouseMove

		/// <summary>
		/// This method is called from OnSideBarMouseMove when the control is in resize mode.
		/// </summary>
		private void OnResizeMouseMove( object sender, MouseEventArgs args, int dx, int dy )
		{
			try
			{
				// A non-resizable bar treats a press on the grip like any other drag.
				if( this.resizable )
				{
					Form frm = this.FindForm();
					int newWidth = frm.Size.Width;
					int newHeight = frm.Size.Height;

					// Width changes only while the pointer is on the far side of the grip in the
					// direction of travel; with the rect at x 0 to 26 and the pointer at x = 30
					// moving left (dx = -4), the test fails and width stays until the pointer
					// comes back over the grip.
					if( dx > 0 && args.X > this.resizeRect.Left ||
						dx < 0 && args.X < this.resizeRect.Left + this.resizeRect.Width )
						newWidth += dx;

					// The same rule for height, using the strip that starts at Height - 20.
					if( dy > 0 && args.Y > this.resizeRect.Top ||
						dy < 0 && args.Y < this.resizeRect.Top + this.resizeRect.Height)
						newHeight += dy;

					// The form is resized and MouseResize raised only when a dimension actually
					// changed.
					if( newWidth != frm.Width ||
						newHeight != frm.Height )
					{
						frm.Size = new Size( newWidth, newHeight );
						if( this.MouseResize != null )
						{
							this.MouseResize( this, args, dx, dy );
						}
					}
				}
				else
				{
					this.OnDragMouseMove( sender, args, dx, dy );
				}

			}
			catch( Exception ex )
			{
				Log.LogError( "SideBarControl", "OnResizeMouseMove", ex );
				throw;
			}
		} // end of OnResizeMouseMove

		/// <summary>
		/// This method is called from OnSideBarMouseMove when the control is in drag mode.
		/// </summary>
		private void OnDragMouseMove( object sender, MouseEventArgs args, int dx, int dy )
		{
			// Checked before anything else, so a non-movable bar ignores drags completely.
			if( !userMovable ) return;
			try
			{
				Form frm = FindForm();

				// Moves the form by the capturer's delta, then raises MouseDrag.
				frm.Location = new Point( frm.Left + dx, frm.Top + dy );
				if( this.MouseDrag != null )
				{
					this.MouseDrag( this, args, dx, dy );
				}
			}
			catch( Exception ex )
			{
				Log.LogError( "SideBarControl", "OnDragMouseMove", ex );
				throw;
			}
		} // end of OnDragMouseMove

		/// <summary>
		/// This method recalculates the resize rect since the size of the box has changed
		/// </summary>
		/// <param name="e"></param>
		private void OnResize( object sender, EventArgs e )
		{
			try
			{
				// Construct the resize rect
				this.resizeRect.X = 0;
				// A 26 by 20 strip along the bottom; at Height 300 it covers rows 280 to 299, and
				// its width stays fixed whatever Width is.
				this.resizeRect.Y = this.Height - 20;
				this.resizeRect.Height = 20;
				this.resizeRect.Width = 26;
			}
			catch( Exception ex )
			{
				Log.LogError( "", ex.ToString() );
				throw;
			}
		} // end of OnResize()


		/// <summary>
		/// Stores the tip in the matching field that the property getter returns, then applies it
		/// to the button if the button exists.
		/// </summary>
		private void Settooltip( ControlType type, string tip )
		{
			if (tip==null)
				tip = "";
			switch (type)
			{
				case ControlType.close:
					this.tooltip_close = tip;
					if (this.closeButton != null)
						ToolTips.SetToolTip( this.closeButton, tip );
					break;
				case ControlType.collapse:
					this.tooltip_collapse = tip;
					if (this.collapseButton != null)
						ToolTips.SetToolTip( this.collapseButton, tip );
					break;
				case ControlType.expand:
					this.tooltip_expand = tip;
					if (this.expandButton != null)
						ToolTips.SetToolTip( this.expandButton, tip );
					break;
				case ControlType.minimize:
					this.tooltip_minimize = tip;
					if (this.minimizeButton != null)
						ToolTips.SetToolTip( this.minimizeButton, tip );
					break;
			}
		} // end of Settooltip( ControlType type, string tip )

		#region Form Event Handlers

		/// <summary>
		/// Only updates the cursor; during a resize the cursor is left alone so it does not
		/// flicker.
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			// if the user is holding down the mouse, then leave me the hell alone
			if( resizing )
			{
				base.OnMouseMove( e );
				return;
			}

			// else, do your cursor changing thing

			if( resizeRect.Contains(e.X,e.Y) && this.resizable )
			{
				// When the parent form's minimum and maximum heights both equal this control's
				// height, only width can change, so the horizontal cursor is shown instead of the
				// diagonal one.
				if( this.Height == ParentForm.MaximumSize.Height &&
					this.Height == ParentForm.MinimumSize.Height )
				{
					if( this.Cursor != Cursors.SizeWE )
						this.Cursor = Cursors.SizeWE;
				}
				else
				{
					if( this.Cursor != Cursors.SizeNWSE )
						this.Cursor = Cursors.SizeNWSE;
				}
			}
			else
			{
				// Each cursor is assigned only when it differs from the current one, avoiding a
				// reassignment on every move.
				if( this.Cursor != Cursors.Arrow )
				{
					this.Cursor = Cursors.Arrow;
				}
			}
			base.OnMouseMove( e );
		} // end of OnMouseMove( MouseEventArgs e )

		#endregion

		#region Color Changed Handlers
		private void StockPaintObjects_Changed()
		{
			// Runs on every AppColors change and once from the constructor.
			BackColor = AppColors.Sidebar.Basis.Color;
		}
		#endregion

		#region Delegates - Button Click
		/// <summary>
		/// Takes no parameters, so a subscriber cannot tell which sidebar raised the click.
		/// </summary>
		public delegate void SideBarButtonClickHandler();
		#endregion

		#endregion
	} // end of class SideBarControl
} // end of namespace SyriFen.Controls
