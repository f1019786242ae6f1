namespace SyriFen.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// MenuForm class.
	/// In order to make a Menu draw correctly a MenuForm must be created and subclassed.
	/// All menus shown must be shown as a part of this MenuForm.
	/// </summary>
	public class MenuForm : System.Windows.Forms.Form
	{
		private Container components = null;
		/// <summary>
		/// The hook and window-procedure delegates are kept in fields so they stay reachable while
		/// native code holds pointers to them. A delegate passed only as a call argument could be
		/// garbage collected.
		/// </summary>
		private MyWndProc					subWndProc		= null;
		private HookProc					hookProc		= null;
		private nint				defaultWndProc	= IntPtr.Zero;
		private nint				hookHandle		= IntPtr.Zero;

		private int			menuBorderSize;
		private Color		menuBorderColor;
		private Color		menuBackgroundColor;
		private bool		menuGradient;
		private Color		menuGradientColor1;
		private Color		menuGradientColor2;
		private Color		menuSelectedGradientColor1;
		private Color		menuSelectedGradientColor2;
		private int			menuTextLeftPadding;
		private int			menuTextRightPadding;
		private int			menuMaximumWidth;

		private Brush		foreColorBrush;
		private Brush		menuBackColorBrush;

		private MenuItem	lastSelectedMenuItem;
		private StringFormat	stringFormat;

		/// <summary>
		/// This flag is shared by all MenuForm instances. Only the first form constructed installs
		/// the hook and creates the delegates; disposing that form clears the flag, so the next
		/// form constructed installs them again.
		/// </summary>
		static	private	bool	hooked = false;

		/// <summary>
		/// This overload marshals the managed window procedure as a native function pointer. The
		/// nint overload below takes a raw procedure pointer instead.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		private static extern nint SetWindowLong(
			nint	hwnd,
			int			index,
			MyWndProc	my);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		private static extern nint SetWindowLong(
			nint	hwnd,
			int			index,
			nint	def);

		[DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowLongPtr")]
		private static extern nint SetWindowLongPtr(
			nint	hwnd,
			int			index,
			MyWndProc	my);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		private static extern nint SetWindowsHookEx(
			int			type,
			HookProc	hook,
			nint	instance,
			int			threadID);

		/// <summary>
		/// Win32 structures and functions used by MenuForm.
		/// </summary>
		private class Win32
		{
			/// <summary>
			/// CWPSTRUCT structure.
			/// </summary>
			public struct CWPSTRUCT
			{
				/// <summary>lParam</summary>
				public	nint	lparam;
				/// <summary>wParam</summary>
				public	nint	wparam;
				/// <summary>Message</summary>
				public	int		message;
				/// <summary>hwnd</summary>
				public	nint	hwnd;
			};

			/// <summary>
			/// RECT structure.
			/// </summary>
			public struct RECT
			{
				/// <summary>left</summary>
				public	int left;
				/// <summary>top</summary>
				public	int top;
				/// <summary>right</summary>
				public	int right;
				/// <summary>bottom</summary>
				public	int bottom;
			};

			/// <summary>
			/// WINDOWPOS structure.
			/// </summary>
			public struct WINDOWPOS
			{ 
				/// <summary>hwnd</summary>
				public	nint	hwnd;
				/// <summary>hwndAfter</summary>
				public	nint	hwndAfter;
				/// <summary>x</summary>
				public	int	   	x;
				/// <summary>y</summary>
				public	int		y; 
				/// <summary>cx</summary>
				public	int		cx;
				/// <summary>cy</summary>
				public	int		cy; 
				/// <summary>flags</summary>
				public	uint	flags; 
			};

			/// <summary>
			/// NCCALCSIZE_PARAMS structure.
			/// </summary>
			public struct NCCALCSIZE_PARAMS
			{
				/// <summary>rgc</summary>
				public	RECT		rgc;
				/// <summary>wndpos</summary>
				public	WINDOWPOS	wndpos; 
			};

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern bool TrackPopupMenuEx(
				nint hmenu,
				uint fuFlags,
				int x,
				int y,
				nint hwnd,
				nint	lptpm);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern bool SetWindowPos(
				nint	hwnd,
				nint	hwndInsertAfter,
				int			X,
				int			Y,
				int			cx,
				int			cy,
				uint		uFlags);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern nint GetWindowDC(nint handle);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern nint ReleaseDC(
				nint	handle,
				nint	hDC);

			[DllImport("Gdi32.dll", CharSet = CharSet.Auto)]
			public static extern nint CreateCompatibleDC(nint hdc);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern int CallWindowProc(
				nint	wndProc,
				nint	hwnd,
				int			msg,
				nint	wparam,
				nint	lparam);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern bool UnhookWindowsHookEx(nint hookHandle);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern int GetWindowThreadProcessId(
				nint	hwnd,
				int			ID);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern int GetClassName(
				nint	hwnd,
				char[]	    className,
				int			maxCount);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern nint GetClassLong(
				nint	handle,
				int			idx);

			[DllImport("User32.dll", CharSet = CharSet.Auto)]
			public static extern int CallNextHookEx(
				nint	hookHandle,
				int			code,
				nint	wparam,
				ref CWPSTRUCT cwp);
		}

#region Constructor, destructor, initialization
		/// <summary>
		/// Constructor 
		/// </summary>
		public MenuForm()
		{
			// Init some variables from the base class
			InitializeMenuDrawingParameters();
          
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
      
			// Init graphics
			InitializeBrushes();

			// If not already done, subclass the default menu popup class and create 
			// the hook.
			if(hooked == false)
				HookAndSubclassWindows();
			// The flag is set after every construction, so forms created later reuse the hook
			// installed by the first one.
			hooked = true;
		}

		/// <summary>
		/// Init some variables from the base class.
		/// </summary>
		private void InitializeMenuDrawingParameters()
		{
			// The check mark is drawn at Left + 6 and is 7 pixels wide (x offsets 0 to 6), so it
			// ends at Left + 12. Text starting at Left + 16 leaves a 4-pixel gap.
			menuTextLeftPadding = 16;
			menuTextRightPadding = 6;
			// Measured item widths are capped at this value. Text that does not fit is trimmed
			// with an ellipsis by stringFormat.
			menuMaximumWidth = 400;

			// Init StringFormat with RightToLeft parameters
			stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
			stringFormat.Trimming = StringTrimming.EllipsisCharacter;
			// An ampersand before a letter underlines that letter instead of printing the
			// ampersand.
			stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			if (RightToLeft == RightToLeft.Yes)
				stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			else
				stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
		}
		
    
		/// <summary>
		/// Init data members to some default values.  
		/// </summary>
		private void InitializeComponent()
		{
			this.MenuBackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.MenuBorderColor = System.Drawing.Color.Gray;
			this.MenuBorderSize = 1;
			this.MenuGradient = true;
			this.MenuGradientColor1 = System.Drawing.Color.FromArgb(((System.Byte)(241)), ((System.Byte)(241)), ((System.Byte)(241)));
			this.MenuGradientColor2 = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(204)), ((System.Byte)(204)));
		}

		/// <summary>
		/// Setup the graphics objects required for drawing
		/// </summary>
		private void InitializeBrushes()
		{
			// This brush captures ForeColor at construction. Enabled item text is drawn with it,
			// and disabled text is drawn gray.
			this.foreColorBrush = new SolidBrush(this.ForeColor);
			this.menuBackColorBrush = new System.Drawing.SolidBrush(MenuBackgroundColor);
		}



		/// <summary>
		/// Installs a window procedure hook on the thread of this form so that menu popup windows
		/// can be subclassed when they are created.
		/// </summary>
		private void HookAndSubclassWindows()
		{
			hookProc = new HookProc(Hooked);
			subWndProc = new MyWndProc(SubclassWndProc);	  

			// WH_CALLWNDPROC sees each message sent to a window of this thread before that
			// window's procedure does. This lets menu popups be caught at WM_CREATE. A zero module
			// handle together with a thread id makes the hook local to that thread. The form's
			// windows are made on this thread; its handle is not made here, as a form whose handle
			// is made before its constructor ends is made again and then shown under Mono.
			this.hookHandle = SetWindowsHookEx(
				4,		// WH_CALLWNDPROC
				this.hookProc,
				IntPtr.Zero, 
				AppDomain.GetCurrentThreadId());
		}


		/// <summary>
		/// Clean up resources.  If we hooked the system in subclass all menu windows we unhook them here.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				SyriFen.Library.Gfx.DisposeBrush(ref foreColorBrush);
				SyriFen.Library.Gfx.DisposeBrush(ref menuBackColorBrush);
				if (stringFormat != null)
				{
					stringFormat.Dispose();
					stringFormat = null;
				}
			
				if(components != null)
				{
					components.Dispose();
					components = null;
				}
			}
			// This runs whether or not disposing is true.
			Win32.UnhookWindowsHookEx(hookHandle);
			if (hookHandle != IntPtr.Zero)
			{
				hookHandle = IntPtr.Zero;
				hooked = false;
			}
			// The delegates are released only after the hook has been removed.
			subWndProc = null;
			hookProc = null;
			base.Dispose( disposing );
		}
#endregion


#region Hooking and subclassing methods
#endregion


		/// <summary>
		/// Receives the messages sent to the windows of this thread.
		/// There are 2 messages we are interested in:
		/// #1 - WM_CREATE			- This is where menu popup windows are subclassed.
		/// #2 - WM_MENURBUTTONUP	- Shows the context menu of the last selected menu item.
		/// </summary>
		private delegate int HookProc(
			int			code,			// hook code
			nint		wparam,			// message identifier
			ref Win32.CWPSTRUCT cwp);	// message data

		private delegate int MyWndProc(
			nint	hwnd,
			int			msg,
			nint	wparam,
			nint	lparam);

		private int Hooked(
			int			code,			// hook code
			nint		wparam,			// message identifier
			ref Win32.CWPSTRUCT cwp)	// message data
		{
			// Only HC_ACTION is examined. All other codes go straight to the next hook.
			switch (code)		
			{
				case 0:				// HC_ACTION
					switch (cwp.message)
				{
					case 2:			// WM_DESTROY
						break;
					case 1:			// WM_CREATE
					case 24:		// WM_SHOWWINDOW
						// WM_SHOWWINDOW shares this case but is passed on unchanged. Only
						// WM_CREATE subclasses a window.
						if (cwp.message == 1)
						{
							// 32768 is the atom of the menu popup window class
							if((int)MenuForm.Win32.GetClassLong(cwp.hwnd, -32) == 32768)	// GCL_ATOM
							{		// subclass first, let Windows do his thing and second we'll be ready to draw the menu.
								// One field holds the previous procedure and is overwritten by
								// each new popup. Every subclassed popup forwards unhandled
								// messages to whatever it currently holds.
								defaultWndProc = IntPtr.Size == 8
									? SetWindowLongPtr(cwp.hwnd, -4, this.subWndProc)
									: SetWindowLong(cwp.hwnd, -4, this.subWndProc);	// GWL_WNDPROC
							}
						}
						break;
					case 290:		// WM_MENURBUTTONUP
						// Type 0 matches by menu handle. The message's lParam carries the handle
						// of the right-clicked menu, so only popups belonging to this form's Menu
						// tree get a context menu.
						if (this.Menu != null && this.Menu.FindMenuItem(0, cwp.lparam) != null)
					{
						System.Drawing.Point	p = System.Windows.Forms.Control.MousePosition;
						// The item is taken from the last Select event, not from the index carried
						// in wParam.
						if (this.lastSelectedMenuItem != null
							&& this.lastSelectedMenuItem.Enabled
							&& this.lastSelectedMenuItem is SyriFen.Controls.MenuFormMenuItem
							&& ((SyriFen.Controls.MenuFormMenuItem)lastSelectedMenuItem).ContextMenu != null)
							MenuForm.Win32.TrackPopupMenuEx(((SyriFen.Controls.MenuFormMenuItem)lastSelectedMenuItem).ContextMenu.Handle, 
								1u /* TPM_RECURSE */, p.X, p.Y, this.Handle, IntPtr.Zero);
						// Returning here skips CallNextHookEx for this message.
						return 0;
					}
						break;
				}
					break;
			}
			return MenuForm.Win32.CallNextHookEx(hookHandle, code, wparam, ref cwp);
		}


		/// <summary>
		/// Handles messages sent to subclassed windows.  We are interested in 2 messages:
		/// #1 - WM_NCPAINT		- We need to draw the border of the window before its client area
		/// #2 - WM_PRINT		- The window is painted first, then the border is drawn over it.
		/// </summary>
		/// <param name="hwnd">Window this message is for</param>
		/// <param name="msg">Message</param>
		/// <param name="wparam">wparam of the message</param>
		/// <param name="lparam">lparam of the message</param>
		/// <returns>Return codes for messages handled by MenuForm</returns>
		private int SubclassWndProc(
			nint	hwnd,
			int			msg,
			nint	wparam,
			nint	lparam)
		{
			switch (msg)
			{
				case 133:		// WM_NCPAINT
				{
					// The window DC covers the non-client area, so DrawBorder's coordinates start
					// at the outer corner of the popup.
					nint		hDC = MenuForm.Win32.GetWindowDC(hwnd);
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHdc(hDC))
						this.DrawBorder(g);
					MenuForm.Win32.ReleaseDC(hwnd, hDC);
				}
					// The default procedure is not called, so the system frame is never drawn.
					// Only DrawBorder paints it.
					return 0;

				case 791:		// WM_PRINT
				{
					int					rval = 0;
					if (this.defaultWndProc != IntPtr.Zero)
						rval = MenuForm.Win32.CallWindowProc(this.defaultWndProc,
							hwnd,
							msg,
							wparam,
							lparam);

					// For WM_PRINT the target DC arrives in wParam.
					nint		hDC = wparam;
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHdc(hDC))
						this.DrawBorder(g);
					return rval;
				}

				// If no previous procedure has been saved, messages are dropped and 0 is returned.
				default:
					// Pass unhandled messages to the base class
					if (this.defaultWndProc != IntPtr.Zero)
						return MenuForm.Win32.CallWindowProc(this.defaultWndProc,
							hwnd,
							msg,
							wparam,
							lparam);
					break;
			}
			return 0;
		}
      
		/// <summary>
		/// Draw the border around the menu popups
		/// </summary>
		/// <param name="g"></param>
		private void DrawBorder(System.Drawing.Graphics g)
		{
			// Rectange for inner edge
			Rectangle innerEdge = new Rectangle(1, 1, (int)g.VisibleClipBounds.Width - 3, (int)g.VisibleClipBounds.Height - 3);
			
			// Rectange for "Border"
			Rectangle borderEdge = new Rectangle(menuBorderSize / 2, menuBorderSize / 2, (int)g.VisibleClipBounds.Width - menuBorderSize, (int)g.VisibleClipBounds.Height - menuBorderSize);
		
			// Ready for action
			if(menuGradient == true)
			{
				// gradient
				LinearGradientBrush lgb = new LinearGradientBrush(g.VisibleClipBounds, menuGradientColor1, menuGradientColor2, 0f, true);
			
				// The 3-pixel pen is centred on innerEdge. For a 100-pixel width the edges lie at
				// x 1 and 98, so the pen paints the outer ring at columns 0-2 and 97-99.
				using (Pen pen1 = new Pen(lgb, 3))
					g.DrawRectangle(pen1, innerEdge);
			
				lgb.Dispose();
			}
			else
			{
				// background
				using (Pen pen1 = new Pen(menuBackgroundColor, 3))
					g.DrawRectangle(pen1, innerEdge);
			}
		
			// border
			using (Pen pen2 = new Pen(menuBorderColor, menuBorderSize))
				g.DrawRectangle(pen2, borderEdge);
		}
		
#region Initialization of menus and menu items
		#region InitializeMenu
		/// <summary>
		/// Sets all properties necessary for a menu item to draw correctly.
		/// </summary>
		/// <param name="menu">Specifies the Menu to initialize</param>
		public virtual void InitializeMenu(Menu menu)
		{
			// Only the items' MenuForm link is set here. OwnerDraw and the event handlers are
			// wired separately by InitializeMenuItem.
			foreach(System.Windows.Forms.MenuItem item in menu.MenuItems)
			{
				InitializeMenuItemRecursive(item);
			}
		}

		private void InitializeMenuItemRecursive(System.Windows.Forms.MenuItem menuItem)
		{
			// Items of every depth are visited, but only MenuFormMenuItem instances are attached
			// to this form.
			if(menuItem is MenuFormMenuItem)
			{
				((MenuFormMenuItem)menuItem).MenuForm = this;
			}

			foreach(System.Windows.Forms.MenuItem item in menuItem.MenuItems)
			{
				InitializeMenuItemRecursive(item);
			}
		}
		#endregion

		#region InitializeMenuItem
		/// <summary>
		/// Sets all properties necessary for a menu item to draw correctly.
		/// </summary>
		/// <param name="menuItem">Specifies the MenuItem to initialize</param>
		public void InitializeMenuItem(MenuItem menuItem)
		{
			if(menuItem == null)
				throw new ArgumentNullException("menuItem", "menuItem argument cannot be null");
			// DrawItem and MeasureItem are raised only for owner-drawn items. Calling this twice
			// on the same item subscribes every handler twice.
			menuItem.OwnerDraw = true;
			menuItem.DrawItem += new DrawItemEventHandler(OnMenuItemDrawItem);
			menuItem.MeasureItem += new MeasureItemEventHandler(OnMenuItemMeasureItem);
			// The Select handler feeds lastSelectedMenuItem, which the right-click context menu
			// depends on.
			menuItem.Select += new EventHandler(OnMenuItemSelect);
		}
		#endregion
#endregion


#region Properties
		/// <summary>
		/// Thickness of the border
		/// </summary>
		[DefaultValue(1), Description("The thickness of the border around menu windows")]
		public int MenuBorderSize
		{
			get{return menuBorderSize;}
			set
			{
				// The value is clamped to the range 0-3, so 5 becomes 3 and -1 becomes 0.
				if(value < 0)
					value = 0;
				else if(value > 3)
					value = 3;
				menuBorderSize = value;
			}
		}

		/// <summary>
		/// Color of the border
		/// </summary>
		[Description("The color of the border around menu windows")]
		public Color MenuBorderColor
		{
			get{return menuBorderColor;}
			set{menuBorderColor = value;}
		}

		/// <summary>
		/// Does the backround have a gradient?
		/// </summary>
		[Description("Determines wheater or not a gradient is drawn in the background of the menu windows."), DefaultValue(false)]
		public bool MenuGradient
		{
			get{return menuGradient;}
			set{menuGradient = value;}
		}

		/// <summary>
		/// Color in LHS of gradient
		/// </summary>
		[Description("The left side color of the menu window gradient.")]
		public Color MenuGradientColor1
		{
			get{return menuGradientColor1;}
			set{menuGradientColor1 = value;
				// The selected colour darkens each channel by 20, floored at 0. For example,
				// (241,241,241) gives (221,221,221) and (10,30,200) gives (0,10,180). Alpha is not
				// carried over, so the result is opaque.
				this.menuSelectedGradientColor1 = Color.FromArgb(Math.Max(value.R-20,0),Math.Max(value.G-20,0),Math.Max(value.B-20,0));}
		}

		/// <summary>
		/// Color in RHS of gradient
		/// </summary>
		[Description("The right side color of the menu window gradient.")]
		public Color MenuGradientColor2
		{
			get{return menuGradientColor2;}
			set{menuGradientColor2 = value;
				// This uses the same derivation; the default (204,204,204) yields (184,184,184).
				this.menuSelectedGradientColor2 = Color.FromArgb(Math.Max(value.R-20,0),Math.Max(value.G-20,0),Math.Max(value.B-20,0));}
		}

		/// <summary>
		/// If no gradient is used, then this color is the background colour of the menu.
		/// </summary>
		[DefaultValue(typeof(Color), "Menu")]
		[Description("The color of the background of the menu windows, used if neither a background image nor a gradient are selected.")]
		public Color MenuBackgroundColor
		{
			get { return menuBackgroundColor; }
			set 
			{
				menuBackgroundColor = value;
				this.menuBackColorBrush = new SolidBrush(menuBackgroundColor);
			}
		}
#endregion

#region Callbacks
		#region OnMenuItemDrawItem
		/// <summary>
		/// Callback invoked when a themed MenuItem is drawn.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnMenuItemDrawItem(Object sender, DrawItemEventArgs e)
		{
			try
			{
				MenuItem item = (MenuItem)sender;

				// Draw the gradient
				if(menuGradient == true)
				{
					// The gradient spans the whole visible clip area rather than the item. It
					// extends 3 pixels before the left and top edges and 2 past the right and
					// bottom edges; a width of 120 gives x -3 to 122.
					Rectangle menuBounds = new Rectangle(-3, -3, (int)e.Graphics.VisibleClipBounds.Width + 5, (int)e.Graphics.VisibleClipBounds.Height + 5);
				
					LinearGradientBrush lgb;
					// Selection colours apply only to items that are selected, enabled and have
					// text. The same test gates the sunken frame below.
					if(((e.State & DrawItemState.Selected) == DrawItemState.Selected ) && ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled) && item.Text.Length != 0)
						lgb = new LinearGradientBrush(menuBounds, this.menuSelectedGradientColor1, this.menuSelectedGradientColor2, 0f, true);
					else
						lgb = new LinearGradientBrush(menuBounds, this.menuGradientColor1, this.menuGradientColor2, 0f, true);
					// The fill starts 4 pixels left of e.Bounds, and Width + 4 keeps the right
					// edge where it was.
					e.Graphics.FillRectangle(lgb, e.Bounds.Left - 4, e.Bounds.Top, e.Bounds.Width + 4, e.Bounds.Height);
					lgb.Dispose();
				}
				else
				{
					// Draw the background
					e.Graphics.FillRectangle(menuBackColorBrush, e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
				}
				// Check to see if the item in question is selected.  
				// Also, do not do this for non-selectable items (disabled or separators)
				if(((e.State & DrawItemState.Selected) == DrawItemState.Selected ) && ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled) && item.Text.Length != 0)
				{
					// Gray top and left edges with white bottom and right edges give the selected
					// item a sunken frame.
					e.Graphics.DrawLine(System.Drawing.Pens.Gray, new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top), new System.Drawing.Point(e.Bounds.Left, e.Bounds.Bottom - 1));
					e.Graphics.DrawLine(System.Drawing.Pens.Gray, new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top), new System.Drawing.Point(e.Bounds.Right - 1, e.Bounds.Top));
					e.Graphics.DrawLine(System.Drawing.Pens.White, new System.Drawing.Point(e.Bounds.Right - 1, e.Bounds.Top), new System.Drawing.Point(e.Bounds.Right - 1, e.Bounds.Bottom - 1));
					e.Graphics.DrawLine(System.Drawing.Pens.White, new System.Drawing.Point(e.Bounds.Left, e.Bounds.Bottom - 1), new System.Drawing.Point(e.Bounds.Right - 1, e.Bounds.Bottom - 1));
				}
				// "-" is the separator text. It is drawn at mid-height, so with the 5-pixel
				// separator row the line falls at Top + 2.
				if(item.Text == "-")
				{
					using (System.Drawing.Pen separatorPen = new System.Drawing.Pen(menuBorderColor, 1))
						e.Graphics.DrawLine(separatorPen, new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top + e.Bounds.Height / 2), new System.Drawing.Point(e.Bounds.Right, e.Bounds.Top + e.Bounds.Height / 2));
				}
				else if(item.Text.Length != 0)
				{
					// Draw the check box if necessary
					if (item.Checked)
					{
						// The check mark fits a 7 by 7 box. With a 17-pixel row it is offset to
						// Top + 5 (17 / 2 - 3) and spans rows 5 to 11, centred on row 8.
						Point []checkPoints = new Point[]
						{
							new Point(0, 2),
							new Point(0, 4),
							new Point(2, 6),
							new Point(6, 2),
							new Point(6, 0),
							new Point(2, 4)
						};
						for (int i=0; i<checkPoints.Length; i++)
						{
							checkPoints[i].Offset(e.Bounds.Left + 6, e.Bounds.Top + (e.Bounds.Height/2 - 3));
						}
						e.Graphics.FillPolygon(System.Drawing.Brushes.Black, checkPoints);
						e.Graphics.DrawPolygon(System.Drawing.Pens.Black, checkPoints);
					}

					// Draw the menu text, note that RightToLeft is checked
					float stringHeight = e.Graphics.MeasureString(item.Text, this.Font).Height;
					// Dividing by 1.5 instead of 2 sets the text below centre. A 20-pixel row with
					// 14-pixel text gives an offset of 4 rather than 3, truncated to a whole
					// pixel.
					float textVertical = (int)(e.Bounds.Top + (e.Bounds.Height - stringHeight) / 1.5);
					float textHorizontal = e.Bounds.Left + menuTextLeftPadding;

					// The font choice must match OnMenuItemMeasureItem, or bold default items
					// would be measured with a regular font.
					using (Font font = new Font(this.Font, item.DefaultItem ? FontStyle.Bold : FontStyle.Regular))
						e.Graphics.DrawString(item.Text, font, item.Enabled ? foreColorBrush : System.Drawing.Brushes.Gray, new RectangleF(textHorizontal, textVertical, e.Bounds.Right - textHorizontal, e.Bounds.Bottom - textVertical), stringFormat);
				}
			}
			catch(Exception ex)
			{
				SyriFen.Application.Log.LogError("MenuForm", "OnMenuItemDrawItem", ex);
				// The error is logged and then rethrown, so the failure still reaches the caller.
				throw;
			}
		}

		#endregion

		#region OnMenuItemMeasureItem

		/// <summary>
		/// Callback invoked when the dimensions of a themed MenuItem are needed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnMenuItemMeasureItem(Object sender, MeasureItemEventArgs e)
		{
			try
			{
				MenuItem item = (MenuItem)sender;
				// An item with empty text keeps this 10-pixel width.
				int menuTextWidth = 10;
			
				if(item.Text.Length > 0)
				{
					// The width is text plus 16 + 6 padding, capped at menuMaximumWidth. Text 120
					// pixels wide gives 142, and text 390 pixels wide gives 400.
					using (Font font = new Font(this.Font, item.DefaultItem ? FontStyle.Bold : FontStyle.Regular))
						menuTextWidth = SyriFen.Text.StringTools.MeasureAccurateStringWidth(e.Graphics, item.Text, font) +
							menuTextLeftPadding + menuTextRightPadding;
				}
				// Return the width, limited to the maximum menu width
				e.ItemWidth = Math.Min(menuTextWidth, this.menuMaximumWidth);
				// Separators are 5 pixels high. Other items are Font.Height + 4, for example 13 +
				// 4 = 17.
				e.ItemHeight = item.Text == "-" ? 5 : this.Font.Height + 4;
			}
			catch(Exception ex)
			{
				SyriFen.Application.Log.LogError("MenuForm", "OnMenuItemMeasureItem", ex);
				throw;
			}
		}
		#endregion

		#region OnMenuItemSelect


		/// <summary>
		/// Callback invoked when the MenuItem is selected.
		/// Remembers the item so that its context menu can be shown on a right click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMenuItemSelect(Object sender, EventArgs e)
		{
			// The WM_MENURBUTTONUP branch of the hook reads this field to choose the context menu.
			this.lastSelectedMenuItem = (MenuItem)sender;
		}
#endregion

		#region OnRightToLeftChanged
		/// <summary>
		/// RightToLeft setting changed.  Adjust the StringFormat
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			// make string format right to left reading if necessary
			if (this.RightToLeft == RightToLeft.Yes)
				this.stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			else
				this.stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			
			base.OnRightToLeftChanged(e);
		}
#endregion
#endregion

		
	}
}
