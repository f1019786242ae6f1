/*
 * Paints a flat drop-down list look: a rounded outline around the whole control, a small
 * down-pointing triangle near one side, and a dotted focus frame. The outline path is built once
 * in the constructor from the initial client rectangle. The triangle path is placed by translating
 * the Graphics origin. PaintArrowNormal and PaintArrowSelected store that origin in
 * TriangleStartPoint, which PaintFocus reads when it frames only the arrow, so the arrow must be
 * painted before that kind of focus; until then the point is (0,0). Any point inside the outline
 * counts as a drop-arrow hit.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls
{
	//---------------------------------------------------------------
	public class FlatDropDownListLook : IComboBoxLook
	{
		Rectangle clientRectangle;
		GraphicsPath borderPath = null;
		/// <summary>
		/// Triangle shape built at the origin; each paint method moves it into place with
		/// TranslateTransform and undoes that with ResetTransform.
		/// </summary>
		GraphicsPath trianglePath = Gfx.MakeTriangleDownPath(6,4);

		readonly ComboBoxControlDisplayMode mode;
		System.Windows.Forms.RightToLeft rightToLeft = RightToLeft.No;

		//-------------------------------------------------------
		public Rectangle ClientRectangle
		{ set { clientRectangle = value; } }

		// Trick - where to draw the focus - left too by default! 
		Point TriangleStartPoint = new Point(0,0);	

		//-------------------------------------------------------
		public FlatDropDownListLook
		(	Rectangle comboRectangle,
			ComboBoxControlDisplayMode mode
		,	RightToLeft rtl)
		{
			this.mode = mode;
			clientRectangle = comboRectangle;
			borderPath = new GraphicsPath();
			// The outline spans the rectangle less one pixel on each axis, so the right and bottom
			// strokes fall inside the control. Setting ClientRectangle later moves the arrow but
			// does not rebuild this path.
			Gfx.ReplacePath(ref borderPath, Gfx.MakeRoundRectPath(4,0,0,clientRectangle.Width-1,clientRectangle.Height-1));
			rightToLeft = rtl;
		}
		//-------------------------------------------------------
		public void PaintBackground(Graphics g)
		{
		}

		//-------------------------------------------------------
		public void PaintBorder(Graphics g, bool enabled)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			if (enabled)
				g.DrawPath(AppColors.FlatControl.Outline.ThinPen, borderPath);
			else
				g.DrawPath(AppColors.FlatControl.DisabledOutline.ThinPen, borderPath);

			g.SmoothingMode = SmoothingMode.None;
		}

		//-------------------------------------------------------
		public void PaintFocus(Graphics g, bool border)
		{
			GraphicsPath focusPath=null;
			if (border)
			{
				RectangleF bounds = borderPath.GetBounds();
				// Frame drawn about two pixels inside the bounds of the outline.
				Gfx.ReplacePath(ref focusPath,Gfx.MakeRoundRectPath(2,2,2,(int)bounds.Width-3,(int)bounds.Height-4));
			}
			else
				Gfx.ReplacePath(ref focusPath, Gfx.MakeRoundRectPath(2,TriangleStartPoint.X-2,TriangleStartPoint.Y-4,8,10));
			
			// A solid pen in the area's base colour goes down first, so the gaps of the dotted pen
			// show that colour.
			g.DrawPath(AppColors.FlatArea.Basis.MediumPen, focusPath);
			g.DrawPath(AppColors.FlatControl.Focus.DottedPen, focusPath);
			if (border)
				g.DrawLine(AppColors.FlatControl.Focus.DottedPen, 3,2,4,3);
			else
				g.DrawLine(AppColors.FlatControl.Focus.DottedPen, TriangleStartPoint.X-1,TriangleStartPoint.Y-4
																,TriangleStartPoint.X  ,TriangleStartPoint.Y-3);
			focusPath.Dispose();
		}

		//-------------------------------------------------------
		public void PaintArrowNormal(Graphics g, bool enabled)
		{
			g.SmoothingMode = SmoothingMode.None;

			// For Width 100 in left-to-right layout the arrow origin is (89,8), or (89,10) in Tall
			// mode; when mirrored it is (5,8).
			TriangleStartPoint.X = rightToLeft == RightToLeft.Yes ? 5 : clientRectangle.Width - 11;  
			TriangleStartPoint.Y =      mode == ComboBoxControlDisplayMode.Tall  ? 10 : 8;
			g.TranslateTransform(TriangleStartPoint.X,TriangleStartPoint.Y);

			g.FillPath(enabled ?  AppColors.FlatControl.Text.SolidBrush : AppColors.FlatControl.DisabledText.SolidBrush,trianglePath);

			g.ResetTransform();
		}

		//-------------------------------------------------------
		public void PaintArrowSelected(Graphics g, bool erased)
		{
			g.SmoothingMode = SmoothingMode.None;

			if (erased)
				{
				// When erased, the whole control is refilled with the shadow colour and outlined
				// again, so the selected arrow is drawn on a shadow-filled face.
				g.FillPath(AppColors.FlatControl.Shadow.SolidBrush, borderPath);
				g.DrawPath(AppColors.FlatControl.Outline.ThinPen,borderPath);
				}
		
			// One pixel right and down from the normal offset, e.g. (90,9) for Width 100.
			TriangleStartPoint.X = rightToLeft == RightToLeft.Yes ?  6 :  clientRectangle.Width - 10;
			TriangleStartPoint.Y =     mode == ComboBoxControlDisplayMode.Tall   ? 11 : 9;

			g.TranslateTransform(TriangleStartPoint.X,TriangleStartPoint.Y);
			g.FillPath(AppColors.FlatControl.Text.SolidBrush,trianglePath);

			g.ResetTransform();
		}

		//-------------------------------------------------------
		public void DrawDisabledState(Graphics g)
		{}

		//-------------------------------------------------------
		public bool IsDropArrowHit(int x, int y)
		{
			// The hit area is the whole outline, not only the arrow.
			using(Region iregion = new Region(borderPath))
			{
				return iregion.IsVisible(x,y);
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
			Gfx.DisposePath(ref trianglePath);
			Gfx.DisposePath(ref borderPath);
		}
	}
}
