/*
 * Draws a custom horizontal scroll bar and maps between a content scroll position, which runs from
 * 0 to HostWidth minus VisibleHostWidth, and a thumb position in pixels. Setting HostWidth or
 * VisibleHostWidth, or resizing the control, runs Recalc, which recomputes the track length and
 * thumb width and then re-clamps ScrollPos. A press on an arrow moves ScrollPos by 5 and a press
 * on the track moves it by one page, and a timer repeats that step while the button is held. A
 * press on the thumb starts a drag in which OnMouseMove converts the pointer position back into
 * ScrollPos, and each change of ScrollPos repaints and raises ScrollTo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	public class HScrollBarControl : Control
	{

		#region Members

		// Layout constants
		private const int END_WIDTH = 13;
		private const int LEFT_MARGIN = 2;
		private const int RIGHT_MARGIN = 2;
		private const int ARROW_WIDTH = 17;
		private const int TRIANGLE_WIDTH = 13;
		private const int SCROLL_WIDTH = 2;
		private const int SCROLL_HEIGHT = 4;
		private const int SCROLL_SHIFT_Y = 4;
		/// <summary>
		/// Recalc never makes the thumb narrower than this, and it hides the thumb when the track
		/// is shorter than this plus 2 pixels.
		/// </summary>
		private const int MIN_THUMB_WIDTH = 10;
		private const int THUMB_HEIGHT = 12;
		private const int THUMB_SHIFT_X = 2;
		private const int THUMB_SHIFT_Y = 4;
		private const int LEFT_SHADOW_SHIFT_X = 4;
		private const int LEFT_SHADOW_SHIFT_Y = 4;
		private const int LEFT_SHIFT_X = 2;
		private const int LEFT_SHIFT_Y = 2;
		private const int RIGHT_SHIFT_X = 2;
		private const int RIGHT_SHIFT_Y = 2;
		private const int RIGHT_SHADOW_SHIFT_Y = 4;
		private const int ARROW_LEFT_SHIFT_X = 4;
		private const int ARROW_LEFT_SHIFT_Y = 6;
		private const int ARROW_RIGHT_SHIFT_X = 5;
		private const int ARROW_RIGHT_SHIFT_Y = 6;

		/// <summary>
		/// The difference host_width - vis_host_width is the largest ScrollPos; when host_width
		/// does not exceed vis_host_width, nothing scrolls and OnPaint uses the disabled colors.
		/// </summary>
		private int host_width, vis_host_width; // total content/container width
		public event EventHandler ScrollTo; // the scroll position has changed
		public event EventHandler ScrollThumbMouseDown;
		public event EventHandler ScrollThumbMouseUp;
		public event EventHandler ScrollThumbEnter;
		public event EventHandler ScrollThumbLeave;

		// Graphic paths
		private GraphicsPath m_backPath;
		/// <summary>
		/// One end shape shared by both ends of the bar; OnPaint places it at the left or right end
		/// with translations rather than keeping two paths.
		/// </summary>
		private GraphicsPath m_endPath = Gfx.MakeRoundRectPath(4, 12, 12);
		private GraphicsPath m_thumbPath;
		private GraphicsPath m_arrowLeftPath = Gfx.MakeTriangleLeftPath(5, 5);
		private GraphicsPath m_arrowRightPath = Gfx.MakeTriangleRightPath(5, 5);

		// Control members
		private int m_scrollPos = 0;
		/// <summary>
		/// Thumb x in pixels while a drag is in progress; 0 means no drag, and getThumbPos then
		/// derives the position from m_scrollPos.
		/// </summary>
		private int m_thumbPos = 0;
		/// <summary>
		/// Distance from the thumb's left edge to the point where it was pressed, so the thumb does
		/// not jump to put its edge under the pointer when a drag starts.
		/// </summary>
		private int m_thumbOffset = 0;
		private bool m_overThumb = false;
		private bool m_thumbDragging = false;
		private bool m_thumbIsRequired = false;
		/// <summary>
		/// Track length in pixels set by Recalc; the thumb travels over m_range - m_thumbWidth of
		/// it.
		/// </summary>
		private int m_range = 0;
        private int m_thumbWidth = 0;

		private bool disposed = false;
		private readonly IContainer components;
		private Timer timer;

		// properties and members
		private bool disableScrolling = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="System.Windows.Forms.Control"/> class.
		/// </summary>
		public HScrollBarControl()
		{
			SetStyle( ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			BackColor = Color.Transparent;

			components = new System.ComponentModel.Container();
			// The timer repeats arrow and page steps while the button is held; OnMouseDown sets
			// the interval to 300 before every Start, so this 500 is replaced before the timer
			// first runs.
			timer = new Timer( components );
			timer.Interval = 500;
			timer.Tick += new EventHandler( OnTick );
		}

		#endregion

		#region Properties


		public bool DisableScrolling
		{
			get { return disableScrolling; }
			set { disableScrolling = value; }
		}

		public int HostWidth
		{
			get { return host_width; }
			set
			{
				host_width = value;
				// Recalc re-clamps ScrollPos, so shrinking the content can move the position and
				// raise ScrollTo.
				Recalc();
			}
		}

		public int VisibleHostWidth
		{
			get { return vis_host_width; }
			set
			{
				vis_host_width = value;
				Recalc();
			}
		}

		public int ScrollPos
		{
			get { return m_scrollPos; }
			set
			{
				// Clamps to [0, max_scroll]: with host 1000 and visible 400, setting 700 gives 600
				// and setting -5 gives 0; when the content is narrower than the view, max_scroll
				// is negative and the result is 0.
				int max_scroll = host_width - vis_host_width;
				int new_value = Math.Max( 0, Math.Min( max_scroll, value ) );
				// Repaint and ScrollTo happen only on a real change, so Recalc's self-assignment
				// raises the event only when clamping moves the position.
				if( new_value != m_scrollPos )
				{
					m_scrollPos = new_value;

					Invalidate();
					if( ScrollTo != null )
						ScrollTo( this, EventArgs.Empty );
				}

			}
		}

		#endregion

		#region Control Code


		protected override void OnSizeChanged( EventArgs e )
		{
			if( disposed )
				return;

			Recalc();
			// Recalc runs first so the thumb width and position are current before the background
			// path is rebuilt at the new width.
			Gfx.ReplacePath( ref m_backPath, Gfx.MakeRoundRectPath( 4, Width - 1, 16 ) );
			base.OnSizeChanged( e );
		}

		/// <summary>
		/// Worked example: with Width 200, m_range is 168; with host 1000 and visible 400 the thumb
		/// is 67 wide, and ScrollPos 300 gives 300/600 * 101 = 50, so the thumb sits at 15 + 50 =
		/// 65, where 15 is the start of the track.
		/// </summary>
		private int getThumbPos()
		{
			if( m_thumbPos > 0 )
				return m_thumbPos;
			if( host_width < vis_host_width )
				return TRIANGLE_WIDTH + SCROLL_WIDTH;
			double range = ( ( double ) m_scrollPos / ( double ) ( host_width - vis_host_width ) ) * ( m_range - m_thumbWidth );
			return TRIANGLE_WIDTH + SCROLL_WIDTH + ( int ) range;
		}

		private void Recalc()
		{
			m_range = Width - END_WIDTH - END_WIDTH - RIGHT_MARGIN - LEFT_MARGIN - 2;
			// The thumb is shown only when the content is wider than the view and the track can
			// hold the minimum thumb plus 2 pixels.
			m_thumbIsRequired = host_width > vis_host_width && !( m_range < MIN_THUMB_WIDTH + 2 );

			// The thumb width is the visible share of the track: 400/1000 * 168 = 67.2, which
			// truncates to 67 and is raised to 10 if smaller.
			int newThumbWidth = Math.Max( MIN_THUMB_WIDTH, ( int ) ( ( double ) vis_host_width / ( double ) host_width * m_range ) );

			if( newThumbWidth != m_thumbWidth )
			{
				m_thumbWidth = newThumbWidth;
				// The thumb path is rebuilt only when the width actually changes.
				Gfx.ReplacePath( ref m_thumbPath, Gfx.MakeRoundRectPath( 4, m_thumbWidth, THUMB_HEIGHT ) );
			}

			// Assigning ScrollPos to itself re-clamps it against the new widths through the
			// property setter.
			ScrollPos = ScrollPos;

			Invalidate();
		}

		protected override void OnPaint( System.Windows.Forms.PaintEventArgs pe )
		{
			if( disposed )
				return;

			Graphics g = pe.Graphics;

			g.SmoothingMode = SmoothingMode.AntiAlias;

			// The bar looks enabled only when there is something to scroll and the control is
			// enabled.
			bool enabled = host_width > vis_host_width && Enabled;

			Pen pen = enabled ? AppColors.FlatControl.Outline.ThinPen : AppColors.FlatControl.DisabledOutline.ThinPen;
			Brush brush = enabled ? AppColors.FlatControl.Outline.SolidBrush : AppColors.FlatControl.DisabledOutline.SolidBrush;

			g.FillPath( AppColors.FlatControl.Basis.SolidBrush, m_backPath );

			// Below 30 pixels wide the ends and arrows are squeezed: x offsets are multiplied by
			// the factor and ScaleTransform(1, factor) scales the shapes, and this branch draws
			// neither the track line nor the thumb. For example, Width 15 gives a factor of 0.5.
			if( Width < END_WIDTH + END_WIDTH + RIGHT_MARGIN + LEFT_MARGIN )
			{
				float scaleFactor = Width / ( float ) ( END_WIDTH + END_WIDTH + RIGHT_MARGIN + LEFT_MARGIN );


				g.TranslateTransform( LEFT_SHADOW_SHIFT_X, LEFT_SHADOW_SHIFT_Y );
				g.ScaleTransform( 1, scaleFactor );
				g.FillPath( AppColors.FlatControl.Shadow.SolidBrush, m_endPath );
				g.ResetTransform();

				g.TranslateTransform( LEFT_SHIFT_X, LEFT_SHIFT_Y );
				g.ScaleTransform( 1, scaleFactor );
				g.FillPath( AppColors.FlatControl.Basis.SolidBrush, m_endPath );
				g.DrawPath( pen, m_endPath );
				g.ResetTransform();

				g.TranslateTransform( Width - ( END_WIDTH + RIGHT_SHIFT_X ) * scaleFactor, RIGHT_SHADOW_SHIFT_Y );
				g.ScaleTransform( 1, scaleFactor );
				g.FillPath( AppColors.FlatControl.Shadow.SolidBrush, m_endPath );
				g.ResetTransform();
				g.TranslateTransform( Width - ( END_WIDTH + RIGHT_SHIFT_X + RIGHT_SHIFT_X ) * scaleFactor, RIGHT_SHIFT_Y );
				g.ScaleTransform( 1, scaleFactor );
				g.FillPath( AppColors.FlatControl.Basis.SolidBrush, m_endPath );
				g.DrawPath( pen, m_endPath );
				g.ResetTransform();

				g.TranslateTransform( LEFT_SHIFT_X + ARROW_LEFT_SHIFT_X * scaleFactor, ARROW_LEFT_SHIFT_Y );
				g.ScaleTransform( 1, scaleFactor );
				g.FillPath( brush, m_arrowLeftPath );
				g.ResetTransform();

				g.TranslateTransform(  Width - ( ARROW_WIDTH - ARROW_RIGHT_SHIFT_X ) * scaleFactor, ARROW_RIGHT_SHIFT_Y );
				g.ScaleTransform( 1, scaleFactor );
				g.FillPath( brush, m_arrowRightPath );
				g.ResetTransform();
			}
			else
			{
				// Each shadow is filled before its shape at a larger offset, so the shape covers
				// it and only an offset edge shows; each translate is undone right after so the
				// next shape starts from the origin.
				g.TranslateTransform( LEFT_SHADOW_SHIFT_X, LEFT_SHADOW_SHIFT_Y );
				g.FillPath( AppColors.FlatControl.Shadow.SolidBrush, m_endPath );
				g.TranslateTransform( -LEFT_SHADOW_SHIFT_X, -LEFT_SHADOW_SHIFT_Y );

				// The track line runs from x 15 to Width - 17 at y 8.
				g.DrawLine( pen,
					TRIANGLE_WIDTH + SCROLL_WIDTH,
					SCROLL_HEIGHT + SCROLL_SHIFT_Y,
					Width - ARROW_WIDTH,
					SCROLL_HEIGHT + SCROLL_SHIFT_Y );

				g.TranslateTransform( LEFT_SHIFT_X, LEFT_SHIFT_Y );
				g.FillPath( AppColors.FlatControl.Basis.SolidBrush, m_endPath );
				g.DrawPath( pen, m_endPath );
				g.TranslateTransform( -LEFT_SHIFT_X, -LEFT_SHIFT_Y );


				g.TranslateTransform( Width - ARROW_WIDTH, RIGHT_SHADOW_SHIFT_Y );
				g.FillPath( AppColors.FlatControl.Shadow.SolidBrush, m_endPath );
				g.TranslateTransform( -( Width - ARROW_WIDTH ), -RIGHT_SHADOW_SHIFT_Y );

				g.TranslateTransform( Width - ARROW_WIDTH, RIGHT_SHIFT_Y );
				g.FillPath( AppColors.FlatControl.Basis.SolidBrush, m_endPath );
				g.DrawPath( pen, m_endPath );
				g.TranslateTransform( -( Width - ARROW_WIDTH ), -RIGHT_SHIFT_Y );

				g.TranslateTransform( 6, 6 );
				g.FillPath( brush, m_arrowLeftPath );
				g.TranslateTransform( -6, -6 );

				g.TranslateTransform( Width - ARROW_WIDTH + ARROW_RIGHT_SHIFT_X, ARROW_RIGHT_SHIFT_Y );
				g.FillPath( brush, m_arrowRightPath );
				g.TranslateTransform( -( Width - ARROW_WIDTH + ARROW_RIGHT_SHIFT_X ), -ARROW_RIGHT_SHIFT_Y );

				if( m_thumbIsRequired )
				{
					int thumbPos = getThumbPos();

					// The thumb shadow is drawn at (thumbPos + 2, 4), then the transform moves
					// back by (2, 2) so the thumb body lands at (thumbPos, 2); this transform
					// stays in place until ResetTransform below.
					g.TranslateTransform( thumbPos + THUMB_SHIFT_X, THUMB_SHIFT_Y );
					g.FillPath( AppColors.FlatControl.Shadow.SolidBrush, m_thumbPath );
					g.TranslateTransform( -2, -2 );

					g.FillPath( AppColors.FlatControl.Basis.SolidBrush, m_thumbPath );
					g.DrawPath( pen, m_thumbPath );
				}
			}

			g.ResetTransform();

			g.SmoothingMode = SmoothingMode.None;

			base.OnPaint( pe );
		}

		protected override void OnMouseDown( MouseEventArgs args )
		{
			if( disposed )
				return;

			// The control takes focus on every press, even while scrolling is disabled.
			Focus();
			if( disableScrolling )
				return;

			timer.Interval = 300;

			int x = args.X;

			// Uses the same scale factor as OnPaint so the hit zones match the arrows as drawn.
			float scaleFactor = 1;

			if( Width < END_WIDTH + END_WIDTH + RIGHT_MARGIN + LEFT_MARGIN )
			{
				scaleFactor = Width / ( float ) ( END_WIDTH + END_WIDTH + RIGHT_MARGIN + LEFT_MARGIN );
			}

			// The arrow zones are the outer 17 scaled pixels at each end, and a press there steps
			// by 5.
			if( x < ARROW_WIDTH * scaleFactor )
			{
				ScrollPos -= 5;
				timer.Start();
				return;
			}
			else if( x > Width - ARROW_WIDTH * scaleFactor )
			{
				ScrollPos += 5;
				timer.Start();
				return;
			}

			int thumbPos = getThumbPos();

			// A press on the thumb captures the mouse so the drag keeps receiving moves outside
			// the control; m_thumbOffset keeps the grab point under the pointer.
			if( x >= thumbPos && x < thumbPos + m_thumbWidth )
			{
				if( !m_thumbDragging )
				{
					OnScrollThumbMouseDown( EventArgs.Empty );
				}
				Capture = true;
				m_thumbOffset = x - thumbPos;
				m_thumbDragging = true;
			}
			else if( x < thumbPos )
			{
				// A press on the track before or after the thumb pages by the visible width, and
				// the timer repeats the page step while the button is held.
				ScrollPos -= vis_host_width;
				timer.Start();
			}
			else
			{
				ScrollPos += vis_host_width;
				timer.Start();
			}
		}

		protected override void OnMouseMove( MouseEventArgs args )
		{
			if( disposed )
				return;

			// Enter and leave for the thumb are decided by x alone, and each event fires once per
			// crossing because of m_overThumb.
			int thumbPos = getThumbPos();

			if( args.X >= thumbPos && args.X < thumbPos + m_thumbWidth )
			{
				if( !m_overThumb )
				{
					m_overThumb = true;
					OnScrollThumbEnter( EventArgs.Empty );
				}
			}
			else if( m_overThumb )
			{
				m_overThumb = false;
				OnScrollThumbLeave( EventArgs.Empty );
			}

			if( m_thumbDragging )
			{
				// The dragged thumb is clamped between the track start, 15, and Width - 17 -
				// m_thumbWidth, and its position is then mapped back to a scroll value. With the
				// numbers above, m_thumbPos 65 gives 50/101 * 600 = 297.03, which rounds to 297,
				// so a drag can land a few units away from the position the thumb was drawn for.
				m_thumbPos = args.X - m_thumbOffset;

				if( m_thumbPos < TRIANGLE_WIDTH + SCROLL_WIDTH )
					m_thumbPos = TRIANGLE_WIDTH + SCROLL_WIDTH;

				int maxPos = Width - ARROW_WIDTH - m_thumbWidth;
				if( m_thumbPos > maxPos )
					m_thumbPos = maxPos;

				double newpos = ( double ) ( m_thumbPos - ( TRIANGLE_WIDTH + SCROLL_WIDTH ) ) / ( double ) ( m_range - m_thumbWidth )
					* ( host_width - vis_host_width );

				ScrollPos = ( int ) Math.Round( newpos );

				Invalidate();
			}
		}

		protected override void OnMouseUp( MouseEventArgs args )
		{
			if( disposed )
				return;
			// Releasing the button anywhere stops the repeat timer.
			timer.Stop();
			if( m_thumbDragging )
			{
				OnScrollThumbMouseUp( EventArgs.Empty );
				Capture = false;
				m_thumbDragging = false;
				// Resetting m_thumbPos to 0 makes getThumbPos derive the thumb position from
				// ScrollPos again.
				m_thumbPos = 0;
				Invalidate();
			}
		}

		/// <summary>
		/// Each helper raises its event only if the control is not disposed and the event has
		/// handlers.
		/// </summary>
		private void OnScrollThumbEnter( EventArgs e )
		{
			if( disposed )
				return;

			if( ScrollThumbEnter != null )
				ScrollThumbEnter( this, e );
		}

		private void OnScrollThumbLeave( EventArgs e )
		{
			if( disposed )
				return;

			if( ScrollThumbLeave != null )
				ScrollThumbLeave( this, e );
		}

		private void OnScrollThumbMouseDown( EventArgs e )
		{
			if( disposed )
				return;

			if( ScrollThumbMouseDown != null )
				ScrollThumbMouseDown( this, e );
		}

		private void OnScrollThumbMouseUp( EventArgs e )
		{
			if( disposed )
				return;

			if( ScrollThumbMouseUp != null )
				ScrollThumbMouseUp( this, e );
		}

		/// <summary>
		/// After the first tick the repeat rate rises to every 75 ms. Each tick re-reads the
		/// cursor, so the step follows the current pointer position: nothing happens while the
		/// pointer is outside the control or over the thumb, but the timer runs on until mouse up.
		/// </summary>
		private void OnTick( object sender, EventArgs e )
		{
			if( disposed )
				return;

			try
			{
				timer.Interval = 75;

				Point mp = Cursor.Position;
				mp = PointToClient( mp );

				if( ClientRectangle.Contains( mp ) )
				{

					float scaleFactor = 1;

					if( Width < END_WIDTH + END_WIDTH + RIGHT_MARGIN + LEFT_MARGIN )
					{
						scaleFactor = Width / ( float ) ( END_WIDTH + END_WIDTH + RIGHT_MARGIN + LEFT_MARGIN );
					}

					if( mp.X < ARROW_WIDTH * scaleFactor )
					{
						ScrollPos -= 5;
						return;
					}
					else if( mp.X > Width - ARROW_WIDTH * scaleFactor )
					{
						ScrollPos += 5;
						return;
					}

					int thumbPos = getThumbPos();

					if( mp.X < thumbPos )
						ScrollPos -= vis_host_width;
					else if( mp.X > thumbPos + m_thumbWidth )
						ScrollPos += vis_host_width;
				}
			}
			catch( System.Exception exc )
			{
				// The error is logged and then rethrown.
				Application.Log.LogError( "HScrollBarControl", "OnTick", exc );
				throw;
			}
		}

		protected override void Dispose( bool disposing )
		{
			// The disposed flag is set first so paint, mouse and timer handlers return early from
			// now on.
			disposed = true;
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				if( timer != null )
				{
					timer.Dispose();
					timer = null;
				}
				if( m_backPath != null )
				{
					Gfx.DisposePath( ref m_backPath );
					m_backPath = null;
				}
				if( m_thumbPath != null )
				{
					Gfx.DisposePath( ref m_thumbPath );
					m_thumbPath = null;
				}
				if( m_endPath != null )
				{
					Gfx.DisposePath( ref m_endPath );
					m_endPath = null;
				}
				if( m_arrowLeftPath != null )
				{
					Gfx.DisposePath( ref m_arrowLeftPath );
					m_arrowLeftPath = null;
				}
				if( m_arrowRightPath != null )
				{
					Gfx.DisposePath( ref m_arrowRightPath );
					m_arrowRightPath = null;
				}
			}
			base.Dispose( disposing );
		}

		#endregion
	}
}
