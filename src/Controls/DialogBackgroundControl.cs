/*
 * Paints a dialog frame entirely in the background pass. The frame is a rounded inner panel with a
 * drop shadow and a thin border, surrounded either by light highlight edges or, when Dark is set,
 * by a diagonal gradient. OnSizeChanged rebuilds every path and both gradient brushes for the new
 * size, OnPaintBackground draws them, and OnPaint draws nothing. The shared AppColors scheme
 * supplies the colors, and its Changed event rebuilds the brushes and repaints. Once the control
 * is disposed, the paint, resize and bounds handlers return at once.
 */
namespace SyriFen.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.Remoting.Messaging;
	using System.Windows.Forms;

	using SyriFen.Controls.Library;
	using SyriFen.Library;

	public class DialogBackgroundControl : Panel
	{
		private readonly Container components;
		private bool disposed;
		/// <summary>
		/// These blends are shared by every instance and built on first use by the properties
		/// below.
		/// </summary>
		private static Blend _verticalGradientBlend;
		private static Blend _diagonalGradientBlend;
		private bool dark = false;

		private GraphicsPath innerBg = null;
		private GraphicsPath innerBgBorder = null;
		private GraphicsPath innerBgDropShadow = null;
		private GraphicsPath outerGreyHilight = null;
		private GraphicsPath outerWhiteHilight = null;
		private GraphicsPath outerDarkGradient = null;

		private Brush verticalGradientBrush = null;
		private Brush diagonalGradientBrush = null;

		/// <summary>
		/// True only while OnPaintBackground runs; BackColor reads it to report Transparent during
		/// the base erase.
		/// </summary>
		private bool paintingSelf = false;
		private Region originalClip;
		private Region newClip;

		/// <summary>
		/// The factor stays at 0 (the start color) up to 20% along the brush, ramps to 1 (the end
		/// color) by 40%, and holds 1 to the end.
		/// </summary>
		private static Blend VerticalGradientBlend {
			get {
				if(_verticalGradientBlend == null) {
					_verticalGradientBlend = new Blend(4);
					_verticalGradientBlend.Positions[0] = 0.0f;
					_verticalGradientBlend.Positions[1] = 0.2f;
					_verticalGradientBlend.Positions[2] = 0.4f;
					_verticalGradientBlend.Positions[3] = 1.0f;

					_verticalGradientBlend.Factors[0] = 0.0f;
					_verticalGradientBlend.Factors[1] = 0.0f;
					_verticalGradientBlend.Factors[2] = 1.0f;
					_verticalGradientBlend.Factors[3] = 1.0f;
				}
				return _verticalGradientBlend;
			}
		}

		/// <summary>
		/// The factor reaches 0.65 of the way to the end color at 35% along the gradient, then
		/// rises linearly to 1 at the far end.
		/// </summary>
		private static Blend DiagonalGradientBlend {
			get {
				if(_diagonalGradientBlend == null) {
					_diagonalGradientBlend = new Blend(3);
					_diagonalGradientBlend.Positions[0] = 0.0f;
					_diagonalGradientBlend.Positions[1] = 0.35f;
					_diagonalGradientBlend.Positions[2] = 1.0f;

					_diagonalGradientBlend.Factors[0] = 0.0f;
					_diagonalGradientBlend.Factors[1] = 0.65f;
					_diagonalGradientBlend.Factors[2] = 1.0f;
				}
				return _diagonalGradientBlend;
			}
		}

		[Description("Should be set to true if the dialog is a dark dialog."), Browsable(true)]
		public bool Dark {
			get {
				return this.dark;
			}

			set {
				this.dark = value;
				this.Invalidate();
			}
		}

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Callers normally see the theme's flat-area color, but while OnPaintBackground runs the
		/// base erase sees Transparent instead; the setter discards every value.
		/// </summary>
		public override Color BackColor {
			get {
				if(!paintingSelf)
					return AppColors.FlatArea.Basis.Color;
				else
					return Color.Transparent;
			}

			set {
			}
		}

		protected override void Dispose(bool disposing) {
			this.disposed = true;
			if(disposing) {
				Gfx.DoDispose(this.components);

				Gfx.DisposePath(ref innerBg);
				Gfx.DisposePath(ref innerBgBorder);
				Gfx.DisposePath(ref innerBgDropShadow);
				Gfx.DisposePath(ref outerGreyHilight);
				Gfx.DisposePath(ref outerWhiteHilight);
				Gfx.DisposePath(ref outerDarkGradient);

				Gfx.DisposeBrush(ref verticalGradientBrush);
				Gfx.DisposeBrush(ref diagonalGradientBrush);
			}

			// This sits outside the disposing branch so that, whichever way Dispose is reached,
			// the AppColors.Changed event no longer holds or calls this control.
			AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

			base.Dispose(disposing);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent) {
			if (disposed)
				return;

			paintingSelf = true;

			Graphics g = pevent.Graphics;

			// Set the clip to not overlap with things we'll paint in OnPaint
			originalClip = g.Clip;
			newClip = g.Clip.Clone();
			// This cuts out a rectangle 5 px in from each edge, so the base erase touches only the
			// 5 px frame band; on a 200x100 control the excluded area runs from (5,5) to (195,95).
			newClip.Exclude(new Rectangle(5, 5, Width - 10, Height - 10));
			g.Clip = newClip;

			// Paint the white erase
			base.OnPaintBackground(pevent);

			// Reset the clip
			g.Clip = originalClip;

			// Anti-Alias
			if(!dark) {
				// Light frame: the left and bottom highlight is drawn without anti-aliasing and
				// the top and right shadow edge with it, then a 2 px gradient strip is filled on
				// the right edge from y=12 down to 6 px above the bottom.
				g.SmoothingMode = SmoothingMode.None;
				g.DrawPath(AppColors.Surface.Highlight.MediumPen, outerWhiteHilight);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawPath(AppColors.Surface.Shadow.MediumPen, outerGreyHilight);

				g.FillRectangle(verticalGradientBrush, Width - 2, 12, 2, Height - 12 - 6);
			}
			else {
				// Dark frame: one closed rounded rectangle is filled edge to edge with the
				// diagonal gradient, and the inner panel drawn next covers its middle.
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.FillPath(diagonalGradientBrush, outerDarkGradient);
			}

#region Inner Background
			// The inner panel is drawn last in both modes, as shadow, then fill, then border, so
			// each layer lies over the one before.
			g.SmoothingMode = SmoothingMode.None;
			g.FillPath(AppColors.FlatArea.Shadow.SolidBrush, innerBgDropShadow);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPath(AppColors.FlatArea.Basis.SolidBrush, innerBg);
			g.DrawPath(AppColors.FlatArea.Outline.ThinPen, innerBgBorder);
#endregion

			// Automatically turn off the smoothing mode
			g.SmoothingMode = SmoothingMode.None;

			// Clearing the flag makes BackColor report the theme color again, and the clip regions
			// are not kept between paints.
			paintingSelf = false;
			originalClip = null;
			newClip = null;
		}

		/// <summary>
		/// Left empty because everything is drawn in OnPaintBackground, with child controls
		/// painting over it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
		}

		protected override void OnSizeChanged(EventArgs e) {
			if(this.disposed) {
				return;
			}
			base.OnSizeChanged(e);

			// Size-dependent stuff
			if(this.Width <= 0 || this.Height <= 0)
				return;

#region Inner Background
			// Define Inner Background 
			GraphicsPath newInnerBg = new GraphicsPath();
			// This is an open shape: the top-left arc, the top edge, the bottom-right arc and a
			// short left stub. FillPath closes it with a straight segment back to the start, which
			// completes the left edge.
			newInnerBg.AddArc(6, 						6, 						6, 6, 	180,	90);
			newInnerBg.AddLine(10,						6,						Width - 3,				6);
			newInnerBg.AddArc(Width - 9, 				Height - 9, 			6, 6, 	0, 		90);
			newInnerBg.AddLine(6,						Height - 3,				6,						Height - 5);
			Gfx.ReplacePath(ref innerBg, newInnerBg);

			GraphicsPath newInnerBgDropShadow = new GraphicsPath();
			// Three 8x8 arcs (bottom-left, top-left, top-right) are left open, and FillPath closes
			// them with a segment from the top-right arc back to the bottom-left one.
			newInnerBgDropShadow.AddArc(	2, 						Height - 10, 	8, 8, 	90, 	90);
			newInnerBgDropShadow.AddArc(	2, 						2, 				8, 8, 	180,	90);
			newInnerBgDropShadow.AddArc(	Width - 10, 				2, 				8, 8, 	270,	90);
			Gfx.ReplacePath(ref innerBgDropShadow, newInnerBgDropShadow);
#endregion
			// Define Outer White Hilights
			GraphicsPath newOuterGreyHilight = new GraphicsPath();
			// Covers the top edge, the upper-right corner and the right side down to Height - 10;
			// light mode strokes it with the shadow pen.
			newOuterGreyHilight.AddArc(		0, 				1, 			8, 8,	180, 	90);
			newOuterGreyHilight.AddLine(	6,				1,		Width - 8,					1);
			newOuterGreyHilight.AddArc(		Width - 9,		1,			8, 8,	270,	90);
			newOuterGreyHilight.AddLine(	Width - 1,	  	4,		Width - 1,		Height - 10);
			Gfx.ReplacePath(ref outerGreyHilight, newOuterGreyHilight);

			GraphicsPath newOuterWhiteHilight = new GraphicsPath();
			// Covers the left side, the bottom-left corner, the bottom edge and the bottom-right
			// corner; light mode strokes it with the highlight pen.
			newOuterWhiteHilight.AddLine(	1, 				6,		1,						Height - 6);
			newOuterWhiteHilight.AddArc(	0, 				Height - 10, 	8, 8, 	90,		90);
			newOuterWhiteHilight.AddLine(	6,				Height - 1, 	Width - 6,				Height - 1);
			newOuterWhiteHilight.AddArc(	Width - 10,		Height - 10, 	8, 8, 	0, 		90);
			Gfx.ReplacePath(ref outerWhiteHilight, newOuterWhiteHilight);

			GraphicsPath newInnerBgBorder = new GraphicsPath();
			// The same closed rectangle with 8x8 corners that ControlOutline strokes, 2 px in from
			// the left and top and 3 px in from the right and bottom.
			newInnerBgBorder.AddArc(		2,						2,						8, 8,	180,	90);
			newInnerBgBorder.AddArc(		Width - 11,				2,						8, 8,	270,	90);
			newInnerBgBorder.AddArc(		Width - 11,		Height - 11,		8, 8,	0,		90);
			newInnerBgBorder.AddArc(		2,						Height - 11,		8, 8,	90,		90);
			newInnerBgBorder.CloseFigure();
			Gfx.ReplacePath(ref innerBgBorder, newInnerBgBorder);

			GraphicsPath newOuterDarkGradient = new GraphicsPath();
			// The outermost shape, with 10x10 corner arcs touching the control edges; the right
			// and bottom arcs start at Width - 11 and Height - 11, so the path ends at Width - 1
			// and Height - 1.
			newOuterDarkGradient.AddArc(0, 0, 10, 10, 180, 90);
			newOuterDarkGradient.AddArc(Width-10-1, 0, 10, 10, 270, 90);
			newOuterDarkGradient.AddArc(Width-10-1, Height-10-1, 10, 10, 0, 90);
			newOuterDarkGradient.AddArc(0, Height-10-1, 10, 10, 90, 90);
			newOuterDarkGradient.CloseFigure();
			Gfx.ReplacePath(ref outerDarkGradient, newOuterDarkGradient);

			// The vertical brush covers y=10 to Height - 5 at 90 degrees, so it runs top to bottom
			// over the right-edge strip; each new brush needs its Blend set again.
			Gfx.ReplaceBrush(ref verticalGradientBrush, new LinearGradientBrush(new Rectangle(0, 10, 1, Height - 10 - 5), AppColors.Surface.Shadow.Color, AppColors.Surface.Highlight.Color, 90, false));
			((LinearGradientBrush)verticalGradientBrush).Blend = DialogBackgroundControl.VerticalGradientBlend;

			Gfx.ReplaceBrush(ref diagonalGradientBrush, new LinearGradientBrush(new Rectangle(0, 0, Width, Height), AppColors.DialPad.Shadow.Color, AppColors.DialPad.Highlight.Color, 45, true));
			((LinearGradientBrush)diagonalGradientBrush).Blend = DialogBackgroundControl.DiagonalGradientBlend;
				
			Invalidate();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			if(disposed) {
				return;
			}
			// Requests below the minimum are raised rather than rejected. A minimum height of 27
			// keeps the vertical brush rectangle (Height - 15) at 12 px or more and the right
			// strip (Height - 18) at 9 px, and a minimum width of 1 keeps the diagonal brush
			// rectangle non-empty.
			if(height < 27)
				height = 27;
			if(width < 1)
				width = 1;
			base.SetBoundsCore(x, y, width, height, specified);
		}

		[OneWay]
		private void OnStockPaintObjectsChanged() {
			if(disposed) {
				return;
			}
			// Rebuilds both gradient brushes from the current AppColors at the existing size and
			// reattaches the shared blends; the paths do not depend on color, so they are kept.
			Gfx.ReplaceBrush(ref verticalGradientBrush, new LinearGradientBrush(new Rectangle(0, 10, 1, Height - 10 - 5), AppColors.Surface.Shadow.Color, AppColors.Surface.Highlight.Color, 90, false));
			((LinearGradientBrush)verticalGradientBrush).Blend = VerticalGradientBlend;

			Gfx.ReplaceBrush(ref diagonalGradientBrush, new LinearGradientBrush(new Rectangle(0, 0, Width, Height), AppColors.Surface.Shadow.Color, AppColors.Surface.Highlight.Color, 45, true));
			((LinearGradientBrush)diagonalGradientBrush).Blend = DiagonalGradientBlend;

			// Passing true makes child controls repaint as well.
			Invalidate(true);
		}

		public DialogBackgroundControl()
		{
			InitializeComponent();

			this.SetStyle(ControlStyles.DoubleBuffer, true);
			// With AllPaintingInWmPaint and DoubleBuffer, the background and paint passes both run
			// inside WM_PAINT and draw into one off-screen buffer.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			base.OnSizeChanged(null);

			// Paired with the removal in Dispose.
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
		}
	}
}
