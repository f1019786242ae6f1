/*
 * Flat button look. It paints a rounded face with a drop shadow offset by two pixels, an outline,
 * centred text and a dotted focus outline. Assigning Size through the base class rebuilds the
 * shape and the text rectangle, so Size must be set before Paint or PaintFocus, which both read
 * the shape. A single StringFormat is used to draw the text, and SetNoWrap and RightToLeft change
 * its flags in place.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Library;

namespace SyriFen.Controls
{
	public class ButtonFlatLook : ButtonLook
	{
		/// <summary>
		/// This is the shadow displacement in pixels, and it also shrinks the face so the shadow
		/// still fits inside the control.
		/// </summary>
		private const int Offset = 2;

		private RectangleF m_rect;
		private readonly StringFormat m_fmt;
		private GraphicsPath m_curve;

		public ButtonFlatLook()
		{
			m_fmt = new StringFormat();
			m_fmt.Alignment = StringAlignment.Center;
			m_fmt.LineAlignment = StringAlignment.Center;
			m_fmt.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
		}
		
		#region ButtonLook overrides ---------------------------------------

		public override void Dispose()
		{
			Gfx.DisposePath( ref m_curve );
			Gfx.DoDispose( m_fmt );
		}

		public override void PaintFocus( Graphics g, Font f )
		{
			GraphicsPath gp = null;
			
			RectangleF r = m_curve.GetBounds();
			// The focus shape is built from the bounds of the current face, so it follows the last
			// Size assigned.
			Gfx.ReplacePath( ref gp, Gfx.MakeRoundRectPath( 2, 2, 2, (int) r.Width - 3, (int) r.Height - 4 ) );
			g.DrawPath( AppColors.FlatArea.Basis.MediumPen, gp );
			g.DrawPath( AppColors.FlatControl.Focus.DottedPen, gp );
			g.DrawLine( AppColors.FlatControl.Focus.DottedPen, 3, 2, 4, 3 );
			gp.Dispose();
		}

		public override void Paint( Graphics g, string text, Font font, bool pressed, bool enabled )
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// The shadow is filled with the origin shifted by Offset. The origin is then restored,
			// so the face covers everything except a band along the lower right.
			g.TranslateTransform( Offset, Offset );
			g.FillPath( AppColors.FlatControl.Shadow.SolidBrush, m_curve );

			g.TranslateTransform( -Offset, -Offset );
			// A pressed face is filled in the shadow colour, so it blends into its own shadow.
			g.FillPath( pressed ? AppColors.FlatControl.Shadow.SolidBrush : AppColors.FlatControl.Basis.SolidBrush, m_curve );
			g.DrawPath( enabled ? AppColors.FlatControl.Outline.ThinPen : AppColors.FlatControl.DisabledOutline.ThinPen, m_curve );

			// Antialiasing is turned off before the text is drawn.
			g.SmoothingMode = SmoothingMode.None;
			g.DrawString( text,	font, enabled ? AppColors.FlatControl.Text.SolidBrush : AppColors.FlatControl.DisabledText.SolidBrush, m_rect, m_fmt );

		}

		protected override void SizeChanged()
		{
			this.m_rect = new RectangleF( 0, 1, Size.Width - 2, Size.Height - 2 );
			// The face is Offset+1 pixels smaller than the control in each direction. For example,
			// an 80x24 control gets a 77x21 face, which leaves room for the shadow.
			Gfx.ReplacePath( ref m_curve, Gfx.MakeRoundRectPath( 4, Size.Width - Offset - 1, Size.Height - Offset - 1 ) );
		}

		public override void SetNoWrap()
		{
			m_fmt.Trimming = StringTrimming.EllipsisCharacter;
			m_fmt.FormatFlags |= StringFormatFlags.NoWrap;
		}

		private RightToLeft rightToLeft;

		public override RightToLeft RightToLeft
		{
			get { return rightToLeft; }
			set
			{
				// The flag changes only on a real change of value. Any value other than Yes,
				// including Inherit, clears it.
				if ( this.rightToLeft != value )
				{
					rightToLeft = value;
					if ( this.RightToLeft == RightToLeft.Yes )
					{
						m_fmt.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
					}
					else
					{
						m_fmt.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
					}
				}
			}
		}
		
		#endregion

	}
}
