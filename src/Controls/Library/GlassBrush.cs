/*
 * Keeps a single gradient brush per thread and reshapes it in place on each GetBrush call instead
 * of making a new one. It is first built 100 pixels tall from white with the six-stop blend. Each
 * call then rescales it to the asked height, and recolors it only when the color or contrast
 * differ from those stored in the thread-static fields. Every caller on a thread gets the same
 * object, so a later call changes the brush earlier callers hold.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SyriFen.Library;

namespace SyriFen.Controls.Library
{
	/// <summary>
	/// Provides a static glass bruch for objects that need to draw on a glass surface.
	/// </summary>
	public sealed class GlassBrush
	{
		[ThreadStatic]
		private static LinearGradientBrush brush;

		[ThreadStatic]
		private static Color baseColor;

		[ThreadStatic]
		private static float baseContrast;

		[ThreadStatic]
		private static int height;

		private GlassBrush()
		{	// we're a static (and this is a sealed class) so no constructor needed
		}
		/// <summary>
		/// Unlike the fields above this is not thread-static, so every thread shares one Blend
		/// object.
		/// </summary>
		private static Blend verticalGradientBlend = null;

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

		public static Brush GetBrush(int brushHeight, System.Drawing.Color brushColor, float brushContrast)
		{
			if (brush == null)
			{
				height = 100;
				baseColor = Color.White;
				brush = new LinearGradientBrush(new Rectangle(0, 0, 100, height), SyriFen.Library.Luminance.AddLuminance(baseColor, 7 * brushContrast), SyriFen.Library.Luminance.AddLuminance(baseColor, -8 * brushContrast), 90, false);
				brush.Blend = VerticalGradientBlend;
			}
			if (brushHeight != height)
			{
				// brush.Rectangle keeps its creation height of 100, so a request of 25 gives scale
				// 0.25; zero or negative heights leave the brush and stored height as they were.
				float scale = brushHeight / (float)brush.Rectangle.Height;
				if (scale > 0)
				{
					brush.ResetTransform();
					brush.RotateTransform(90, MatrixOrder.Prepend);
					brush.ScaleTransform(1, scale, MatrixOrder.Append);
					height = brushHeight;
				}
			}
			if (brushColor != baseColor || brushContrast != baseContrast)
			{
				brush.LinearColors = new Color[] { SyriFen.Library.Luminance.AddLuminance(brushColor, 7 * brushContrast), SyriFen.Library.Luminance.AddLuminance(brushColor, -8 * brushContrast) };
				baseColor = brushColor;
				baseContrast = brushContrast;
			}
			return brush;
		}
	}
}
