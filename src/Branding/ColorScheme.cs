/*
 * A mutable, serializable set of four UI colors, each paired with a float contrast, plus a display
 * name. The defaults are light neutrals and white with contrast 1.0, so a new instance is usable
 * without setup. Clone copies every field, including nameElementKey, which has no public accessor
 * here. Brand types an element as ColorScheme when its default value is one of these, and
 * AppBrand.GetColorSchemes returns them per language.
 */
using System;
using System.Drawing;

namespace SyriFen.Branding
{
	/// <summary>
	/// Brandable color scheme used to color the user interface controls
	/// </summary>
	[Serializable]
	public class ColorScheme : ICloneable
	{
		#region variable declarations
		private Color surfaceColor = Color.FromArgb(232, 232, 232);
		private Color flatControlColor = Color.FromArgb(239, 235, 222);
		private Color flatAreaColor = Color.FromArgb(246, 245, 242);
		private Color editAreaColor = Color.White;

		/// <summary>
		/// Contrast values are plain floats with no range check; 1.0 is the starting value for all
		/// four.
		/// </summary>
		private float surfaceContrast = 1.0f;
		private float flatControlContrast = 1.0f;
		private float flatAreaContrast = 1.0f;
		private float editAreaContrast = 1.0f;

		/// <summary>
		/// Within this class nameElementKey is read and written only by Clone, so it stays empty
		/// unless set through a clone.
		/// </summary>
		private string nameElementKey = "";
		private string name = "";
		#endregion

		#region constructors
		public ColorScheme() 
		{
		}
		#endregion

		#region public properties
		/// <summary>
		/// Lighter color used in HTML edit areas
		/// </summary>
		public Color EditAreaColor
		{
			get { return this.editAreaColor; }
			set { this.editAreaColor = value; }
		}

		public float EditAreaContrast 
		{ 
			get {return this.editAreaContrast;}
			set {this.editAreaContrast = value;}
		}

		/// <summary>
		/// Slighter lighter color used in large areas of flat buildings
		/// </summary>
		public Color FlatAreaColor
		{
			get { return this.flatAreaColor; }
			set { this.flatAreaColor = value; }
		}

		public float FlatAreaContrast 
		{ 
			get {return this.flatAreaContrast;}
			set {this.flatAreaContrast = value;}
		}

		/// <summary>
		/// Dull color used in toolstrips
		/// </summary>
		public Color FlatControlColor
		{
			get { return this.flatControlColor; }
			set { this.flatControlColor = value; }
		}

		public float FlatControlContrast 
		{ 
			get {return this.flatControlContrast;}
			set {this.flatControlContrast = value;}
		}

		/// <summary>
		/// The color scheme's name, to be displayed in the color scheme editor
		/// and related to the string resource element which will retrieve the value
		/// in the case of a localized string or branding element
		/// </summary>
		public string Name 
		{ 
			get
			{
				// Never returns null, even after Name is set to null.
				if (this.name != null)
					return this.name;
				else
					return string.Empty;
			}
			set { this.name = value; }
		}

		/// <summary>
		/// The suggested primary color for the application.  This color is meant to be the main
		/// color used on control surfaces and the like, and is typically a mid-tone color.
		/// </summary>
		public Color SurfaceColor
		{
			get { return this.surfaceColor; }
			set { this.surfaceColor = value; }
		}

		/// <summary>
		/// Suggested level of contrast for the surface color
		/// </summary>
		public float SurfaceContrast 
		{ 
			get {return this.surfaceContrast;}
			set {this.surfaceContrast = value;}
		}
		#endregion

		#region public methods
		public override string ToString()
		{
			// Anything that formats the scheme as text shows its name, which is empty when none
			// was set.
			return Name;
		}

		public object Clone()
		{
			// Color is a value type, so copying the fields leaves the clone sharing nothing
			// mutable with the original.
			ColorScheme clone = new ColorScheme();
			clone.editAreaColor = this.editAreaColor;
			clone.editAreaContrast = this.editAreaContrast;
			clone.flatAreaColor = this.flatAreaColor;
			clone.flatAreaContrast = this.flatAreaContrast;
			clone.flatControlColor = this.flatControlColor;
			clone.flatControlContrast = this.flatControlContrast;
			clone.surfaceColor = this.surfaceColor;
			clone.surfaceContrast = this.surfaceContrast;
			clone.nameElementKey = this.nameElementKey;
			clone.name = this.name;

			return clone;
		}
		#endregion
		
	}
}
