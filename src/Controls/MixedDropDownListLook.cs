/*
 * Draws a combo box as a white field with a rounded outline, an inner shadow, a divider, and a
 * 16-pixel raised drop button holding a down-arrow triangle. The button goes on the right side, or
 * on the left when RightToLeft is Yes. The owning control calls PaintBackground, PaintBorder and
 * one of the arrow methods with its Graphics. Every coordinate comes from the width and height of
 * the rectangle given to the constructor or through ClientRectangle. The pens and the button brush
 * are static and shared; only the triangle path belongs to an instance and is released by Dispose.
 */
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
    public class MixedDropDownListLook : IComboBoxLook, IDisposable
    {
        /// <summary>
        /// Buttons's color background
        /// </summary>
        private static readonly Brush DropButtonBrush = AppColors.Surface.CreateGradientBrush(
            new Rectangle(0, 0, 15, 21), 90f);
        /// <summary>
        /// Two-pixel white pen for the lit edges of the drop button.
        /// </summary>
        private static readonly Pen DropButtonWhite = new Pen(Color.White, 2);
        /// <summary>
        /// These pens are taken from AppColors once, when the class is first used, and then shared
        /// by every instance.
        /// </summary>
        private static readonly Pen DropButtonGray = AppColors.Surface.Shadow.MediumPen;
        private static readonly Pen StrokePen = AppColors.Surface.Outline.ThinPen;
        private static readonly Pen DropShadowPen = AppColors.EditArea.Shadow.ThickPen;

        // Combo box's rectangle to display it, saves resources.
        private Rectangle clientRectangle;
        // Arrow that will hover drop down list
        private GraphicsPath trianglePath;
        // ComboBoxControlDisplayMode for widescreen and regualar modes.
        private readonly ComboBoxControlDisplayMode mode;
        // RightToLeft value of text direction.
        private RightToLeft rightToLeft;
        // Determines if object was dispised
        private bool disposed;

        /// <summary>
        /// Intializes the Combo Box to get rectangle and drawing mode
        /// for drawing states.
        /// </summary>
        /// <param name="comboRectangle"></param>
        public MixedDropDownListLook(Rectangle comboRectangle, ComboBoxControlDisplayMode mode, RightToLeft rtl)
        {
            // The triangle is built once and reused; each paint moves it into place with
            // TranslateTransform and does not rebuild it.
            this.trianglePath = Gfx.MakeTriangleDownPath(6, 4);
            this.clientRectangle = comboRectangle;
            this.mode = mode;
            this.rightToLeft = rtl;
        }

        /// <summary>
        /// Same as ClientRectangle
        /// </summary>
        public Rectangle ClientRectangle
        {
            // Set this whenever the combo box is resized, since every later paint call reads its
            // width and height.
            set { this.clientRectangle = value; }
        }


        /// <summary>
        /// Draws background color.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintBackground(Graphics g)
        {
            // The whole rectangle is filled white; the border and the button are painted over it
            // afterwards.
            g.FillRectangle(Brushes.White, this.clientRectangle);
        }

        /// <summary>
        /// Draws border of combo box and accompanying drop
        /// arrow button and divider with shadows and anti-aliasing
        /// to make circular, eliptical corners around graphic points.
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintBorder(Graphics g, bool enabled)
        {
            // Only Width and Height are read, so drawing assumes the control's origin is at the
            // top left.
            Rectangle r = this.clientRectangle;

            // Straight lines are drawn without anti-aliasing so they stay one pixel sharp; only
            // the corner arcs below are smoothed.
            g.SmoothingMode = SmoothingMode.None;

            // Inner shadow along the top and the text-side edge. Left to right, the top line runs
            // from x = 2 to the divider at Width-17. Right to left, it runs from the divider at 16
            // to Width-2, with the side line at Width-3.
            if (this.rightToLeft == RightToLeft.No)
            {
                g.DrawLine(
                    MixedDropDownListLook.DropShadowPen,
                    2, 1, r.Width - 17, 1);
                g.DrawLine(
                    MixedDropDownListLook.DropShadowPen,
                    2, 2, 2, r.Height - 1);
            }
            else
            {
                g.DrawLine(
                    MixedDropDownListLook.DropShadowPen,
                    16, 1, r.Width - 2, 1);
                g.DrawLine(
                    MixedDropDownListLook.DropShadowPen,
                    r.Width - 3, 2, r.Width - 3, r.Height - 1);
            }

            // Enabled outlines use the FlatControl outline pen and disabled ones use StrokePen.
            // Each line stops one pixel short of the corners, leaving room for the arcs; for a
            // width of 120 the top line spans x 1 to 118.
            if (enabled)
            {
                g.DrawLine(
                    AppColors.FlatControl.Outline.ThinPen,
                    1, 0,
                    r.Width - 2, 0);
                g.DrawLine(
                    AppColors.FlatControl.Outline.ThinPen,
                    r.Width - 1, 1,
                    r.Width - 1, r.Height - 2);
                g.DrawLine(
                    AppColors.FlatControl.Outline.ThinPen,
                    r.Width - 2, r.Height - 1,
                    1, r.Height - 1);
                g.DrawLine(
                    AppColors.FlatControl.Outline.ThinPen,
                    0, r.Height - 2, 0, 1);
                // The divider between text and button sits at x = Width-17, or at 16 for right to
                // left. For a width of 120 it is at 103, and the button covers 104 to 119.
                if (this.rightToLeft == RightToLeft.No)
                {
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
                g.DrawLine(MixedDropDownListLook.StrokePen,
                    1, 0,
                    r.Width - 2, 0);
                g.DrawLine(MixedDropDownListLook.StrokePen,
                    r.Width - 1, 1,
                    r.Width - 1, r.Height - 2);
                g.DrawLine(MixedDropDownListLook.StrokePen,
                    r.Width - 2, r.Height - 1,
                    1, r.Height - 1);
                g.DrawLine(MixedDropDownListLook.StrokePen,
                    0, r.Height - 2, 0, 1);
                if (this.rightToLeft == RightToLeft.No)
                {
                    g.DrawLine(MixedDropDownListLook.StrokePen,
                        r.Width - 17, 0, r.Width - 17, r.Height - 1);
                }
                else
                {
                    g.DrawLine(MixedDropDownListLook.StrokePen,
                        16, 0, 16, r.Height - 1);
                }
            }

            // Anti-aliasing is turned on for the corner arcs only.
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // A 3×3 shadow arc rounds the inner shadow's corner, at (3,3) on the left, or at
            // (Width-6,3) on the top right for right to left.
            if (this.rightToLeft == RightToLeft.No)
            {
                g.DrawArc(MixedDropDownListLook.DropShadowPen,
                3, 3, 3, 3, 180f, 90f);
            }
            else
            {
                g.DrawArc(MixedDropDownListLook.DropShadowPen,
                    r.Width - 3 - 3, 3, 3, 3, 270f, 90f);
            }

            // 4×4 arcs close the four outer corners. For 120×22 the right-hand boxes start at
            // (115,0) and (115,17).
            if (enabled)
            {
                g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                    0, 0, 4, 4, 180f, 90f);
                g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                    r.Width - 4 - 1, 0, 4, 4, 270f, 90f);
                g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                    r.Width - 4 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                    0, r.Height - 4 - 1, 4, 4, 90f, 90f);
                // Rounds the button's corners where they meet the divider. The boxes sit at
                // Width-17 using the left quarters, or at 12 using the right quarters for right to
                // left.
                if (this.rightToLeft == RightToLeft.No)
                {
                    g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                        r.Width - 17, 0, 4, 4, 180f, 90f);
                    g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                        r.Width - 17, r.Height - 4 - 1, 4, 4, 90f, 90f);
                }
                else
                {
                    g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                        13 - 1, 0, 4, 4, 270f, 90f);
                    g.DrawArc(AppColors.FlatControl.Outline.ThinPen,
                        13 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                }
            }
            else
            {
                g.DrawArc(MixedDropDownListLook.StrokePen,
                    0, 0, 4, 4, 180f, 90f);
                g.DrawArc(MixedDropDownListLook.StrokePen,
                    r.Width - 4 - 1, 0, 4, 4, 270f, 90f);
                g.DrawArc(MixedDropDownListLook.StrokePen,
                    r.Width - 4 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                g.DrawArc(MixedDropDownListLook.StrokePen,
                    0, r.Height - 4 - 1, 4, 4, 90f, 90f);
                if (this.rightToLeft == RightToLeft.No)
                {
                    g.DrawArc(MixedDropDownListLook.StrokePen,
                        r.Width - 17, 0, 4, 4, 180f, 90f);
                    g.DrawArc(MixedDropDownListLook.StrokePen,
                        r.Width - 17, r.Height - 4 - 1, 4, 4, 90f, 90f);
                }
                else
                {
                    g.DrawArc(MixedDropDownListLook.StrokePen,
                        13 - 1, 0, 4, 4, 270f, 90f);
                    g.DrawArc(MixedDropDownListLook.StrokePen,
                        13 - 1, r.Height - 4 - 1, 4, 4, 0f, 90f);
                }
            }

            // Leaves the Graphics without anti-aliasing for the caller.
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

            if (this.rightToLeft == RightToLeft.No)
            {
                // Button gradient over 15×20 pixels starting at (Width-16, 1); the height is fixed
                // at 20 whatever the control's height.
                g.FillRectangle(MixedDropDownListLook.DropButtonBrush,
                    r.Width - 16, 1, 15, 20);

                // Edges are smoothed: white on the left and top gives the raised look, and grey on
                // the right and bottom gives its shadow.
                g.SmoothingMode = SmoothingMode.AntiAlias;

                // White edge at the button's left, x = Width-16, running from Height-2 up to 2;
                // for a width of 120 that is x = 104.
                g.DrawLine(MixedDropDownListLook.DropButtonWhite,
                    r.Width - 16, r.Height - 2, r.Width - 16, 2);

                g.DrawArc(MixedDropDownListLook.DropButtonWhite,
                    r.Width - 16, 2, 4, 4, 180f, 90f);

                g.DrawLine(MixedDropDownListLook.DropButtonWhite,
                    r.Width - 14, 2, r.Width - 3, 2);
                g.DrawLine(MixedDropDownListLook.DropButtonGray,
                    r.Width - 2, 2, r.Width - 2, r.Height - 2);

                // A 4×4 grey arc at (Width-6, Height-6) joins the right edge to the bottom edge.
                g.DrawArc(MixedDropDownListLook.DropButtonGray,
                    r.Width - 6, r.Height - 6, 4, 4, 0f, 90f);
                g.DrawLine(MixedDropDownListLook.DropButtonGray,
                    r.Width - 2, r.Height - 2, r.Width - 15, r.Height - 2);
            }
            else
            {
                // Mirrored layout: the button fills x 1 to 15, the white edge faces the text at x
                // = 15, and the grey edge lies on the outer side at x = 1.
                g.FillRectangle(MixedDropDownListLook.DropButtonBrush,
                    1, 1, 15, 20);

                g.SmoothingMode = SmoothingMode.AntiAlias;

                g.DrawLine(MixedDropDownListLook.DropButtonWhite,
                    15, r.Height - 2, 15, 2);

                g.DrawArc(MixedDropDownListLook.DropButtonWhite,
                    11, 2, 4, 4, 270f, 90f);

                g.DrawLine(MixedDropDownListLook.DropButtonWhite,
                    13, 2, 2, 2);
                g.DrawLine(MixedDropDownListLook.DropButtonGray,
                    1, 2, 1, r.Height - 2);

                g.DrawArc(MixedDropDownListLook.DropButtonGray,
                    1, r.Height - 6, 4, 4, 90f, 90f);
                g.DrawLine(MixedDropDownListLook.DropButtonGray,
                    1, r.Height - 2, 14, r.Height - 2);
            }

            // The triangle is filled without anti-aliasing.
            g.SmoothingMode = SmoothingMode.None;

            // Arrow offset: x = Width-11 left to right, or 6 right to left; y = 10 in Tall mode,
            // otherwise 8. For a width of 120 the offset is (109, 8).
            if (this.rightToLeft == RightToLeft.No)
            {
                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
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

            // Black when enabled, otherwise the FlatControl disabled-text colour.
            if (enabled)
            {
                g.FillPath(Brushes.Black, this.trianglePath);
            }
            else
            {
                g.FillPath(AppColors.FlatControl.DisabledText.SolidBrush, this.trianglePath);
            }

            // Returns the transform to identity so later drawing is not offset; any transform the
            // caller set before this call is cleared too.
            g.ResetTransform();
        }

        /// <summary>
        /// Draws selected state.  This will paint the down arrow and
        /// adjust the position accordingly.  
        /// </summary>
        /// <param name="g">Combo Box's Graphics object.</param>
        public void PaintArrowSelected(Graphics g, bool erased)
        {
            // Pressed look: only the gradient is drawn, with no white or grey edges. The arrow is
            // always black and sits one pixel right of and below its normal position.
            Rectangle r = this.clientRectangle;

            if (this.rightToLeft == RightToLeft.No)
            {
                g.FillRectangle(MixedDropDownListLook.DropButtonBrush,
                    r.Width - 16, 1, 15, 20);

                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
                    // Compared with the normal offset (Width-11, 10), this is (Width-10, 11); the
                    // other three offsets shift by one in both directions in the same way.
                    g.TranslateTransform(r.Width - 10, 8 + 3);
                }
                else
                {
                    g.TranslateTransform(r.Width - 10, 6 + 3);
                }
            }
            else
            {
                g.FillRectangle(MixedDropDownListLook.DropButtonBrush,
                    1, 1, 15, 20);

                if (this.mode == ComboBoxControlDisplayMode.Tall)
                {
                    g.TranslateTransform(4 + 3, 8 + 3);
                }
                else
                {
                    g.TranslateTransform(4 + 3, 6 + 3);
                }
            }

            g.FillPath(Brushes.Black, this.trianglePath);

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
            // Ignores y and RightToLeft: any x strictly inside either 16-pixel band counts. For a
            // width of 120, x from 105 to 119 or from 1 to 15 returns true; x = 0, 16 and 104
            // return false.
            if (x > this.clientRectangle.Width - 16 &&
                x < this.clientRectangle.Width)
            {
                return true;
            }
            if (x > 0 && x < 16)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read or write right to left text reading of combo box.
        /// </summary>
        public RightToLeft RightToLeft
        {
            // Read on every paint call, so a change takes effect on the next paint.
            get { return this.rightToLeft; }
            set { this.rightToLeft = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The flag makes repeated calls do nothing; the static pens and brush are shared and
            // are not released here.
            if (!this.disposed)
            {
                this.disposed = true;
                Gfx.DisposePath(ref this.trianglePath);
            }
        }

        #endregion
    }
}
