using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.Controls.Library
{
	/// <summary>
	/// Consolidates a number of fonts that are referenced throughout the code.
	/// </summary>
	public sealed class AppFonts
	{
		/// <summary>
		/// Only static members are exposed, so the constructor is private.
		/// </summary>
		private AppFonts()
		{	// we're a static (and this is a sealed class) so no constructor needed
		}

		/// <summary>
		/// Gets the default standard font.
		/// </summary>
		[ThreadStatic]
		static Font textFont = new Font("Tahoma", 8.25F);

		/// <summary>
		/// Gets the default bold font.
		/// </summary>
		[ThreadStatic]
		static Font boldTextFont = new Font("Tahoma", 8.25F, FontStyle.Bold);

		/// <summary>
		/// Gets the font used in edit areas.
		/// </summary>
		[ThreadStatic]
		static Font editAreaFont = new Font("Tahoma", 8.25F);

		/// <summary>
		/// Gets the dial pad small button font.
		/// </summary>
		[ThreadStatic]
		private static Font DpbSmallTextFont = new Font("Tahoma", 5F, FontStyle.Regular);

		/// <summary>
		/// Gets the dial pad large button font.
		/// </summary>
		[ThreadStatic]
		private static Font DpbLargeTextFont = new Font("Tahoma", 8F, FontStyle.Bold);

		/// <summary>
		/// Gets the default standard font.
		/// </summary>
		static public Font TextFont
		{
			// Returns the shared instance; callers must not dispose it.
			get
			{
				return textFont ?? (textFont = new Font("Tahoma", 8.25F));
			}
		}

		/// <summary>
		/// Gets the dial pad small button font.
		/// </summary>
		static public Font DialPadSmallTextFont
		{
			// Dial pad small button text is drawn at 5 points, well below the standard 8.25.
			get
			{
				return DpbSmallTextFont ?? (DpbSmallTextFont = new Font("Tahoma", 5F, FontStyle.Regular));
			}
		}

		/// <summary>
		/// Gets the dial pad large button font.
		/// </summary>
		static public Font DialPadLargeTextFont
		{
			get
			{
				return DpbLargeTextFont ?? (DpbLargeTextFont = new Font("Tahoma", 8F, FontStyle.Bold));
			}
		}

		/// <summary>
		/// Gets the default bold font.
		/// </summary>
		static public Font BoldTextFont
		{
			get
			{
				return boldTextFont ?? (boldTextFont = new Font("Tahoma", 8.25F, FontStyle.Bold));
			}
		}

		/// <summary>
		/// Gets the font used in edit areas.
		/// </summary>
		static public Font EditAreaFont
		{
			get
			{
				return editAreaFont ?? (editAreaFont = new Font("Tahoma", 8.25F));
			}
		}
	}
}
