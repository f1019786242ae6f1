/*
 * Draws a play or stop glyph on a button whose other drawing comes from DrawnButton. OnPaint
 * paints the background first and picks the glyph brush from the inherited state. When the button
 * is pressed, the glyph shifts 1 px down and to the right. The transform is reset before a fixed
 * 14x14 dotted focus box is drawn, and setting ButtonType triggers a repaint.
 */
namespace SyriFen.Controls
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	using SyriFen.Controls.Library;

	public class PlaybackButton : DrawnButton
	{
		public enum Type
		{
			Play,
			Stop
		};

		Type buttonType = PlaybackButton.Type.Play;

		public PlaybackButton.Type ButtonType {
			get {
				return buttonType;
			}

			set {
				buttonType = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;

			this.OnPaintBackground(pe);

			ColorDrawingPack pack = SyriFen.Controls.Library.AppColors.FlatControl.Text;
			// Only Dimmed and Pressed change anything here; every other state keeps the normal
			// text color and no offset.
			switch(state) {
			case State.Dimmed:
				pack = SyriFen.Controls.Library.AppColors.FlatControl.DisabledText;
				break;

			case State.Pressed:
				g.TranslateTransform(1, 1);
				break;

			}

			switch(buttonType) {
			case Type.Play:
				PaintPlayButton(g, pack.SolidBrush);
				break;

			case Type.Stop:
				PaintStopButton(g, pack.SolidBrush);
				break;
			}

			// Clears both the press offset and the glyph's own offset, so the focus box is always
			// drawn at the same place.
			g.ResetTransform();

			if(Focused)
				g.DrawRectangle(SyriFen.Controls.Library.AppColors.FlatControl.Focus.DottedPen, new Rectangle(1, 1, 14, 14));
		}

		private static void PaintPlayButton(Graphics g, Brush brush) {
			GraphicsPath playTriangle = SyriFen.Library.Gfx.MakeTriangleRightPath(13, 13);

			// Combined with the 1 px press offset, the glyph's origin moves from (3,2) to (4,3).
			g.TranslateTransform(3, 2);
			g.FillPath(brush, playTriangle);
		}

		private static void PaintStopButton(Graphics g, Brush brush) {
			g.SmoothingMode = SmoothingMode.None;

			g.TranslateTransform(3, 3);
			// The 11x11 square starts at (3,3) and ends at (14,14), inside the focus box that runs
			// from (1,1).
			g.FillRectangle(brush, new Rectangle(0, 0, 11, 11));
		}
	}
}
