using System;
using System.Drawing;

namespace SyriFen.Library
{
	/// <summary>
	/// The lightness of a colour (HSL) on a scale of 0 (black) to 100 (white); a colour keeps its
	/// hue, saturation and alpha when its lightness is changed.
	/// </summary>
	public sealed class Luminance
	{
		private Luminance()
		{
		}

		public static double GetLuminance(Color color)
		{
			return color.GetBrightness() * 100.0;
		}

		/// <summary>
		/// The colour made lighter (positive amount) or darker (negative), kept within 0..100.
		/// </summary>
		public static Color AddLuminance(Color color, double amount)
		{
			return SetLuminance(color, GetLuminance(color) + amount);
		}

		public static Color SetLuminance(Color color, double luminance)
		{
			double l = Math.Max(0.0, Math.Min(100.0, luminance)) / 100.0;
			double h = color.GetHue() / 360.0;
			double s = color.GetSaturation();

			if (s == 0.0)
			{
				int grey = ToByte(l);
				return Color.FromArgb(color.A, grey, grey, grey);
			}

			double q = l < 0.5 ? l * (1.0 + s) : l + s - l * s;
			double p = 2.0 * l - q;
			return Color.FromArgb(color.A,
				ToByte(HueToRgb(p, q, h + 1.0 / 3.0)),
				ToByte(HueToRgb(p, q, h)),
				ToByte(HueToRgb(p, q, h - 1.0 / 3.0)));
		}

		private static double HueToRgb(double p, double q, double t)
		{
			if (t < 0.0) t += 1.0;
			if (t > 1.0) t -= 1.0;
			if (t < 1.0 / 6.0) return p + (q - p) * 6.0 * t;
			if (t < 0.5) return q;
			if (t < 2.0 / 3.0) return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
			return p;
		}

		private static int ToByte(double value)
		{
			return (int) Math.Round(Math.Max(0.0, Math.Min(1.0, value)) * 255.0);
		}
	}
}
