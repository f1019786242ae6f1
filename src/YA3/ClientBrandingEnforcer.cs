/*
 * Reads branding elements from AppBrand once in the constructor, using the "default" key, and
 * applies them to each form passed to PrepareForm. Raw elements are converted up front: images are
 * kept as they are, the taskbar image becomes an Icon, and color and location strings are parsed.
 * PrepareForm sets the form icon and then the Splash or AboutWindow properties. It then walks
 * every nested control, replaces bracketed tokens in titlebar text with elements looked up for the
 * current culture, and sets the titlebar logo.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using SyriFen.Branding;
using SyriFen.Controls;
using System.Drawing;

namespace SyriFen.YA3
{
	public class ClientBrandingEnforcer : SyriFen.Controls.BrandingEnforcer
	{
		private Image titleIcon;
		private Icon taskbarIcon;
		private Image splashBackgroundImage;
		private Color splashForegroundColor;
		private Color splashBackgroundColor;
		private Point splashInformationLocation;

		/// <summary>
		/// A null image, or one only 1 pixel high or wide, gives null, so PrepareForm leaves the
		/// form's icon unchanged.
		/// </summary>
		private static Icon IconFromImage(Image image)
		{
			if (image != null && image.Height > 1 && image.Width > 1)
			{
				Bitmap bitmap = new Bitmap(image);
				
				return Icon.FromHandle(bitmap.GetHicon());
			}
			return null;
		}

		/// <summary>
		/// Null or empty input gives Color.Empty, which PrepareForm treats as not set; "255,128,0"
		/// becomes an RGB color, and a three-part value that fails to parse falls through to a
		/// lookup by color name.
		/// </summary>
		private static Color CreateColor(string colorString)
		{
			if (colorString == null || colorString == string.Empty)
			{
				return Color.Empty;
			}
			string[] arr = colorString.Split(',');
			if (arr != null && arr.Length == 3)
			{
				try
				{
					return Color.FromArgb(Int32.Parse(arr[0]), 
						Int32.Parse(arr[1]), Int32.Parse(arr[2]));
				}
				catch {}
			}
			return Color.FromName(colorString);
		}
		public static Point MakePoint(string str)
		{
			if (str == null)
			{
				return Point.Empty;
			}
			// Takes the first pair of digit runs joined by a comma with optional spaces, so "120 ,
			// 45" gives (120,45); no sign is matched, so "-5,3" gives (5,3), and "0,0" equals
			// Point.Empty and counts as not set.
			Match match = Regex.Match(str, @"(\d+) *, *(\d+)");
			if (match.Success)
			{
				int x = int.Parse(match.Groups[1].Value);
				int y = int.Parse(match.Groups[2].Value);
				return new Point(x, y);
			}
			return Point.Empty;
		}


		public ClientBrandingEnforcer()
		{
			titleIcon = AppBrand.GetElement("Title Icon", "default") as Image;
			taskbarIcon = IconFromImage(AppBrand.GetElement("Taskbar Icon", "default") as Image);
			splashBackgroundImage = AppBrand.GetElement("Splash Background Image", "default") as Image;
			splashForegroundColor = CreateColor(AppBrand.GetElement("Splash Foreground Color", "default") as string);
			splashBackgroundColor = CreateColor(AppBrand.GetElement("Splash Background Color", "default") as string);
			splashInformationLocation = MakePoint(AppBrand.GetElement("Splash Information Location", "default") as string);
		}

		private string KeywordReplace(Match m)
		{
			// Group 1 is the text between the brackets; an unresolved token is returned whole,
			// brackets included.
			string element = m.Groups[1].Value;

			string result = AppBrand.GetElement(element, System.Globalization.CultureInfo.CurrentCulture.Name) as string;
			return result != null ? result : m.Value;
		}

		private void SetupTitlebar(TitlebarControl tb)
		{
			if (tb != null)
			{
				// Matches tokens made of word characters and spaces, such as "[Product Name]".
				string newName = Regex.Replace(tb.Text, @"\[([\w\s]*)\]", new MatchEvaluator(KeywordReplace));
				if (newName != tb.Text)
				{
					tb.Text = newName;
				}
				if (titleIcon != null && titleIcon.Height > 1 && titleIcon.Width > 1)
				{
					tb.LogoImage = titleIcon;
				}
			}
		}
		/// <summary>
		/// Recurses depth-first so titlebars nested inside panels are reached; non-titlebar
		/// controls pass null, which SetupTitlebar ignores.
		/// </summary>
		private void PrepareControls(Control.ControlCollection controls)
		{
			foreach (Control c in controls)
			{
				SetupTitlebar(c as TitlebarControl);
				PrepareControls(c.Controls);
			}
		}
		public override void PrepareForm(System.Windows.Forms.Form f)
		{
			if (taskbarIcon != null)
			{
				f.Icon = taskbarIcon;
			}
			if (f is Splash)
			{
				Splash splash = (Splash)f;
				if (splashBackgroundColor != Color.Empty)
				{
					splash.SplashColor = splashBackgroundColor;
				}
				if (splashForegroundColor != Color.Empty)
				{
					splash.TextColor = splashForegroundColor;
				}
				if (splashBackgroundImage != null && splashBackgroundImage.Height > 1 && splashBackgroundImage.Width > 1)
				{
					splash.SplashImage = splashBackgroundImage;
				}
				if (splashInformationLocation != Point.Empty)
				{
					splash.InfoLocation = splashInformationLocation;
				}
			}
			if (f is AboutWindow)
			{
				AboutWindow about = (AboutWindow)f;
				if (splashBackgroundColor != Color.Empty)
				{
					about.SplashColor = splashBackgroundColor;
				}
				if (splashForegroundColor != Color.Empty)
				{
					about.TextColor = splashForegroundColor;
				}
				if (splashBackgroundImage != null && splashBackgroundImage.Height > 1 && splashBackgroundImage.Width > 1)
				{
					about.SplashImage = splashBackgroundImage;
				}
				if (splashInformationLocation != Point.Empty)
				{
					Point newLocation = splashInformationLocation;
					// The about window places its info 6 pixels up and left of the splash
					// location, so (100,50) becomes (94,44).
					newLocation.X -= 6;
					newLocation.Y -= 6;
					about.InfoLocation = newLocation;
				}
			}
			// Runs for every form, after the form-specific settings.
			PrepareControls(f.Controls);
		}
	}
}
