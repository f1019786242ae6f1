/*
 * Paints a two-line bevel along the bottom edge after the normal panel painting: a shadow line
 * sits one pixel above a highlight line, and both are inset one pixel at each end.
 */
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls.Library;

namespace SyriFen.YA3
{
	public class BorderPanel : System.Windows.Forms.Panel
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawLine(SyriFen.Controls.Library.AppColors.Surface.Shadow.ThinPen, 1, this.Height - 2, this.Width - 2, this.Height - 2 );
			e.Graphics.DrawLine(SyriFen.Controls.Library.AppColors.Surface.Highlight.ThinPen, 1,this.Height - 1, this.Width - 2, this.Height - 1);
		}
	}
}
