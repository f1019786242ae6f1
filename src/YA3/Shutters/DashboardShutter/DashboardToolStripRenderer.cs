/*
 * Paints DashboardToolStrip. The strip gets a rounded, filled and outlined background, grip
 * strokes that depend on its layout, and dotted separators between its items, while drop-down
 * menus get a plain filled rectangle. The renderer also draws its own overflow arrow and
 * split-button dividers, draws item images at 16 by 16, and moves text clear of the image with an
 * end ellipsis. Initialize creates the dashed grip pen, and the background painter calls
 * Initialize itself if that pen is still null. Shading while dragging comes from the strip's
 * Dragging property, read on each paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	internal class DashboardToolStripRenderer : ToolStripRenderer
	{
		public DashboardToolStripRenderer()
		{
		}

		protected override void Initialize(ToolStrip toolStrip)
		{
			base.Initialize(toolStrip);
			// Dash pattern {1, 3} draws 1 unit of line followed by a 3-unit gap, which gives the
			// dotted grip strokes.
			dashedWindowInnerBorderGrayPen = new Pen(AppColors.FlatControl.Outline.Color);
			float[] dashValues = { 1, 3 };
			dashedWindowInnerBorderGrayPen.DashPattern = dashValues;
			toolStrip.Font = AppFonts.TextFont;
		}

		#region Rendering Properties

		public bool Dragging
		{
			get
			{
				return dragging;
			}

			set
			{
				dragging = value;
			}
		}

		#endregion
		#region Overridden Methods

		protected override void OnRenderOverflowButtonBackground(ToolStripItemRenderEventArgs e)
		{
			base.OnRenderOverflowButtonBackground(e);

			// Draw a triangle beneath down arrow

			Graphics g = e.Graphics;
			GraphicsPath arrow = Gfx.MakeTriangleDownPath(6, 4);
			g.SmoothingMode = SmoothingMode.None;
			// Centres the 6 by 4 triangle: half its width (3) and half its height (2) are
			// subtracted from the item's centre. For a 6 by 20 button the offset is (0, 8).
			g.TranslateTransform(e.Item.Bounds.Width / 2 - 3, e.Item.Bounds.Height / 2 - 2);
			g.FillPath(Brushes.Black, arrow);
			g.ResetTransform();
		}

		protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
		{
			base.OnRenderSplitButtonBackground(e);

			// Draw dotted separator line around split area

			ToolStripSplitButton tssb = e.Item as ToolStripSplitButton;

			if (tssb != null)
			{
				Graphics g = e.Graphics;
				// Two dotted verticals mark the splitter and the left edge of the button. A 4 by 7
				// right-pointing triangle is then placed about the middle of the drop-down part,
				// at its right edge minus half its width minus 1, and at half its height minus 4.
				GraphicsPath arrow = Gfx.MakeTriangleRightPath(4, 7);
				g.SmoothingMode = SmoothingMode.None;
				g.DrawLine(AppColors.FlatControl.Outline.DottedPen, tssb.SplitterBounds.Left, tssb.SplitterBounds.Top,
					tssb.SplitterBounds.Left, tssb.SplitterBounds.Bottom);
				g.DrawLine(AppColors.FlatControl.Shadow.DottedPen, tssb.ButtonBounds.Left, tssb.ButtonBounds.Top,
					tssb.ButtonBounds.Left, tssb.ButtonBounds.Bottom);
				g.TranslateTransform(tssb.DropDownButtonBounds.Right - tssb.DropDownButtonBounds.Width / 2 - 1,
					tssb.DropDownButtonBounds.Height / 2 - 4);
				g.FillPath(Brushes.Black, arrow);
				g.ResetTransform();
			}
		}

		protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
		{
			Console.WriteLine("ImageMarginWidth = " + e.AffectedBounds.Width);
			base.OnRenderImageMargin(e);
		}

		protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
		{
			if (e.Image != null)
			{
				Rectangle rect = e.ImageRectangle;
				// The image is drawn at 16 by 16 from the image rectangle's top-left corner,
				// whatever the source size.
				Rectangle newRect = new Rectangle(rect.Left, e.ImageRectangle.Top, 16, 16);
				e.Graphics.DrawImage(e.Image, newRect);
			}
			else
			{
				base.OnRenderItemImage(e);
			}
		}

		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			// The OnRenderItem method appears to draw the text and the image,
			// but does so at a pre-determined offset (I think)

			e.TextFormat |= TextFormatFlags.EndEllipsis;

			if (e.Item.DisplayStyle == ToolStripItemDisplayStyle.ImageAndText)
			{
				if (e.Item.Image != null)
				{
					int shift;
					Rectangle rect = e.TextRectangle;
					// Text starting left of x 19 is moved to 19 and narrowed by the same amount,
					// so its right edge stays put. For example, left 4 and width 80 become left 19
					// and width 65.
					if (rect.Left < 19)
					{
						shift = 19 - e.TextRectangle.Left;
						e.TextRectangle = new Rectangle(19, e.TextRectangle.Top, e.TextRectangle.Width - shift, e.TextRectangle.Height);
					}
				}
			}

			base.OnRenderItemText(e);
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			base.OnRenderToolStripBackground(e);

			// Make rounded rect paths
			if (!e.ToolStrip.IsDropDown)
			{
				// A tool strip that never called Initialize (Mono's does not) gets it on first paint.
				if (dashedWindowInnerBorderGrayPen == null) Initialize(e.ToolStrip);
				// The rounded path is rebuilt on every paint from the current size, so a resized
				// strip gets a matching outline.
				Gfx.ReplacePath(ref m_curve, Gfx.MakeRoundRectPath(
					4,
						2,
						2,
						e.ToolStrip.Size.Width - 5,
						e.ToolStrip.Size.Height - 5));

				// Paint a gradient background and border

				DashboardToolStrip dts = e.ToolStrip as DashboardToolStrip;

				// While DashboardToolStrip is dragging, the body is filled with the shadow colour
				// instead of the normal base colour.
				if (dts != null && dts.Dragging)
				{
					e.Graphics.FillPath(AppColors.FlatArea.Shadow.SolidBrush, m_curve);
				}
				else
				{
					e.Graphics.FillPath(AppColors.FlatControl.Basis.SolidBrush, m_curve);
				}

				e.Graphics.DrawPath(AppColors.FlatControl.Outline.ThinPen, m_curve);

				// Grip strokes per layout: Table draws a line across the top, Flow draws three
				// vertical strokes 9, 5 and 1 px long, and other layouts draw a full-height line
				// at x 5.
				if (e.ToolStrip.LayoutStyle == ToolStripLayoutStyle.Table)
				{
					e.Graphics.DrawLine(dashedWindowInnerBorderGrayPen, 5, 5, e.ToolStrip.Width - 5, 5);
				}
				else if (e.ToolStrip.LayoutStyle == ToolStripLayoutStyle.Flow)
				{
					e.Graphics.DrawLine(dashedWindowInnerBorderGrayPen, 5, 5, 5, 14);
					e.Graphics.DrawLine(dashedWindowInnerBorderGrayPen, 9, 5, 9, 10);
					e.Graphics.DrawLine(dashedWindowInnerBorderGrayPen, 13, 5, 13, 6);
				}
				else
				{
					e.Graphics.DrawLine(dashedWindowInnerBorderGrayPen, 5, 5, 5, e.ToolStrip.Height - 5);
				}

				const int borderMargin = 3;
				const int itemMargin = 5;

				int ystart = borderMargin;

				// Item 0 (the label or sole button) gets no separators. Each later item's margin
				// box is clamped 3 px inside the strip. A vertical line is drawn at its left if
				// that is past x 8, and a full-width line is drawn when it starts a row more than
				// 5 px below the last one; for example, ystart 3 and top 30 draws at y 30 and sets
				// ystart to 30. The last item also gets a line on its right if that edge leaves
				// more than 8 px before the border.
				for (int i = 1; i < e.ToolStrip.Items.Count; i++)
				{
					ToolStripItem item = e.ToolStrip.Items[i];

					int left = Math.Max(borderMargin, item.Bounds.Left - item.Margin.Left);
					int top = Math.Max(borderMargin, item.Bounds.Top - item.Margin.Top);
					int right = Math.Min(e.ToolStrip.Width - borderMargin, item.Bounds.Right + item.Margin.Right);
					int bottom = Math.Min(e.ToolStrip.Height - borderMargin, item.Bounds.Bottom + item.Margin.Bottom);

					if (left > borderMargin + itemMargin)
					{
						e.Graphics.DrawLine(AppColors.FlatControl.Shadow.DottedPen, left, top, left, bottom);
					}

					if (top > ystart + itemMargin)
					{
						e.Graphics.DrawLine(AppColors.FlatControl.Shadow.DottedPen, borderMargin, top, e.ToolStrip.Width - borderMargin, top);
						ystart = top;
					}

					if ((i == e.ToolStrip.Items.Count - 1) && right < e.ToolStrip.Width - borderMargin - itemMargin)
					{
						e.Graphics.DrawLine(AppColors.FlatControl.Shadow.DottedPen, right, top, right, bottom);
					}
				}
			}
			else
			{
				e.Graphics.FillRectangle(AppColors.FlatControl.Basis.SolidBrush, e.AffectedBounds);
				// The outline is 1 px smaller than the bounds so its right and bottom edges stay
				// inside the painted area.
				e.Graphics.DrawRectangle(AppColors.FlatControl.Outline.ThinPen, new Rectangle(e.AffectedBounds.X, e.AffectedBounds.Y,
					e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1));
			}
		}
		#endregion Overridden Methods

		private const int Offset = 0;
		private bool dragging;
		private GraphicsPath m_curve;
		private Pen dashedWindowInnerBorderGrayPen;
	}
}
