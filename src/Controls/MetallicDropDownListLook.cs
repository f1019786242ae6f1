/*
 * Paints a metallic drop-down list look with no stored outline path: the border, the bevel
 * highlights and the separator before the arrow button are drawn as separate lines and quarter
 * arcs from the current client rectangle. PaintBackground fills the inside with a vertical
 * gradient. PaintBorder adds white and gray bevel lines on the text side and then the outline, and
 * PaintArrowNormal draws the button's own bevel before the triangle. The brush and pens are static
 * and shared by every instance, and the gradient brush is replaced on each background paint to fit
 * the size being painted. Hit testing looks only at the x coordinate.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	//---------------------------------------------------------------
	public class MetallicDropDownListLook : IComboBoxLook
	{
		Rectangle clientRectangle;
		GraphicsPath trianglePath = Gfx.MakeTriangleDownPath(6,4);

		readonly ComboBoxControlDisplayMode mode;
		System.Windows.Forms.RightToLeft rightToLeft = RightToLeft.No;

		/// <summary>
		/// Starting gradient for a 15 by 21 area at 90 degrees; PaintBackground replaces it before
		/// every fill, so this first size is never the one painted.
		/// </summary>
		static Brush DropButtonBrush = AppColors.Surface.CreateGradientBrush(new Rectangle(0,0,15,21),90F);

		/// <summary>
		/// Bevel pens: white for the lit top and left edges, gray for the shaded bottom and right
		/// edges.
		/// </summary>
		static readonly Pen DropButtonWhite = AppColors.Surface.Highlight.MediumPen;
		static readonly Pen DropButtonGray	= AppColors.Surface.Shadow.MediumPen;

		/// <summary>
		/// Only the disabled outline uses these pens; the enabled outline below uses the
		/// flat-control outline pen directly.
		/// </summary>
		private static readonly Pen    strokePen = AppColors.Surface.Outline.ThinPen;
		private static readonly Pen    disabledStrokePen = AppColors.Surface.DisabledOutline.ThinPen;

		//-------------------------------------------------------
		public Rectangle ClientRectangle
		{ set { clientRectangle = value; } }

		//-------------------------------------------------------
		public MetallicDropDownListLook
		(	Rectangle comboRectangle,
			ComboBoxControlDisplayMode mode
		,	RightToLeft rtl)
		{
			clientRectangle = comboRectangle;
			this.mode = mode;
			rightToLeft = rtl;		
		}

		//-------------------------------------------------------
		public void PaintBackground(Graphics g)
		{
			Rectangle rect = clientRectangle;


			// Because the brush is static, each paint rebuilds the shared gradient for its own
			// inset rectangle, e.g. 98 by 18 at (1,1) for a 100 by 20 control, replacing the one
			// any other instance last used.
			Gfx.ReplaceBrush(ref DropButtonBrush, AppColors.Surface.CreateGradientBrush(new Rectangle(1,1,rect.Width-2,rect.Height-2),90F)); 
			g.FillRectangle(DropButtonBrush,1,1,rect.Width-2,rect.Height-2);
		}

		//-------------------------------------------------------
		public void PaintBorder(Graphics g, bool enabled)
		{
			Rectangle rect = clientRectangle;
			Pen pen = enabled ? strokePen : disabledStrokePen;

			// Left and bottom sides highlight

			g.SmoothingMode = SmoothingMode.AntiAlias;
			if (rightToLeft == RightToLeft.No)
				{			
				// Text-side bevel: white up the left edge and along the top to 17 pixels short of
				// the right edge, joined by a small arc, then a gray line along the bottom.
				g.DrawLine(DropButtonWhite,1,rect.Height - 3,1,1);
				g.DrawLine(DropButtonWhite,2,       1,rect.Width - 17,1);
				g.DrawArc (DropButtonWhite,1,       1,4,4,180,90F);

				g.DrawLine(DropButtonGray, 1,rect.Height-2,rect.Width - 17,rect.Height-2);
				}
			else
				{
				// Mirrored bevel: white up the right edge and along the top from x 17, with the
				// top-right arc and a gray bottom line from x 17.
				g.DrawLine(DropButtonWhite,rect.Width - 1,rect.Height - 3,rect.Width - 1,1);
				g.DrawLine(DropButtonWhite,       17,1,rect.Width - 2,1);
				g.DrawArc (DropButtonWhite,rect.Width - 5,1,4,4,270,90F);

				g.DrawLine(DropButtonGray, 17,rect.Height-2,rect.Width - 2,rect.Height-2);
				}

			//draw border
			g.SmoothingMode = SmoothingMode.None;
			if (enabled)
				{
				// The straight outline segments stop one pixel short of each corner; the
				// antialiased arcs drawn afterwards close the corners.
				g.DrawLine(AppColors.FlatControl.Outline.ThinPen,1,       0,rect.Width - 2,0);
				g.DrawLine(AppColors.FlatControl.Outline.ThinPen,rect.Width - 1,1,rect.Width - 1,rect.Height - 2);
				g.DrawLine(AppColors.FlatControl.Outline.ThinPen,rect.Width - 2,rect.Height-1,1,rect.Height-1);
				g.DrawLine(AppColors.FlatControl.Outline.ThinPen,0,rect.Height - 2,0,1);

				// Separator at x Width-17 (83 for Width 100), or at x 16 when mirrored.
				if (rightToLeft == RightToLeft.No)
					g.DrawLine(AppColors.FlatControl.Outline.ThinPen,rect.Width-17,0, rect.Width-17,rect.Height-1);
				else
					g.DrawLine(AppColors.FlatControl.Outline.ThinPen,         16,0,          16,rect.Height-1);
				}
			else
				{
				g.DrawLine(pen,1,       0,rect.Width - 2,0);
				g.DrawLine(pen,rect.Width - 1,1,rect.Width - 1,rect.Height - 2);
				g.DrawLine(pen,rect.Width - 2,rect.Height-1,1,rect.Height-1);
				g.DrawLine(pen,0,rect.Height - 2,0,1);

				if (rightToLeft == RightToLeft.No)
					g.DrawLine(pen,rect.Width-17,0, rect.Width-17,rect.Height-1);
				else
					g.DrawLine(pen,         16,0,          16,rect.Height-1);
				}

			g.SmoothingMode = SmoothingMode.AntiAlias;
			if (enabled)
				{
				g.DrawArc(AppColors.FlatControl.Outline.ThinPen,0       ,0,4,4,180F,90F);
				g.DrawArc(AppColors.FlatControl.Outline.ThinPen,rect.Width - 5,0,4,4,270F,90F);
				g.DrawArc(AppColors.FlatControl.Outline.ThinPen,rect.Width - 5,rect.Height - 5,4,4,0F,90F);
				g.DrawArc(AppColors.FlatControl.Outline.ThinPen,0       ,rect.Height - 5,4,4,90F,90F);

				if (rightToLeft == RightToLeft.No)
					{
					// Two arcs at the separator round the button's inner corners at the top and
					// bottom.
					g.DrawArc(AppColors.FlatControl.Outline.ThinPen,rect.Width - 17,0,4,4,180F,90F);
					g.DrawArc(AppColors.FlatControl.Outline.ThinPen,rect.Width - 17,rect.Height - 5,4,4,90F,90F);
					}
				else
					{
					g.DrawArc(AppColors.FlatControl.Outline.ThinPen,12,0,4,4,270F,90F);
					g.DrawArc(AppColors.FlatControl.Outline.ThinPen,12,rect.Height - 5,4,4,0F,90F);
					}
				}
			else
				{
				g.DrawArc(pen,0       ,0,4,4,180F,90F);
				g.DrawArc(pen,rect.Width - 5,0,4,4,270F,90F);
				g.DrawArc(pen,rect.Width - 5,rect.Height - 5,4,4,0F,90F);
				g.DrawArc(pen,0       ,rect.Height - 5,4,4,90F,90F);

				if (rightToLeft == RightToLeft.No)
					{
					g.DrawArc(pen,rect.Width - 17,0,4,4,180F,90F);
					g.DrawArc(pen,rect.Width - 17,rect.Height - 5,4,4,90F,90F);
					}
				else
					{
					g.DrawArc(pen,12,0,4,4,270F,90F);
					g.DrawArc(pen,12,rect.Height - 5,4,4,0F,90F);
					}
				}

			g.SmoothingMode = SmoothingMode.None;
		}

		//-------------------------------------------------------
		public void PaintFocus(Graphics g, bool border)
		{
		}

		//-------------------------------------------------------
		public void PaintArrowNormal(Graphics g, bool enabled)
		{
			Rectangle rect = clientRectangle;

			// white on top

			g.SmoothingMode = SmoothingMode.AntiAlias;
			if (rightToLeft == RightToLeft.No)
				{
				// Button bevel in left-to-right layout: white up the separator side and along the
				// top, gray down the right edge and along the bottom, with small arcs at the
				// top-left and bottom-right corners.
				g.DrawLine(DropButtonWhite,rect.Width - 16,rect.Height-2,rect.Width - 16,2);
				g.DrawArc(DropButtonWhite,rect.Width - 16,2,4,4,180F,90F);
				g.DrawLine(DropButtonWhite,rect.Width - 14,2,rect.Width-3,2);
				// gray on bottom
				g.DrawLine(DropButtonGray,rect.Width - 2,2,rect.Width-2,rect.Height-2);
				g.DrawArc(DropButtonGray,rect.Width -  6,rect.Height-6,4,4,0F,90F);
				g.DrawLine(DropButtonGray,rect.Width - 2,rect.Height-2,rect.Width-15,rect.Height-2);
				}
			else
				{
				// Mirrored bevel for a button on the left between x 1 and 15.
				g.DrawLine(DropButtonWhite,15,rect.Height-2,15,2);
				g.DrawArc(DropButtonWhite,11,2,4,4,270F,90F);
				g.DrawLine(DropButtonWhite,13,2,2,2);

				g.DrawLine(DropButtonGray,1,2,1,rect.Height-2);
				g.DrawArc(DropButtonGray,1,rect.Height-6,4,4,90F,90F);
				g.DrawLine(DropButtonGray,1,rect.Height-2,14,rect.Height-2);
				}

			g.SmoothingMode = SmoothingMode.None;

			// main triangle
			if (rightToLeft == RightToLeft.No)
				if (mode == ComboBoxControlDisplayMode.Tall)
				{			
					// The arrow sits 11 pixels in from the right edge. It is drawn lower in
					// Tall mode (y 10) than in other modes (y 8).
					g.TranslateTransform(rect.Width - 11 , 10);
				}
				else
				{
					g.TranslateTransform(rect.Width - 11 , 8);
				}
			else
				if (mode == ComboBoxControlDisplayMode.Tall)
				{			
					// Mirrored arrow origin at x 6; the selected arrow uses x 7.
					g.TranslateTransform(6 , 10);
				}
				else
				{
					g.TranslateTransform(6 , 8);
				}

			if (enabled)
				g.FillPath(Brushes.Black,trianglePath);
			else
				g.FillPath(AppColors.FlatControl.DisabledOutline.SolidBrush,trianglePath);
			
			g.ResetTransform();
		}

		//-------------------------------------------------------
		public void PaintArrowSelected(Graphics g, bool erased)
		{
			Rectangle rect = clientRectangle;

			// black triangle
			if (rightToLeft == RightToLeft.No)
				if (mode == ComboBoxControlDisplayMode.Tall)
				{			
				// The selected state redraws only the triangle, one pixel right and down from the
				// normal position (Width-10, y 11 or 9), always black and without the button
				// bevel.
				g.TranslateTransform(rect.Width - 10 , 11);
				}
				else
				{
				g.TranslateTransform(rect.Width - 10 , 9);
				}

			else
				if (mode == ComboBoxControlDisplayMode.Tall)
				{			
				g.TranslateTransform(7 , 11);
				}
				else
				{
				g.TranslateTransform(7 , 9);
				}

			g.FillPath(Brushes.Black,trianglePath);
			g.ResetTransform();
		}

		//-------------------------------------------------------
		public void DrawDisabledState(Graphics g)
		{}

		//-------------------------------------------------------
		public bool IsDropArrowHit(int x, int y)
		{
			// Check the x co-ordinate.
			// This is faster than going to the path. Not using that with this look.
			if (x > clientRectangle.Width-16 && x < clientRectangle.Width)
				return true;
			// The right strip counts as a hit whatever the RightToLeft setting; the left strip
			// counts only in right-to-left layout. With Width 100, x from 85 to 99 returns true,
			// and x from 1 to 15 too when mirrored. The bounds are exclusive, so x = 0, x
			// = 84 and x = 16 return false.
			if (rightToLeft != RightToLeft.No && x > 0 && x<16)
				return true;
			// Anything else, including the whole text area, is a miss; y is never checked.
			return false;
		}

		//---------------------------------------------------------------
		public RightToLeft RightToLeft
		{
			get
			{
				return rightToLeft;
			}

			set
			{
				rightToLeft = value;
			}
		}

		//-------------------------------------------------------
		public void Dispose()
		{
			// Only the per-instance triangle path is disposed; the static brush and pens are
			// shared by every instance and are not disposed here.
			Gfx.DisposePath(ref trianglePath);
		}
	}
}
