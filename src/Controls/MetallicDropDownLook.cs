using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SyriFen.Controls.Library;
using SyriFen.Library;
using System.Windows.Forms;

namespace SyriFen.Controls
{
    /// <summary>
    /// This class handles drawing the drop arrows
    /// and borders for the combo box for good rendering
    /// based on theme and visual style to match Windows XP.
    /// </summary>
    public class MetallicDropDownLook : IComboBoxLook, IDisposable
    {
        // Combo box's rectangle to display it, saves resources.
        private Rectangle clientRectangle;
        // Arrow that will hover drop down list
        private GraphicsPath trianglePath;
        // ComboBoxControlDisplayMode for widescreen and regualar modes.
        private readonly ComboBoxControlDisplayMode mode;
        // RightToLeft value of text direction.
        private RightToLeft rightToLeft;
        // Flat, metallic buttons to draw combo base
        private readonly ButtonLook arrowButtonLook;

        /// <summary>
        /// Intializes the Combo Box to get rectangle and drawing mode
        /// for drawing states.
        /// </summary>
        /// <param name="comboRectangle"></param>
        public MetallicDropDownLook(Rectangle comboRectangle, ComboBoxControlDisplayMode mode, RightToLeft rtl)
        {
            // The arrow path is built once and reused; every paint moves it into place with a
            // transform instead of rebuilding it.
            this.trianglePath = Gfx.MakeTriangleDownPath(6, 4);
            this.clientRectangle = comboRectangle;
            this.mode = mode;
            this.rightToLeft = rtl;

            this.arrowButtonLook = new ButtonSurfaceLook();
            // The button is 16 pixels wide, the same width the divider, hit test and translate
            // offsets all assume; its height is fixed here, so a later ClientRectangle change does
            // not resize it.
            this.arrowButtonLook.Size = new Size(16, this.clientRectangle.Height);
        }

        /// <summary>
        /// Same as ClientRectangle
        /// </summary>
        public Rectangle ClientRectangle
        {
            // Only the rectangle is replaced; the arrow button keeps the height it got in the
            // constructor.
            set { this.clientRectangle = value; }
        }

        /// <summary>
        /// Draws the background color of the surface
        /// and the edit area.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintBackground(Graphics g)
        {
            g.FillRectangle(AppColors.Surface.Basis.SolidBrush,
                this.clientRectangle);
            // The edit area is inset by one pixel on each side so the outline drawn in PaintBorder
            // sits on the surface colour.
            g.FillRectangle(AppColors.EditArea.Basis.SolidBrush,
                new Rectangle(1, 1,
                this.clientRectangle.Width - 2, this.clientRectangle.Height - 2));
        }

        /// <summary>
        /// Draws border of combo box and accompanying drop
        /// arrow button and divider with shadows and anti-aliasing
        /// to make circular, eliptical corners around graphic points.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintBorder(Graphics g, bool enabled)
        {
            Rectangle r = this.clientRectangle;

            // Straight edges are drawn without anti-aliasing so one-pixel lines stay crisp; the
            // corners are added later with anti-aliasing.
            g.SmoothingMode = SmoothingMode.None;

            // The inner shadow runs along the top and the text-side edge, stopping at the 16-pixel
            // button, which sits on the right for left-to-right and on the left otherwise.
            if (this.rightToLeft == RightToLeft.No)
            {
                g.DrawLine(
                    AppColors.EditArea.Shadow.ThickPen,
                    2, 1, r.Width - 17, 1);
                g.DrawLine(
                    AppColors.EditArea.Shadow.ThickPen,
                    2, 2, 2, r.Height - 1);
            }
            else
            {
                g.DrawLine(
                    AppColors.EditArea.Shadow.ThickPen,
                    16, 1, r.Width - 2, 1);
                g.DrawLine(
                    AppColors.EditArea.Shadow.ThickPen,
                    r.Width - 3, 2, r.Width - 3, r.Height - 1);
            }

            // Both branches draw the same outline; only the divider pen differs when enabled.
            if (enabled)
            {
                // Edges stop one pixel short of each corner so the anti-aliased arcs below can
                // close the gaps.
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    1, 0,
                    r.Width - 2, 0);
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    r.Width - 1, 1,
                    r.Width - 1, r.Height - 2);
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    r.Width - 2, r.Height - 1,
                    1, r.Height - 1);
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    0, r.Height - 2, 0, 1);
                if (this.rightToLeft == RightToLeft.No)
                {
                    // Divider between the edit area and the button: at Width - 17 for
                    // left-to-right, at x = 16 mirrored.
                    g.DrawLine(
                        AppColors.FlatControl.Outline.ThinPen,
                        r.Width - 17, 0, r.Width - 17, r.Height - 1);
                }
                else
                {
                    g.DrawLine(
                        AppColors.FlatControl.Outline.ThinPen,
                        16, 0, 16, r.Height - 1);
                }
            }
            else
            {
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    1, 0,
                    r.Width - 2, 0);
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    r.Width - 1, 1,
                    r.Width - 1, r.Height - 2);
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    r.Width - 2, r.Height - 1,
                    1, r.Height - 1);
                g.DrawLine(
                    AppColors.Surface.Outline.ThinPen,
                    0, r.Height - 2, 0, 1);
                if (this.rightToLeft == RightToLeft.No)
                {
                    g.DrawLine(
                        AppColors.Surface.Outline.ThinPen,
                        r.Width - 17, 0, r.Width - 17, r.Height - 1);
                }
                else
                {
                    g.DrawLine(
                        AppColors.Surface.Outline.ThinPen,
                        16, 0, 16, r.Height - 1);
                }
            }

            // Corners are smoothed here; the mode is set back to None at the end so later drawing
            // on the same Graphics is not left anti-aliased.
            g.SmoothingMode = SmoothingMode.AntiAlias;

            if (this.rightToLeft == RightToLeft.No)
            {
                g.DrawArc(AppColors.EditArea.Shadow.ThickPen,
                3, 3, 3, 3, 180f, 90f);
            }
            else
            {
                g.DrawArc(AppColors.EditArea.Shadow.ThickPen,
                    r.Width - 3 - 3, 3, 3, 3, 270f, 90f);
            }

            if (enabled)
            {
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    0, 0, 4, 4, 180f, 90f);
                // Arc boxes are 4 by 4 placed at Width - 5 so the arc ends on the last pixel
                // column, for example x 95 to 99 on a 100-pixel-wide box.
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    r.Width - 4 - 1, 0, 4, 4, 270f, 90f);
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    r.Width - 4 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    0, r.Height - 4 - 1, 4, 4, 90f, 90f);
                if (this.rightToLeft == RightToLeft.No)
                {
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        r.Width - 17, 0, 4, 4, 180f, 90f);
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        r.Width - 17, r.Height - 4 - 1, 4, 4, 90f, 90f);
                }
                else
                {
                    // 13 - 1 = 12 puts the 4-pixel arc box at x 12 to 16, so it ends on the
                    // mirrored divider at x = 16.
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        13 - 1, 0, 4, 4, 270f, 90f);
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        13 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                }
            }
            else
            {
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    0, 0, 4, 4, 180f, 90f);
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    r.Width - 4 - 1, 0, 4, 4, 270f, 90f);
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    r.Width - 4 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                g.DrawArc(AppColors.Surface.Outline.ThinPen,
                    0, r.Height - 4 - 1, 4, 4, 90f, 90f);
                if (this.rightToLeft == RightToLeft.No)
                {
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        r.Width - 17, 0, 4, 4, 180f, 90f);
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        r.Width - 17, r.Height - 4 - 1, 4, 4, 90f, 90f);
                }
                else
                {
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        13 - 1, 0, 4, 4, 270f, 90f);
                    g.DrawArc(AppColors.Surface.Outline.ThinPen,
                        13 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                }
            }

            g.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Draws no focus, no painting necessary.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintFocus(Graphics g, bool border)
        {
            // No Paint
        }

        /// <summary>
        /// Draws the normal drop arrow state.  This will paint the down
        /// arrow and adjust the position accordingly.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintArrowNormal(Graphics g, bool enabled)
        {
            Rectangle r = this.clientRectangle;

            // The button look paints at its own origin, so the transform moves it to the
            // right-hand 16 pixels, or keeps it at the left edge for right-to-left.
            g.TranslateTransform(this.rightToLeft == RightToLeft.No ? r.Width - 16 : 0, 0);
            this.arrowButtonLook.Paint(g, String.Empty,
                AppFonts.TextFont, false, enabled);
            // The transform is reset before positioning the arrow, because the next translate is
            // absolute rather than added to the button offset.
            g.ResetTransform();

            if (this.rightToLeft == RightToLeft.No)
            {
                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
                    // The widescreen mode drops the arrow 2 pixels lower than regular mode (8
                    // against 6) plus the shared 2-pixel offset.
                    g.TranslateTransform(r.Width - 11, 8 + 2);
                }
                else
                {
                    g.TranslateTransform(r.Width - 11, 6 + 2);
                }
            }
            else
            {
                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
                    g.TranslateTransform(4 + 2, 8 + 2);
                }
                else
                {
                    g.TranslateTransform(4 + 2, 6 + 2);
                }
            }

            if (enabled)
            {
                g.FillPath(AppColors.Surface.Text.SolidBrush, this.trianglePath);
            }
            else
            {
                g.FillPath(AppColors.Surface.DisabledText.SolidBrush, this.trianglePath);
            }

            // The transform must be reset so later painting on this Graphics is not shifted.
            g.ResetTransform();
        }

        /// <summary>
        /// Draws selected state.  This will paint the down arrow and
        /// adjust the position accordingly.  
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintArrowSelected(Graphics g, bool erased)
        {
            Rectangle r = this.clientRectangle;

            // The button is painted pressed (true) and enabled whatever the control state.
            g.TranslateTransform(this.rightToLeft == RightToLeft.No ? r.Width - 16 : 0, 0);
            this.arrowButtonLook.Paint(g, String.Empty,
                AppFonts.TextFont, true, true);
            g.ResetTransform();

            if (this.rightToLeft == RightToLeft.No)
            {
                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
                    // The selected arrow is one pixel further right and down than in the normal
                    // state, which gives a pressed look.
                    g.TranslateTransform(r.Width - 10, 8 + 3);
                }
                else
                {
                    g.TranslateTransform(r.Width - 10, 6 + 3);
                }
            }
            else
            {
                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
                    g.TranslateTransform(4 + 3, 8 + 3);
                }
                else
                {
                    g.TranslateTransform(4 + 3, 6 + 3);
                }
            }

            g.FillPath(AppColors.Surface.Text.SolidBrush, this.trianglePath);
            g.ResetTransform();
        }

        /// <summary>
        /// Draws disabled drop arrow state, no painting necessary.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void DrawDisabledState(Graphics g)
        {
        }

        /// <summary>
        /// Determines if mouse hit drop-down arrow
        /// </summary>
        /// <param name="x">Mouse X coordinate</param>
        /// <param name="y">Mouse Y coordinate</param>
        /// <returns></returns>
        public bool IsDropArrowHit(int x, int y)
        {
            // The hit area excludes both edges: for a 100-pixel box, x from 85 to 99 hits when
            // left-to-right and x from 1 to 15 when right-to-left; y is not checked.
            if (this.rightToLeft == RightToLeft.No)
            {
                if (x > this.clientRectangle.Width - 16 &&
                    x < this.clientRectangle.Width)
                {
                    return true;
                }
            }
            else
            {
                if (x > 0 && x < 16)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Read or write right to left text reading of combo box.
        /// </summary>
        public RightToLeft RightToLeft
        {
            get { return this.rightToLeft; }
            set { this.rightToLeft = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Disposing twice is left to Gfx.DisposePath, since this class keeps no disposed flag.
            Gfx.DisposePath(ref this.trianglePath);
        }

        #endregion
    }
}
