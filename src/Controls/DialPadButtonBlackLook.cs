/*
 * Draws one elliptical dial-pad key onto a supplied Graphics, with a small label at the left and a
 * large label at the right. All instances share static brushes, which the static constructor
 * builds once and rebuilds whenever AppColors.Changed fires. Paint draws the key shape first and
 * the labels second, so the text lands on top. Each paint reads the surface style from
 * AppearanceService to choose between glass and gradient brushes. The key size is fixed at 41x29.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Library;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;

namespace SyriFen.Controls
{
	public class DialPadButtonBlackLook : IDialpadButtonLook
	{
		//--- IDialpadButtonLook private data members ---//

		private string smallText;
		private string largeText;
		/// <summary>
		/// The inner ellipse is inset 2 px on each side, so a 41x29 key gives 37x25.
		/// </summary>
		private Size buttonSize;
		private Size size;
		private RightToLeft rightToLeft;

		//--- Shared Drawing Objects ---//

		private static Brush backgroundBrush;
		/// <summary>
		/// These static fields are shared by every instance, so a colour change repaints every key
		/// with the new brushes.
		/// </summary>
		private static Brush buttonBrush;
		private static Brush pressedButtonBrush;
		private static Brush buttonGlassBrush;
		private static Brush pressedButtonGlassBrush;

		//--- IDialpadButtonLook implementation ---//

		public string SmallText
		{
			get { return smallText; }
			set { smallText = value; }
		}

		public string LargeText
		{
			get { return largeText; }
			set { largeText = value; }
		}

		public int Width { get { return size.Width; } }

		public int Height { get { return size.Height; } }

		public Size ButtonSize { get { return size; } }

		public RightToLeft RightToLeft
		{
			get { return rightToLeft; }
			set { rightToLeft = value; }
		}

		//--- DialPadButtonBlackLook Methods ---//

		static DialPadButtonBlackLook()
		{
			// The handler rebuilds the brushes on each later colour change, and the call below
			// builds them the first time.
			AppColors.Changed += new MethodInvoker(CreateSharedBrushes);

			CreateSharedBrushes();
		}

		private static void CreateSharedBrushes()
		{
			// Each gradient runs from y 0 to y 29, the key height. The background runs
			// shadow-to-highlight, the reverse of the button, which gives the key a rim.
			Gfx.ReplaceBrush(ref backgroundBrush,
				new LinearGradientBrush(new Point(20, 0), new Point(20, 29),
				AppColors.DialPad.Shadow.Color, AppColors.DialPad.Highlight.Color));
			Gfx.ReplaceBrush(ref buttonBrush,
				new LinearGradientBrush(new Point(20, 0), new Point(20, 29),
				AppColors.DialPad.Highlight.Color, AppColors.DialPad.Shadow.Color));
			// The pressed brush darkens both ends of the normal gradient by 20 through
			// AddLuminance.
			Gfx.ReplaceBrush(ref pressedButtonBrush,
				new LinearGradientBrush(new Point(20, 0), new Point(20, 29),
				Luminance.AddLuminance(AppColors.DialPad.Highlight.Color, -20d),
				Luminance.AddLuminance(AppColors.DialPad.Shadow.Color, -20d)));
			// These brushes are used for the BlackGlass surface style. The pressed variant passes
			// 0.8 instead of 1.6.
			Gfx.ReplaceBrush(ref buttonGlassBrush,
				AppColors.DialPad.CreateGlassBrush(29, 1.6f));
			Gfx.ReplaceBrush(ref pressedButtonGlassBrush,
				AppColors.DialPad.CreateGlassBrush(29, 0.8f));
		}

		public DialPadButtonBlackLook(string smallText, string largeText)
		{
			this.smallText = smallText;
			this.largeText = largeText;

			size = new Size(41, 29);
			buttonSize = new Size(size.Width - 4, size.Height - 4);
		}

		// Paints this button look.
		void IDialpadButtonLook.Paint(Graphics graphics, bool pressed)
		{
			// The text must follow the shape, or the filled ellipses would cover it.
			createButtonGraphics(ref graphics, pressed);
			createTextGraphics(ref graphics, pressed);
		}

		// Draws the appearance of the button (but not the text).
		private void createButtonGraphics(ref Graphics graphics, bool pressed)
		{
			if (graphics == null)
			{
				throw new System.ArgumentNullException("graphics",
					"Cannot use a null Graphics object.");
			}

			// Choose colours.
			Brush brush;

			// The style is checked on every paint, so switching it needs only a repaint.
			if (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass)
			{
				brush = pressed ? pressedButtonGlassBrush : buttonGlassBrush;
			}
			else
			{
				brush = pressed ? pressedButtonBrush : buttonBrush;
			}

			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// Draw background.
			graphics.FillEllipse(backgroundBrush,
				0, 0, size.Width, size.Height);

			// Draw button.
			graphics.FillEllipse(brush, 2, 2, buttonSize.Width, buttonSize.Height);
			graphics.DrawEllipse(AppColors.DialPad.Outline.ThinPen, 2, 2,
				size.Width - 4, size.Height - 4);

			// This restores non-antialiased drawing before the text is drawn.
			graphics.SmoothingMode = SmoothingMode.None;
		}

		// Draws the text on the button.
		private void createTextGraphics(ref Graphics graphics, bool pressed)
		{
			if (graphics == null)
			{
				throw new System.ArgumentNullException("graphics",
					"Cannot use a null Graphics object.");
			}

			// Fonts.
			Font smallFont = AppFonts.DialPadSmallTextFont;
			Font largeFont = AppFonts.DialPadLargeTextFont;

			Brush smallBrush = AppColors.DialPad.Text.SolidBrush;
			Brush largeBrush = AppColors.DialPad.Text.SolidBrush;

			// Sizes.
			int smallWidth = getStringWidth(ref graphics, smallFont, smallText);
			int largeWidth = getStringWidth(ref graphics, largeFont, largeText);

			// Coordinates.
			int smallLeft = 6;
			int smallTop = 1;
			int largeLeft = 1;
			int largeTop = 1;
			int largeRight = 28;
			int largeWidthMax = 8;

			// The large label is clamped to 8 px. The small label is clamped to 28 - 6 - 2 = 20
			// px.
			if (largeWidth > largeWidthMax)
			{
				largeWidth = largeWidthMax;
			}

			int smallWidthMax = largeRight - smallLeft - 2;

			if (smallWidth > smallWidthMax)
			{
				smallWidth = smallWidthMax;
			}

			Point smallPoint = new Point(smallLeft, smallTop);
			Point largePoint = new Point(largeRight, largeTop);

			// An asterisk is moved 3 px lower than the other large labels.
			if (largeText == "*")
			{
				largePoint.Y += 3;
			}

			// Rectangles.
			Rectangle smallRect;
			Rectangle largeRect;

			// Pressing shifts both labels 1 px right and down so the key looks pushed in.
			if (pressed)
			{
				smallPoint.X += 1; smallPoint.Y += 1;
				largePoint.X += 1; largePoint.Y += 1;
				smallRect = new Rectangle(smallPoint, new Size(smallWidth, Height));
				largeRect = new Rectangle(largePoint, new Size(largeWidth, Height));
			}
			else
			{
				smallRect = new Rectangle(smallPoint, new Size(smallWidth, Height));
				largeRect = new Rectangle(largePoint, new Size(largeWidth, Height));
			}

			// Inflate widens each box by 4 px on both sides. An 8 px large label at x=28 gets a
			// box from 24 to 40.
			smallRect.Inflate(new Size(4, 0));
			largeRect.Inflate(new Size(4, 0));

			using (StringFormat format = new StringFormat())
			{
				// The RTL flag makes Near mean the right edge, so in both directions the small
				// label aligns toward the right of its box.
				if (rightToLeft == RightToLeft.No)
				{
					format.Alignment = StringAlignment.Far;
					format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
				}
				else
				{
					format.Alignment = StringAlignment.Near;
					format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}

				format.FormatFlags |= StringFormatFlags.NoWrap;

				// Labels of 19 or 20 px nearly fill the space, so they are centred instead.
				if (smallWidth >= 19)
				{
					format.Alignment = StringAlignment.Center;
				}

				format.LineAlignment = StringAlignment.Center;

				// Draw text.
				graphics.SmoothingMode = SmoothingMode.None;
				graphics.DrawString(smallText, smallFont, smallBrush, smallRect,
					format);
				// Under the RTL flag, Far means the left edge of the box.
				format.Alignment = StringAlignment.Far;
				graphics.DrawString(largeText, largeFont, largeBrush, largeRect,
					format);
			}
		}

		// Returns the width in pixels of a given string when it is drawn using
		// the given font with the given graphics.
		private static int getStringWidth(ref Graphics graphics, Font font, string text)
		{
			if (font == null)
			{
				throw new System.ArgumentNullException("font",
					"Cannot use a null Font object.");
			}

			if (graphics == null)
			{
				throw new System.ArgumentNullException("graphics",
					"Cannot use a null Graphics object.");
			}

			// Generic typographic format measures without extra padding, and the width is
			// truncated to whole pixels.
			return (int)graphics.MeasureString(text, font, new Point(0, 0),
				StringFormat.GenericTypographic).Width;
		}
	}
}
