/*
 * Draws a label's text itself through one StringFormat that trims overlong text with an ellipsis
 * and, unless WordWrap is set, keeps it on one line. Changes to TextAlign, RightToLeft and
 * WordWrap are written into that format's alignment and flags. Size changes refresh the rectangle
 * the text is drawn into. OnPaint picks the brush: the theme's disabled color when the label is
 * disabled, the brush from the ForeColor setter once that setter has run, and otherwise the theme
 * text color.
 */
namespace SyriFen.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using SyriFen.Controls.Library;
	using SyriFen.Library;

	public class EllipsisLabel : Label
	{
		// Made before the base constructor runs: Mono's Label sets TextAlign there, which calls
		// OnTextAlignChanged and so setStringAlignment.
		private readonly StringFormat format = new StringFormat();
		private Rectangle drawRegion;
		private bool disposed;
		private Brush brush;
		/// <summary>
		/// This stays false until the ForeColor setter runs; until then painting uses the theme
		/// text brush, so theme color changes show without rebuilding a brush.
		/// </summary>
		private bool foreColorExplicitlySet = false;

		public EllipsisLabel() {
			this.format.FormatFlags = StringFormatFlags.NoWrap;
			this.format.Trimming = StringTrimming.EllipsisCharacter;
			// The draw rectangle is sized from the control at construction, and OnSizeChanged
			// keeps it in step after that.
			this.drawRegion = new Rectangle(0, 0, this.Width, this.Height);
			Gfx.ReplaceBrush(ref brush, new SolidBrush(SyriFen.Controls.Library.AppColors.FlatControl.Text.Color));
		}

		protected override void Dispose(bool disposing) {
			// The finally block makes base disposal run even if releasing the format or the brush
			// throws.
			try {
				this.disposed = true;

				if(disposing) {
					// If disposing equals true, dispose all managed and unmanaged resources
					SyriFen.Library.Gfx.DoDispose(this.format);
					SyriFen.Library.Gfx.DisposeBrush(ref brush);
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}

		[
		Browsable(true),
		Category("Behavior"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("If set true, then text will wrap to next line")
		]
		public bool WordWrap {
			get {
				// WordWrap is simply the absence of NoWrap; the constructor sets NoWrap, so the
				// label starts unwrapped.
				return (format.FormatFlags & StringFormatFlags.NoWrap) != StringFormatFlags.NoWrap;
			}

			set {
				if(value)
					format.FormatFlags &= ~StringFormatFlags.NoWrap;
				else
					format.FormatFlags |= StringFormatFlags.NoWrap;
			}
		}

		public override Color ForeColor {
			get {
				return base.ForeColor;
			}

			set {
				// The flag is set even when the color is unchanged, but a new brush is made only
				// when the color differs from the current one.
				this.foreColorExplicitlySet = true;
				if(value!=base.ForeColor) {
					base.ForeColor = value;
					SyriFen.Library.Gfx.ReplaceBrush(ref brush, new SolidBrush(this.ForeColor));
				}
			}
		}

		protected override void OnTextAlignChanged(EventArgs e) {
			if(this.disposed) {
				return;
			}
			base.OnTextAlignChanged(e);
			// OnPaint only reads the format, so the alignment has to be copied into it on every
			// TextAlign change.
			this.setStringAlignment();
		}

		protected override void OnSizeChanged(EventArgs e) {
			if(this.disposed) {
				return;
			}
			base.OnSizeChanged(e);
			this.drawRegion = new Rectangle(0, 0, this.Width, this.Height);
		}

		protected override void OnPaint(PaintEventArgs args) {
			if(this.disposed) {
				return;
			}
			// Disabled text uses the theme's disabled color and ignores any ForeColor.
			if(this.Enabled) 
				args.Graphics.DrawString(this.Text, this.Font, foreColorExplicitlySet ? brush : SyriFen.Controls.Library.AppColors.FlatControl.Text.SolidBrush, this.drawRegion, this.format);
			else 
				args.Graphics.DrawString(this.Text, this.Font, SyriFen.Controls.Library.AppColors.FlatControl.DisabledText.SolidBrush, this.drawRegion, this.format);
		}

		protected override void OnRightToLeftChanged(EventArgs e) {
			if(this.RightToLeft == RightToLeft.Yes) {
				// Only the direction flag is toggled here; other flags such as NoWrap are left as
				// they are.
				this.format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
			else {
				this.format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			}
			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// Splits the nine ContentAlignment values into a vertical LineAlignment (Top to Near,
		/// Middle to Center, Bottom to Far) and a horizontal Alignment (Left to Near, Center to
		/// Center, Right to Far); for example, BottomRight gives Far and Far. Any other value
		/// leaves the format unchanged.
		/// </summary>
		private void setStringAlignment() {
			switch(this.TextAlign) {
			case ContentAlignment.BottomCenter:
				this.format.LineAlignment = StringAlignment.Far;
				this.format.Alignment = StringAlignment.Center;
				return;
			case ContentAlignment.BottomLeft:
				this.format.LineAlignment = StringAlignment.Far;
				this.format.Alignment = StringAlignment.Near;
				return;
			case ContentAlignment.BottomRight:
				this.format.LineAlignment = StringAlignment.Far;
				this.format.Alignment = StringAlignment.Far;
				return;
			case ContentAlignment.MiddleCenter:
				this.format.LineAlignment = StringAlignment.Center;
				this.format.Alignment = StringAlignment.Center;
				return;
			case ContentAlignment.MiddleLeft:
				this.format.LineAlignment = StringAlignment.Center;
				this.format.Alignment = StringAlignment.Near;
				return;
			case ContentAlignment.MiddleRight:
				this.format.LineAlignment = StringAlignment.Center;
				this.format.Alignment = StringAlignment.Far;
				return;
			case ContentAlignment.TopCenter:
				this.format.LineAlignment = StringAlignment.Near;
				this.format.Alignment = StringAlignment.Center;
				return;
			case ContentAlignment.TopLeft:
				this.format.LineAlignment = StringAlignment.Near;
				this.format.Alignment = StringAlignment.Near;
				return;
			case ContentAlignment.TopRight:
				this.format.LineAlignment = StringAlignment.Near;
				this.format.Alignment = StringAlignment.Far;
				return;
			}
		}
	}
}
