/*
 * Paints a rounded metal-look panel: a vertical light-to-grey gradient inside a rounded outline,
 * then one-pixel vertical highlight lines near the left and right edges and horizontal shade lines
 * near the top and bottom. The nine pens are made on each call and disposed in the finally block
 * even when drawing throws.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SyriFen.Controls.Library
{
	public class CustomControlPaint
	{
		public static void DrawMetallicLookBackground(Graphics g, Point location, Size size)
		{
			Pen borderPen = new Pen(System.Drawing.Color.FromArgb(115, 117, 121));
			Pen whitePen = new Pen(System.Drawing.Color.FromArgb(245, 245, 246));
			Pen highlightPen1 = new Pen(System.Drawing.Color.FromArgb(233, 234, 234));
			Pen highlightPen2 = new Pen(System.Drawing.Color.FromArgb(208, 208, 209));
			Pen highlightPen3 = new Pen(System.Drawing.Color.FromArgb(186, 186, 187));
			Pen shadowPen1 = new Pen(System.Drawing.Color.FromArgb(238, 239, 240));
			Pen shadowPen2 = new Pen(System.Drawing.Color.FromArgb(221, 222, 223));
			Pen shadowPen3 = new Pen(System.Drawing.Color.FromArgb(225, 225, 226));
			Pen shadowPen4 = new Pen(System.Drawing.Color.FromArgb(206, 206, 206));
			try
			{
				using (Brush backgroundBrush = new LinearGradientBrush(new Rectangle(location, size), Color.FromArgb(205, 207, 208), System.Drawing.Color.FromArgb(243, 244, 244), 90, false))
				{

					int x = location.X;
					int y = location.Y;
					GraphicsPath path = SyriFen.Library.Gfx.MakeRoundRectPath(3, x, y, size.Width - 1, size.Height - 1);
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.FillPath(backgroundBrush, path);
					g.DrawPath(borderPen, path);

					int w = size.Width;
					int h = size.Height;

					// Inset offsets from the far edges: for a 50 by 20 area rRecX is 48, rRecW 47,
					// rRecY 18 and rRecH 17, so the lines below sit at x 1, 2, 47, 48 and y 1, 2,
					// 17, 18 relative to location.
					int rRecX = w - 1 - 1;
					int rRecW = w - 2 - 1;
					int rRecY = h - 1 - 1;
					int rRecH = h - 2 - 1;

					g.DrawLine(whitePen, 1 + x, 1 + y, 1 + x, rRecY + y);
					g.DrawLine(highlightPen1, 2 + x, 1 + y, 2 + x, rRecY + y);
					g.DrawLine(highlightPen2, rRecW + x, 1 + y, rRecW + x, rRecY + y);
					g.DrawLine(highlightPen3, rRecX + x, 1 + y, rRecX + x, rRecY + y);

					g.DrawLine(shadowPen1, 2 + x, 1 + y, rRecX + x, 1 + y);
					g.DrawLine(shadowPen2, 2 + x, 2 + y, rRecX + x, 2 + y);
					g.DrawLine(shadowPen3, 2 + x, rRecH + y, rRecX + x, rRecH + y);
					g.DrawLine(shadowPen4, 2 + x, rRecY + y, rRecX + x, rRecY + y);
				}
			}
			finally
			{
				borderPen.Dispose();
				whitePen.Dispose();
				highlightPen1.Dispose();
				highlightPen2.Dispose();
				highlightPen3.Dispose();
				shadowPen1.Dispose();
				shadowPen2.Dispose();
				shadowPen3.Dispose();
				shadowPen4.Dispose();
			}
			// Smoothing is set back to None, not to whatever mode the Graphics had before this
			// call.
			g.SmoothingMode = SmoothingMode.None;
		}
	}
}
