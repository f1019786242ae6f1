/*
 * Derives a UI palette from base colors. AppColor wraps one base color and a contrast factor and
 * lazily builds outline, shadow, highlight, text, disabled and focus colors as luminance shifts
 * from the base, most of them flipping direction at AppColors.ContrastThreshold. It also makes
 * gradient and glass brushes and recolors greyish images toward its text color. AppColors holds
 * six lazily created AppColor instances and funnels each one's Changed event into one static
 * Changed event, which can be held back between SupressChangedEvent and ReleaseChangedEvent so a
 * batch of edits raises it once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace SyriFen.Controls.Library
{
	public class AppColor
	{
		public event EventHandler Changed;

		/// <summary>
		/// How far green and blue may stray from red, inclusive, for IsGrey to treat a pixel as
		/// grey.
		/// </summary>
		private const int tolerence = 10;

		/// <summary>
		/// These packs stay null until first read and are nulled again by ResetColors whenever the
		/// base color or contrast changes.
		/// </summary>
		private ColorDrawingPack baseColor;
		private float contrast;
		private ColorDrawingPack outlineColor;
		private ColorDrawingPack disabledOutlineColor;
		private ColorDrawingPack shadowColor;
		private ColorDrawingPack highlightColor;
		private ColorDrawingPack textColor;
		private ColorDrawingPack disabledTextColor;
		private ColorDrawingPack focusColor;
		private static Blend verticalGradientBlend = null;
		private static Blend verticalGradientBlendToo = null;
		private bool isDark = false;

		/// <summary>
		/// This constructor leaves isDark false whatever the color, with contrast 1; every
		/// AppColors entry is built through it.
		/// </summary>
		public AppColor(Color basis)
		{
			baseColor = new ColorDrawingPack(basis);
			contrast = 1;
		}

		public AppColor(Color basis, float contrast)
		{
			baseColor = new ColorDrawingPack(basis);
			isDark = (SyriFen.Library.Luminance.GetLuminance(baseColor.Color) < AppColors.ContrastThreshold);
			this.contrast = contrast;
		}

		private void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}

		public ColorDrawingPack Basis
		{
			get
			{
				return baseColor;
			}
			set
			{
				baseColor = value;
				isDark = (SyriFen.Library.Luminance.GetLuminance(baseColor.Color) < AppColors.ContrastThreshold);
				// Cached packs are cleared before Changed is raised, so handlers that read Outline
				// or Text get values built from the new base.
				ResetColors();
				OnChanged();
			}
		}

		public float Contrast
		{
			get
			{
				return contrast;
			}
			set
			{
				contrast = value;
				ResetColors();
				OnChanged();
			}
		}

		private void ResetColors()
		{
			outlineColor = null;
			disabledOutlineColor = null;
			shadowColor = null;
			highlightColor = null;
			textColor = null;
			disabledTextColor = null;
			focusColor = null;
		}

		public ColorDrawingPack Outline
		{
			get
			{
				if (outlineColor == null)
				{
					// Light bases (luminance at or above the threshold of 60) get a darker
					// outline, dark ones a lighter one: at contrast 1 the shift is -55 or +57.
					outlineColor = new ColorDrawingPack((SyriFen.Library.Luminance.GetLuminance(baseColor.Color) >= AppColors.ContrastThreshold) ? SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -55 * contrast) : SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 57 * contrast));
				}
				return outlineColor;
			}
		}

		public ColorDrawingPack DisabledOutline
		{
			get
			{
				if (disabledOutlineColor == null)
				{
					disabledOutlineColor = new ColorDrawingPack((SyriFen.Library.Luminance.GetLuminance(baseColor.Color) >= AppColors.ContrastThreshold) ? SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -30 * contrast) : SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 36 * contrast));
				}
				return disabledOutlineColor;
			}
		}

		public ColorDrawingPack Shadow
		{
			get
			{
				if (shadowColor == null)
				{
					shadowColor = new ColorDrawingPack(SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -12 * contrast));
				}
				return shadowColor;
			}
		}

		public ColorDrawingPack Highlight
		{
			get
			{
				if (highlightColor == null)
				{
					highlightColor = new ColorDrawingPack(SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 15 * contrast));
				}
				return highlightColor;
			}
		}

		public ColorDrawingPack Text
		{
			get
			{
				if (textColor == null)
				{
					// Shifts away from the base by its own luminance: a base of luminance 80 at
					// contrast 1 is shifted by -80, a base of 30 by +70.
					textColor = new ColorDrawingPack((SyriFen.Library.Luminance.GetLuminance(baseColor.Color) >= AppColors.ContrastThreshold) ? SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -SyriFen.Library.Luminance.GetLuminance(baseColor.Color) * contrast) : SyriFen.Library.Luminance.AddLuminance(baseColor.Color, (100 - SyriFen.Library.Luminance.GetLuminance(baseColor.Color)) * contrast));
				}
				return textColor;
			}
			set
			{
				// A set text color and its matching disabled color last until the next Basis or
				// Contrast change, whose ResetColors call clears both back to derived values.
				textColor = value;
				// The disabled text moves 40 times contrast back toward the base: lighter on a
				// light base, darker on a dark one.
				disabledTextColor = new ColorDrawingPack((SyriFen.Library.Luminance.GetLuminance(baseColor.Color) >= AppColors.ContrastThreshold) ? SyriFen.Library.Luminance.AddLuminance(textColor.Color, 40 * contrast) : SyriFen.Library.Luminance.AddLuminance(textColor.Color, -40 * contrast));
				OnChanged();
			}
		}

		public ColorDrawingPack DisabledText
		{
			get
			{
				if (disabledTextColor == null)
				{
					// Unlike the setter, this default is derived from the base color, not from the
					// text color.
					disabledTextColor = new ColorDrawingPack((SyriFen.Library.Luminance.GetLuminance(baseColor.Color) >= AppColors.ContrastThreshold) ? SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -40 * contrast) : SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 40 * contrast));
				}
				return disabledTextColor;
			}
		}

		public ColorDrawingPack Focus
		{
			get
			{
				if (focusColor == null)
				{
					// Pure black or white, so contrast has no effect on the focus color.
					focusColor = new ColorDrawingPack((SyriFen.Library.Luminance.GetLuminance(baseColor.Color) >= AppColors.ContrastThreshold) ? Color.Black : Color.White);
				}
				return focusColor;
			}
		}

		public LinearGradientBrush CreateGradientBrush(Rectangle rect, float angle, float gradientContrast)
		{
			return new LinearGradientBrush(rect, SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 7 * gradientContrast), SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -7 * gradientContrast), angle, false);
		}

		/// <summary>
		/// luminanceShift moves both ends equally: gradientContrast 1 and shift 10 give +17 at the
		/// start and +3 at the end.
		/// </summary>
		public LinearGradientBrush CreateGradientBrush(Rectangle rect, float angle, float gradientContrast, int luminanceShift)
		{
			return new LinearGradientBrush(rect, SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 7 * gradientContrast + luminanceShift), SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -7 * gradientContrast + luminanceShift), angle, false);
		}

		public LinearGradientBrush CreateGradientBrush(Rectangle rect, float angle)
		{
			return this.CreateGradientBrush(rect, angle, 1);
		}

		/// <summary>
		/// Factors give the share of the end color at each position: it climbs from 0 to 0.3 by 45
		/// percent, jumps to 1 at that same point for a hard band, drops to 0 at 93 percent and
		/// ends at 0.5.
		/// </summary>
		private static Blend VerticalGradientBlend
		{
			get
			{
				if (verticalGradientBlend == null)
				{
					verticalGradientBlend = new Blend(6);
					verticalGradientBlend.Positions[0] = 0F;
					verticalGradientBlend.Positions[1] = 0.06F;
					verticalGradientBlend.Positions[2] = 0.45F;
					verticalGradientBlend.Positions[3] = 0.45F;
					verticalGradientBlend.Positions[4] = 0.93F;
					verticalGradientBlend.Positions[5] = 1F;

					verticalGradientBlend.Factors[0] = 0F;
					verticalGradientBlend.Factors[1] = 0.1F;
					verticalGradientBlend.Factors[2] = 0.3F;
					verticalGradientBlend.Factors[3] = 1F;
					verticalGradientBlend.Factors[4] = 0F;
					verticalGradientBlend.Factors[5] = 0.5F;
				}
				return verticalGradientBlend;
			}
		}

		/// <summary>
		/// Holds the same stops as VerticalGradientBlend but is a separate object, used only by
		/// CreateTitleBarBrush.
		/// </summary>
		private static Blend VerticalGradientBlendToo
		{
			get
			{
				if (verticalGradientBlendToo == null)
				{
					verticalGradientBlendToo = new Blend(6);
					verticalGradientBlendToo.Positions[0] = 0F;
					verticalGradientBlendToo.Positions[1] = 0.06F;
					verticalGradientBlendToo.Positions[2] = 0.45F;
					verticalGradientBlendToo.Positions[3] = 0.45F;
					verticalGradientBlendToo.Positions[4] = 0.93F;
					verticalGradientBlendToo.Positions[5] = 1F;

					verticalGradientBlendToo.Factors[0] = 0F;
					verticalGradientBlendToo.Factors[1] = 0.1F;
					verticalGradientBlendToo.Factors[2] = 0.3F;
					verticalGradientBlendToo.Factors[3] = 1F;
					verticalGradientBlendToo.Factors[4] = 0F;
					verticalGradientBlendToo.Factors[5] = 0.5F;
				}
				return verticalGradientBlendToo;
			}
		}

		public Brush CreateGlassBrush(int brushHeight, float brushContrast, float angle)
		{
			int brushWidth = 100;
			// For a horizontal gradient the given size runs along x, so it becomes the width and
			// the height is fixed at 100.
			if (angle == 0 || angle == 180)
			{
				brushWidth = brushHeight;
				brushHeight = 100;
			}
			// LinearGradientBrush throws on a rectangle with zero width or height, so both sides
			// are clamped to at least 1.
			if (brushWidth < 1)
			{
				brushWidth = 1;
			}
			if (brushHeight < 1)
			{
				brushHeight = 1;
			}
			// Each call builds a new brush that the caller owns; the start is 7 times contrast
			// lighter and the end 8 times darker than the base.
			LinearGradientBrush dateBrush = new LinearGradientBrush(new Rectangle(0, 0, brushWidth, brushHeight), SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 7 * brushContrast), SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -8 * brushContrast), angle, false);
			dateBrush.Blend = VerticalGradientBlend;
			return dateBrush;
		}

		public Brush CreateTitleBarBrush(int brushHeight)
		{
			int brushWidth = 100;
			if (brushWidth < 1)
			{
				brushWidth = 1;
			}
			if (brushHeight < 1)
			{
				brushHeight = 1;
			}
			// Runs top to bottom from a fully transparent copy of the base lightened by 30 to the
			// base darkened by 15, whatever the contrast.
			LinearGradientBrush dateBrush = new LinearGradientBrush(new Rectangle(0, 0, brushWidth, brushHeight), Color.FromArgb(0, SyriFen.Library.Luminance.AddLuminance(baseColor.Color, 30)), SyriFen.Library.Luminance.AddLuminance(baseColor.Color, -15), 90, false);
			dateBrush.Blend = VerticalGradientBlendToo;
			return dateBrush;
		}


		public Brush CreateGlassBrush(int brushHeight)
		{
			return this.CreateGlassBrush(brushHeight, 1, 90);
		}

		public Brush CreateGlassBrush(int brushHeight, float brushContrast)
		{
			return this.CreateGlassBrush(brushHeight, brushContrast, 90);
		}

		public bool IsDark
		{
			get
			{
				return isDark;
			}
		}


		public Image ReplaceColor(Image img, Color c)
		{
			return SyriFen.Library.Images.ReplaceColor(img, c);
		}

		public Image ReplaceColor(Image img)
		{
			if (img == null)
			{
				return null;
			}

			// hue is the text color's luminance; baseFactor scales pixel luminance into the span
			// between it and 0 on a dark base, or 100 on a light one.
			double hue = SyriFen.Library.Luminance.GetLuminance(this.Text.Color);
			double baseFactor = isDark ? (hue / 100) : ((100 - hue) / 100);
			Bitmap bmp = new Bitmap(img);

			for (int col = 0; col < bmp.Width; col++)
			{
				for (int row = 0; row < bmp.Height; row++)
				{
					Color color = bmp.GetPixel(col, row);
					if (IsGrey(color))
					{
						Color outColor = Text.Color;
						double pixel = SyriFen.Library.Luminance.GetLuminance(color);
						// On a light base with text luminance 10, baseFactor is 0.9, so a grey
						// pixel of luminance 50 becomes 10 + 45 = 55; on a dark base with text
						// luminance 90 the same pixel becomes 90 - 45 = 45.
						if (isDark)
						{
							outColor = SyriFen.Library.Luminance.SetLuminance(outColor, hue - ((pixel) * baseFactor));
						}
						else
						{
							outColor = SyriFen.Library.Luminance.SetLuminance(outColor, hue + ((pixel) * baseFactor));
						}
						// Keeps the pixel's own alpha; non-grey pixels are copied unchanged and
						// the input image is left as it was.
						bmp.SetPixel(col, row, Color.FromArgb(color.A, outColor));
					}
				}
			}
			return bmp;
		}

		static bool IsGrey(Color color)
		{
			int red = color.R;
			int minRed = red - tolerence;
			int maxRed = red + tolerence;

			// The test is relative to red: (100, 108, 95) is grey, (100, 111, 100) is not.
			if (color.G >= minRed && color.G <= maxRed && color.B >= minRed && color.B <= maxRed)
			{
				return true;
			}
			return false;
		}
	}

	public sealed class AppColors
	{
		/// <summary>
		/// Luminance at or above this counts as light, below it as dark, in each AppColor
		/// derivation and in isDark.
		/// </summary>
		static internal readonly int ContrastThreshold = 60;

		static internal bool supressChangedEvent = false;
		static private bool changeEventWasSupressed = false;

		static AppColor surface;
		static AppColor flatControl;
		static AppColor flatArea;
		static AppColor editArea;
		static AppColor sidebar;
		static AppColor dialPad;

		static private event MethodInvoker changed;

		static public event MethodInvoker Changed
		{
			add
			{
				changed = (MethodInvoker)Delegate.Combine(changed, value);
				// Each subscribe and unsubscribe also moves a diagnostics counter of
				// subscriptions.
				SyriFen.YA3.DiagnosticsUpdateService.Instance.UpdateCounterIncrement("Event.AppColors.Changed.Subscriptions");
			}
			remove
			{
				changed = (MethodInvoker)Delegate.Remove(changed, value);
				SyriFen.YA3.DiagnosticsUpdateService.Instance.UpdateCounterDecrement("Event.AppColors.Changed.Subscriptions");
			}
		}

		static private void OnChanged()
		{
			// While suppressed the event is only noted, so ReleaseChangedEvent can raise it once
			// for any number of changes.
			if (supressChangedEvent)
			{
				changeEventWasSupressed = true;
				return;
			}
			if (changed != null)
			{
				changed();
			}
		}

		internal static void SupressChangedEvent()
		{
			supressChangedEvent = true;
		}

		/// <summary>
		/// Clears the suppression flag and raises one event if anything changed while suppressed.
		/// </summary>
		internal static void ReleaseChangedEvent()
		{
			supressChangedEvent = false;
			if (changeEventWasSupressed)
			{
				changeEventWasSupressed = false;
				OnChanged();
			}
		}

		private AppColors()
		{
			// we're a static (and this is a sealed class) so no constructor needed
		}

		static void OnAppColorChanged(object sender, EventArgs e)
		{
			OnChanged();
		}


		static public AppColor Surface
		{
			get
			{
				if (surface == null)
				{
					// Each palette entry is created on first read and wired to OnAppColorChanged,
					// so edits through its Basis, Contrast or Text setters raise
					// AppColors.Changed.
					surface = new AppColor(Color.FromArgb(232, 232, 232));
					surface.Changed += new EventHandler(OnAppColorChanged);
				}
				return surface;
			}
		}


		static public AppColor FlatControl
		{
			get
			{
				if (flatControl == null)
				{
					flatControl = new AppColor(Color.FromArgb(239, 235, 222));
					flatControl.Changed += new EventHandler(OnAppColorChanged);
				}
				return flatControl;
			}
		}

		static public AppColor FlatArea
		{
			get
			{
				if (flatArea == null)
				{
					flatArea = new AppColor(Color.FromArgb(246, 245, 242));
					flatArea.Changed += new EventHandler(OnAppColorChanged);
				}
				return flatArea;
			}
		}

		static public AppColor EditArea
		{
			get
			{
				if (editArea == null)
				{
					editArea = new AppColor(Color.White);
					editArea.Changed += new EventHandler(OnAppColorChanged);
				}
				return editArea;
			}
		}

		static public AppColor Sidebar
		{
			get
			{
				if (sidebar == null)
				{
					sidebar = new AppColor(Color.White);
					sidebar.Changed += new EventHandler(OnAppColorChanged);
				}
				return sidebar;
			}
		}


		static public AppColor DialPad
		{
			get
			{
				if (dialPad == null)
				{
					dialPad = new AppColor(Color.FromArgb(232, 232, 232));
					dialPad.Changed += new EventHandler(OnAppColorChanged);
				}
				return dialPad;
			}
		}
	}
}
