/*
 * Paints a panel as a raised, rounded surface. The surface has a flat base fill, a shadow edge
 * along the top and right, a highlight edge along the left and bottom, thin gradient strips down
 * both sides, and a rounded inner area filled with a gradient. The constructor creates the three
 * paths and two brushes. OnSizeChanged rebuilds the paths and the side-strip brush for the new
 * size, and OnPaint draws them in a fixed order. The inner fill brush is rebuilt lazily in OnPaint
 * when the client rectangle has changed, and both brushes are rebuilt when AppColors raises
 * Changed. A disposed flag stops painting, resizing and bounds changes once Dispose has released
 * the paths and brushes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls
{
    /// <summary>
    /// Panel that paints a rounded, gradient-shaded surface background.
    /// </summary>
    public class ControlBackground : Panel
    {
        /// <summary>
        /// Win32 extended styles: WS_EX_LAYOUTRTL mirrors the window's layout, and
        /// WS_EX_NOINHERITLAYOUT keeps child windows from inheriting that mirroring.
        /// </summary>
        private const int WS_EX_LAYOUTRTL = 0x00400000;
        private const int WS_EX_NOINHERITLAYOUT = 0x00100000;

        /// <summary>
        /// Adds the mirrored layout only at run time and only when RightToLeft is Yes, so the
        /// designer surface is never mirrored.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CreateParams baseParams = base.CreateParams;

                if (!this.DesignMode &&
                    this.RightToLeft == RightToLeft.Yes)
                {
                    baseParams.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
                }
                return baseParams;
            }
        }

        private Brush gradientBrush;
        private Rectangle gradientBrushRectangle;
        /// <summary>
        /// A single blend shared by every instance, created on first access and then reused.
        /// </summary>
        private static Blend _verticalGradientBlend;
        private static Blend VerticalGradientBlend
        {
            get
            {
                if (_verticalGradientBlend == null)
                {
                    // There are four points. From 0 to 10% of the height the factor is 0, so the
                    // start (shadow) colour holds. From 10% to 20% it ramps to factor 1, and from
                    // 20% to the bottom it stays at the end (highlight) colour.
                    _verticalGradientBlend = new Blend(4);
                    _verticalGradientBlend.Positions[0] = 0;
                    _verticalGradientBlend.Positions[1] = .1f;
                    _verticalGradientBlend.Positions[2] = .2f;
                    _verticalGradientBlend.Positions[3] = 1;
                    _verticalGradientBlend.Factors[0] = 0;
                    _verticalGradientBlend.Factors[1] = 0;
                    _verticalGradientBlend.Factors[2] = 1;
                    _verticalGradientBlend.Factors[3] = 1;
                }

                return _verticalGradientBlend;
            }
        }
        /// <summary>
        /// Set at the start of Dispose; OnPaint, OnSizeChanged and SetBoundsCore return early once
        /// it is true, because the paths and brushes they use have been released.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Rounded rectangle inset 2 pixels; it is filled with gradientBrush and is not stroked.
        /// </summary>
        private GraphicsPath innerBgBoundary;
        /// <summary>
        /// Open path along the top edge and down the right edge, stroked with the shadow pen.
        /// </summary>
        private GraphicsPath outerGreyHilight;
        /// <summary>
        /// Open path down the left edge and along the bottom edge, stroked with the highlight pen.
        /// </summary>
        private GraphicsPath outerWhiteHilight;
        private Brush verticalGradientBrush;
        /// <summary>
        /// One pixel wide and as tall as the control; only its Height is updated on resize.
        /// </summary>
        private Rectangle verticalGradientBrushRectangle;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            this.disposed = true;

            if (disposing)
            {
                Gfx.DisposePath(ref this.innerBgBoundary);
                Gfx.DisposePath(ref this.outerGreyHilight);
                Gfx.DisposePath(ref this.outerWhiteHilight);
                Gfx.DisposeBrush(ref this.verticalGradientBrush);
                Gfx.DisposeBrush(ref this.gradientBrush);

                // Removes the handler added in the constructor, so later colour changes no longer
                // reach this control.
                AppColors.Changed -= new MethodInvoker(this.OnAppColorsChanged);
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.disposed) return;

            Graphics g = pe.Graphics;

            // Base colour over the whole client area; every later layer is drawn on top of it.
            g.FillRectangle(
                AppColors.Surface.Basis.SolidBrush,
                this.ClientRectangle);

            // Anti-aliasing smooths the curved edges; it is reset to None at the end so the
            // Graphics is left as it was found.
            g.SmoothingMode = SmoothingMode.AntiAlias;

            g.DrawPath(
                AppColors.Surface.Shadow.MediumPen,
                this.outerGreyHilight);
            g.DrawPath(
                AppColors.Surface.Highlight.MediumPen,
                this.outerWhiteHilight);

            // Two-pixel side strips, at x = Width-2 and at x = 0, starting at y = 2 and Height-6
            // tall. For a height of 26 they span y 2 to 21.
            g.FillRectangle(this.verticalGradientBrush, this.Width - 2, 2, 2, this.Height - 6);
            g.FillRectangle(this.verticalGradientBrush, 0, 2, 2, this.Height - 6);

            // The gradient is laid out over the rectangle the brush was built for, so the brush is
            // rebuilt only when the client rectangle differs from the one recorded.
            if (!this.gradientBrushRectangle.Equals(this.ClientRectangle))
            {
                Gfx.ReplaceBrush(ref
                    this.gradientBrush,
                    AppColors.Surface.CreateGradientBrush(this.ClientRectangle, 90f));

                this.gradientBrushRectangle = this.ClientRectangle;
            }
            g.FillPath(this.gradientBrush, this.innerBgBoundary);

            g.SmoothingMode = SmoothingMode.None;
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Fills the base colour first. In right-to-left mode the whole area is then covered
            // with the gradient brush as well.
            pevent.Graphics.FillRectangle(
                AppColors.Surface.Basis.SolidBrush,
                this.ClientRectangle);

            if (this.RightToLeft == RightToLeft.Yes)
            {
                pevent.Graphics.FillRectangle(this.gradientBrush,
                    this.ClientRectangle);
            }
            base.OnPaintBackground(pevent);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.disposed) return;

            base.OnSizeChanged(e);

            // Four 3×3 corner arcs inset by 2, joined by CloseFigure into a rounded rectangle. For
            // 100×26 the arcs sit at (2,2), (94,2), (94,20) and (2,20).
            this.innerBgBoundary.Reset();
            this.innerBgBoundary.AddArc(2, 2, 3, 3, 180f, 90f);
            this.innerBgBoundary.AddArc(this.Width - 6, 2, 3, 3, 270f, 90f);
            this.innerBgBoundary.AddArc(this.Width - 6, this.Height - 6, 3, 3, 0f, 90f);
            this.innerBgBoundary.AddArc(2, this.Height - 6, 3, 3, 90f, 90f);
            this.innerBgBoundary.CloseFigure();

            // 6×6 arc at the top left, a top line at y = 1 running to Width-7, a 6×6 arc at the
            // top right, then the right edge at x = Width-1 down to Height-7.
            this.outerGreyHilight.Reset();
            this.outerGreyHilight.AddArc(0, 1, 6, 6, 180f, 90f);
            this.outerGreyHilight.AddLine(6, 1,
                this.Width - 6 - 1, 1);
            this.outerGreyHilight.AddArc(this.Width - 6 - 1, 1, 6, 6, 270f, 90f);
            this.outerGreyHilight.AddLine(this.Width - 1,
                6, this.Width - 1, this.Height - 6 - 1);

            // Left edge at x = 1, a 4×4 arc at the bottom left, a bottom line at y = Height-2, and
            // a 4×4 arc whose box starts at (Width-6, Height-6).
            this.outerWhiteHilight.Reset();
            this.outerWhiteHilight.AddLine(1, 6, 1, this.Height - 6 - 1);
            this.outerWhiteHilight.AddArc(1, this.Height - 6,
                4, 4, 90f, 90f);
            this.outerWhiteHilight.AddLine(4,
                this.Height - 2, this.Width - 4 - 1, this.Height - 2);
            this.outerWhiteHilight.AddArc(this.Width - 4 - 2,
                this.Height - 4 - 2, 4, 4, 0f, 90f);

            // The brush spans a fixed rectangle, so a new height needs a new brush. The blend is
            // applied again because a new brush starts with an even, linear blend.
            this.verticalGradientBrushRectangle.Height = this.Height;
            Gfx.ReplaceBrush(
                ref this.verticalGradientBrush,
                new LinearGradientBrush(this.verticalGradientBrushRectangle,
                AppColors.Surface.Shadow.Color,
                AppColors.Surface.Highlight.Color,
                90f, false));
            LinearGradientBrush b = this.verticalGradientBrush as LinearGradientBrush;
            if (b != null) b.Blend = VerticalGradientBlend;

            // Repaints with the rebuilt paths.
            this.Invalidate();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (this.disposed) return;

            // Heights below 26 are raised to 26; for example, a request for 20 is stored as 26.
            if (height < 26) height = 26;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        public ControlBackground()
        {
            InitializeComponent();

            // Double buffering and user painting let this class draw every pixel itself;
            // ResizeRedraw repaints the whole control on every resize.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.innerBgBoundary = new GraphicsPath();
            this.outerGreyHilight = new GraphicsPath();
            this.outerWhiteHilight = new GraphicsPath();

            // Records the rectangle the fill brush is built for, so OnPaint rebuilds the brush
            // only after a change.
            this.gradientBrushRectangle = this.ClientRectangle;
            gradientBrush = AppColors.Surface.CreateGradientBrush(
                this.ClientRectangle, 90f);

            this.verticalGradientBrushRectangle = new Rectangle(0, 0, 1, this.Height);
            this.verticalGradientBrush = new LinearGradientBrush(
                this.verticalGradientBrushRectangle,
                AppColors.Surface.Shadow.Color,
                AppColors.Surface.Highlight.Color,
                90f, false);
            LinearGradientBrush b = this.verticalGradientBrush as LinearGradientBrush;
            if (b != null) b.Blend = VerticalGradientBlend;

            // Runs the base size-change handling, not this class's override, so no path geometry
            // is built by this call.
            base.OnSizeChanged(null);

            // Keeps both brushes in step with theme colour changes; the handler is removed in
            // Dispose.
            AppColors.Changed += new MethodInvoker(this.OnAppColorsChanged);
        }

        /// <summary>
        /// Rebuilds both brushes from the current colours and current rectangles; it does not
        /// request a repaint itself.
        /// </summary>
        private void OnAppColorsChanged()
        {
            Gfx.ReplaceBrush(
                ref this.gradientBrush,
                AppColors.Surface.CreateGradientBrush(this.ClientRectangle, 90f));

            Gfx.ReplaceBrush(
                ref this.verticalGradientBrush,
                new LinearGradientBrush(this.verticalGradientBrushRectangle,
                AppColors.Surface.Shadow.Color,
                AppColors.Surface.Highlight.Color,
                90f, false));
        }
    }
}
