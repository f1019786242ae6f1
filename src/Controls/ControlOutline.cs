/*
 * Draws a thin, anti-aliased rounded-rectangle outline on a panel. OnSizeChanged builds the
 * outline path for the current size, stores it in innerBgBoundary through Gfx.ReplacePath and
 * invalidates the control. OnPaint then strokes that stored path with the theme's outline pen. The
 * constructor calls OnSizeChanged itself so a path exists before the first paint. Once Dispose has
 * set the disposed flag, painting and resizing return at once.
 */
namespace SyriFen.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	using SyriFen.Library;

	public class ControlOutline : Panel
	{
		private const int WS_EX_LAYOUTRTL = 0x00400000;
		private const int WS_EX_NOINHERITLAYOUT = 0x00100000;

		private bool disposed;

		private GraphicsPath innerBgBoundary = null;

		protected override CreateParams CreateParams {
			get {
				CreateParams result = base.CreateParams;
				// Mirroring is applied through the window's extended styles only at run time, so
				// the designer surface keeps a left-to-right layout; WS_EX_NOINHERITLAYOUT stops
				// the mirroring from passing on to child windows.
				if(!DesignMode && RightToLeft == RightToLeft.Yes) {
					result.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
				}
				return result;
			}
		}

		private void InitializeComponent()
		{
		}

		protected override void Dispose(bool disposing) {
			disposed = true;
			if(disposing) {
				Gfx.DisposePath(ref innerBgBoundary);
			}

			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs pe) {
			// Dispose sets this flag and releases the path, so after that neither painting nor
			// resizing touches the path.
			if (disposed)
				return;

			Graphics g = pe.Graphics;

			g.SmoothingMode = SmoothingMode.AntiAlias;

			// Border
			g.DrawPath(SyriFen.Controls.Library.AppColors.FlatControl.Outline.ThinPen, innerBgBoundary);

			// Automatically turn off the smoothing mode
			g.SmoothingMode = SmoothingMode.None;
		}

		protected override void OnSizeChanged(EventArgs e) {
			if (disposed)
				return;

			base.OnSizeChanged(e);

			// Rounded rectangle for inner background
			GraphicsPath newInnerBgBoundary = new GraphicsPath();
			// Four 8x8 quarter arcs inset from the edges, joined by the straight segments
			// GraphicsPath adds between them; the right and bottom arcs start at Width - 11 and
			// Height - 11, so on a 100x50 panel the outline spans x=2..97 and y=2..42.
			newInnerBgBoundary.AddArc(		2,						2,						8, 8,	180,	90);
			newInnerBgBoundary.AddArc(		this.Width - 11,		2,						8, 8,	270,	90);
			newInnerBgBoundary.AddArc(		this.Width - 11,		this.Height - 11,		8, 8,	0,		90);
			newInnerBgBoundary.AddArc(		2,						this.Height - 11,		8, 8,	90,		90);
			newInnerBgBoundary.CloseFigure();
			// OnPaint strokes whatever path this field holds, so it must be set before the first
			// paint.
			SyriFen.Library.Gfx.ReplacePath(ref innerBgBoundary, newInnerBgBoundary);

			this.Invalidate();
		}

		public ControlOutline()
		{
			InitializeComponent();

			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			// Calls the override so the outline path is built for the initial size; it is
			// rebuilt whenever the size changes.
			this.OnSizeChanged(EventArgs.Empty);
		}
	}
}
