/*
 * Paints ColorSchemeToolStrip's main strip as a filled rounded rectangle whose outline changes
 * when the strip is disabled, plus an inset rounded focus outline while it has focus; drop-downs
 * keep the base look. Arrows use the normal or disabled text color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.YA3.ConfigurationWindow
{
    internal class ColorSchemeToolStripRenderer : ToolStripRenderer
    {
        private const int Offset = 0;

        /// <summary>
        /// Kept between paints and replaced through Gfx.ReplacePath on each paint, since the strip
        /// size can change.
        /// </summary>
        private GraphicsPath m_curve;
        private GraphicsPath m_focusCurve;

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBackground(e);

            if (!e.ToolStrip.IsDropDown)
            {
                Gfx.ReplacePath(ref m_curve, Gfx.MakeRoundRectPath(4, Offset, Offset, e.ToolStrip.Size.Width - 3, e.ToolStrip.Size.Height - 3));
                e.Graphics.FillPath(AppColors.FlatControl.Basis.SolidBrush, m_curve);
                // Antialiasing is on only for the outline and is switched back off before the
                // focus outline.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                if (e.ToolStrip.Enabled)
                {
                    e.Graphics.DrawPath(AppColors.FlatControl.Outline.ThinPen, m_curve);
                }
                else
                {
                    e.Graphics.DrawPath(AppColors.FlatControl.DisabledOutline.ThinPen, m_curve);
                }
                e.Graphics.SmoothingMode = SmoothingMode.None;

                if (e.ToolStrip.Focused)
                {
                    Gfx.ReplacePath(ref m_focusCurve, Gfx.MakeRoundRectPath(2, 2, 2, e.ToolStrip.Size.Width - 7, e.ToolStrip.Size.Height - 7));
                    // The medium pen in the area color goes down first, then the dotted focus pen
                    // over it.
                    e.Graphics.DrawPath(AppColors.FlatArea.Basis.MediumPen, m_focusCurve);
                    e.Graphics.DrawPath(AppColors.FlatControl.Focus.DottedPen, m_focusCurve);
                }
            }
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            e.ArrowColor = e.Item.Enabled ? AppColors.FlatControl.Text.Color : AppColors.FlatControl.DisabledText.Color;
            base.OnRenderArrow(e);
        }
    }
}
