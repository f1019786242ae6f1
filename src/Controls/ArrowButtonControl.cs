/*
 * Draws a filled triangle over the inherited button painting, pointing up or down according to
 * Direction. The triangle is placed near the centre by offsetting the control's midpoint and
 * moving the graphics origin there before filling.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Text;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls
{
	/// <summary>
	/// Button that draws an arrow pointing up or down.
	/// </summary>
	public class ArrowButtonControl : ButtonControl
	{

		private ArrowDirection direction = ArrowDirection.Up;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance"), Browsable(true)]
		public ArrowDirection Direction
		{
			get
			{
				return direction;
			}
			set
			{
				// Setting Direction does not call Invalidate, so the new arrow appears on the next
				// repaint.
				direction = value;
			}
		}

		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint( pe );
			DrawArrow( pe.Graphics );
		}

		private void DrawArrow( Graphics g )
		{
			int w = Width / 2;
			int h = Height / 2;
			GraphicsPath gp;
			switch ( direction )
			{
				case ArrowDirection.Up:
					gp = Gfx.MakeTriangleUpPath( 8, 5 );
					// The offsets move the origin so the path sits near the centre; for example, a
					// 24x20 button gives an origin of (12-4, 10-3) = (8, 7).
					w -= 4;
					h -= 3;
					break;
				case ArrowDirection.Down:
				// Any value other than Up falls through to the down triangle.
				default:
					gp = Gfx.MakeTriangleDownPath( 6, 4 );
					w -= 3;
					h -= 1;
					break;
			}
			// The translation comes after base.OnPaint, so only the arrow is shifted.
			g.TranslateTransform( w, h );
			if ( this.Enabled )
				g.FillPath( AppColors.FlatControl.Text.SolidBrush, gp );
			else
				g.FillPath( AppColors.FlatControl.DisabledOutline.SolidBrush, gp );
		}

	}



}
