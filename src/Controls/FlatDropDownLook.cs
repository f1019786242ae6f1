/*
 * Paints a flat drop-down look with an edit area and a separate arrow button: a rounded outline
 * filled with the edit background, an inner shadow along the edit area, and a vertical separator
 * 16 pixels from the arrow side. The arrow side is the right edge in left-to-right layout and the
 * left edge when RightToLeft is Yes, and every coordinate is mirrored on that choice. The outline
 * path is built once in the constructor; the triangle is placed by translating the Graphics origin
 * and resetting it afterwards. Hit testing covers only the button strip beyond the separator, and
 * no focus is drawn.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls
{
	//---------------------------------------------------------------
	public class FlatDropDownLook : IComboBoxLook
	{
		Rectangle clientRectangle;
		GraphicsPath borderPath = null;
		GraphicsPath trianglePath = Gfx.MakeTriangleDownPath(6,4);

		readonly ComboBoxControlDisplayMode mode;
		System.Windows.Forms.RightToLeft rightToLeft = RightToLeft.No;

		//-------------------------------------------------------
		public Rectangle ClientRectangle
		{ set { clientRectangle = value; } }

		//-------------------------------------------------------
		public FlatDropDownLook
		(	Rectangle comboRectangle
		,	ComboBoxControlDisplayMode mode
		,	RightToLeft rtl)
		{
			clientRectangle = comboRectangle;
			this.mode = mode;
			borderPath = new GraphicsPath();
			// Built once from the initial rectangle; setting ClientRectangle later moves the
			// separator and the arrow but not this outline.
			Gfx.ReplacePath(ref borderPath, Gfx.MakeRoundRectPath(4,clientRectangle.Width-1,clientRectangle.Height-1));
			rightToLeft = rtl;
		}
		//-------------------------------------------------------
		public void PaintBackground(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// Antialiasing is on only for the rounded fill and goes back to None afterwards.
			g.FillPath(AppColors.EditArea.Basis.SolidBrush, borderPath);

			g.SmoothingMode = SmoothingMode.None;
		}

		//-------------------------------------------------------
		public void PaintBorder(Graphics g, bool enabled)
		{
			Rectangle rect = clientRectangle;

			// the non rounded lines of the border

			if (rightToLeft == RightToLeft.No)
				{
				// Inner shadow on the edit side: a top line ending 16 pixels short of the right
				// edge, a left line, and a quarter arc joining them at the top-left corner.
				g.DrawLine(AppColors.EditArea.Shadow.MediumPen,  2,2, rect.Width -16,2);
				g.DrawLine(AppColors.EditArea.Shadow.MediumPen,  2,4,                   2,rect.Height - 3);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawArc(AppColors.EditArea.Shadow.MediumPen,2,2, 6,6, 180, 90);
				}
			else
				{
				// Mirrored shadow: a top line from x 16 to the right edge, a right-hand line, and
				// the top-right corner arc.
				g.DrawLine(AppColors.EditArea.Shadow.MediumPen, 16,2, rect.Width-2,2);
				g.DrawLine(AppColors.EditArea.Shadow.MediumPen,rect.Width-2,4, rect.Width-2,rect.Height - 3);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawArc(AppColors.EditArea.Shadow.MediumPen,rect.Width-8,2, 6,6, 270, 90);
				}

			if (enabled)
				g.DrawPath(Pens.Black, borderPath);
			else
				g.DrawPath(AppColors.FlatControl.DisabledOutline.ThinPen, borderPath);

			g.SmoothingMode = SmoothingMode.None;

			// Separator between the edit area and the button, at x Width-16 (104 for Width 120) or
			// at x 16 when mirrored; black when enabled, outline colour when disabled.
			if (enabled)
				{
				if (rightToLeft == RightToLeft.Yes)
					g.DrawLine(Pens.Black,16,1, 16,rect.Height-2);
				else 
					g.DrawLine(Pens.Black,rect.Width - 16,1, rect.Width - 16,rect.Height-2);
				}
			else
				{
				if (rightToLeft == RightToLeft.Yes)
					g.DrawLine(AppColors.FlatControl.Outline.ThinPen,16,1, 16,rect.Height-2);
				else 
					g.DrawLine(AppColors.FlatControl.Outline.ThinPen,rect.Width - 16,1, rect.Width - 16,rect.Height-2);
				}
		}

		//-------------------------------------------------------
		public void PaintFocus(Graphics g, bool border)
		{
		}

		//-------------------------------------------------------
		public void PaintArrowNormal(Graphics g, bool enabled)
		{
			Rectangle rect = clientRectangle;

			g.SmoothingMode = SmoothingMode.None;

			// Arrow offset: 11 pixels in from the right, or 5 from the left when mirrored. It is
			// drawn lower (y 10) in Tall mode than in other modes (y 8).
			if (mode == ComboBoxControlDisplayMode.Tall)
			{
				if (rightToLeft == RightToLeft.Yes)
					g.TranslateTransform(5,10);
				else 
					g.TranslateTransform(rect.Width - 11,10);
			}
			else
			{
				if (rightToLeft == RightToLeft.Yes)
					g.TranslateTransform(5,8);
				else 
					g.TranslateTransform(rect.Width - 11,8);
			}

			if (enabled)
				g.FillPath(AppColors.EditArea.Text.SolidBrush,trianglePath);
			else
				g.FillPath(AppColors.EditArea.DisabledText.SolidBrush,trianglePath);

			g.ResetTransform();
		}

		//-------------------------------------------------------
		public void PaintArrowSelected(Graphics g, bool erased)
		{
			Rectangle rect = clientRectangle;

			g.SmoothingMode = SmoothingMode.None;

			// The selected arrow sits one pixel right and down from the normal one (x Width-10, y
			// 11 in Tall mode or 9 otherwise; x 6 when mirrored) and is black whether or not the
			// control is enabled.
			if (mode == ComboBoxControlDisplayMode.Tall)
			{
				if (rightToLeft == RightToLeft.Yes)
					g.TranslateTransform(6,11);
				else
					g.TranslateTransform(rect.Width - 10,11);
			}
			else
			{
				if (rightToLeft == RightToLeft.Yes)
					g.TranslateTransform(6,9);
				else
					g.TranslateTransform(rect.Width - 10,9);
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
			Rectangle rect = clientRectangle;
			using(GraphicsPath texpath= new GraphicsPath())
			{
				// Closed region running from the separator line round the outer corners of the
				// button, so only the strip beyond the separator counts as a hit and points in the
				// edit area return false.
				if (rightToLeft == RightToLeft.Yes)
				{
					texpath.AddLine(16,1,16,rect.Height-2);
					texpath.AddArc(2,rect.Height - 7,5,5,90f,90f);
					texpath.AddArc(2,2,5,5,180f,90f);
				}
				else
				{
					// The line runs from bottom to top so the arcs continue from its top end round
					// the right-hand corners, and CloseFigure joins the last arc back to the
					// start.
					texpath.AddLine(rect.Width-16,rect.Height-2,rect.Width-16,1);
					texpath.AddArc(rect.Width-7,2,5,5,270f,90f);
					texpath.AddArc(rect.Width-7,rect.Height-7,5,5,0f,90f);
				}
				texpath.CloseFigure();
				using(Region iregion = new Region(texpath))
				{
					bool ret = iregion.IsVisible(x,y);
					iregion.Dispose();
					return ret;
				}
			}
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
			Gfx.DisposePath(ref borderPath);
			Gfx.DisposePath(ref trianglePath);
		}
	}
}
