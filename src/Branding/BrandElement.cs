/*
 * A flattened view of one Brand entry built by Brand.GetAllElements. It holds the key, the
 * inferred type, the default value, the localized values keyed by language code, and the
 * Attributes. Its LocalizedElements table is new, so adding to it leaves the Brand unchanged. The
 * values and the Attributes object are the Brand's own instances, so changes to them are shared.
 */
using System;
using System.Collections;
using System.Drawing;

namespace SyriFen.Branding
{
	/// <summary>
	/// Each instance of BrandElement holds a single customizable element of the UI:
	/// the key, which can be referenced in code to retrieve the element, the type,
	/// which can be a String, Image, or ColorScheme, the DefaultValue of the element,
	/// and any localized versions of the element.  Finally, the Attributes property
	/// provides information about the element, e.g. whether it is read-only.
	/// </summary>
	[Serializable]
	public class BrandElement
	{
		#region variable declarations
		private string key;
		private ElementType elementType;
		private object defaultElement;
		private Hashtable localizedElements;
		private Attributes attributes;
		#endregion

		#region ElementType Enumeration
		/// <summary>
		/// Object is the zero value, so an element constructed without a type reports Object.
		/// </summary>
		public enum ElementType {Object, Image, ColorScheme, String, File, Color}
		#endregion

		#region Constructors
		public BrandElement() 
		{
			// Both are created up front so LocalizedElements and Attributes start non-null.
			localizedElements = new Hashtable();
			attributes = new Attributes();
		}

		public BrandElement(string key) : this()
		{
			this.key = key;
		}

		public BrandElement(string key, ElementType type) : this(key)
		{
			this.elementType = type;
		}
		#endregion

		#region public properties
		/// <summary>
		/// Returns the Attributes object associated with this branding
		/// element.
		/// </summary>
		public Attributes Attributes 
		{ 
			get{return this.attributes;}
			set
			{
				// Assigning null is ignored and keeps the previous Attributes, so this property
				// stays non-null.
				if (value != null)
					attributes = value;
			}
		}

		/// <summary>
		/// Returns the default value of this branding element.  May be
		/// an object, an image, a System.Drawing.Color object,
		/// or a ColorScheme object.
		/// </summary>
		public object DefaultElement
		{
			get {return this.defaultElement;}
			set {this.defaultElement = value;}
		}

		/// <summary>
		/// Returns the key name.  This key name may be used to
		/// retrieve the associated branding element.
		/// </summary>
		public string Key
		{ 
			get
			{
				// Never returns null; a key that was never set reads as an empty string.
				if (this.key != null)
					return this.key;
				else
					return string.Empty;
			}
			set{this.key = value;}
		}

		/// <summary>
		/// Returns a hashtable containing the localized values of this
		/// branding element, keyed by language code.  Use the API to
		/// retrieve branding values.
		/// </summary>
		public Hashtable LocalizedElements { get {return this.localizedElements;} }

		/// <summary>
		/// Returns the type of value passed in to the Brand object for
		/// the associated key.  Potential values include ElementType.Image,
		/// ElementType.String, and ElementType.ColorScheme.
		/// </summary>
		public ElementType Type
		{ 
			get{return this.elementType;}
			set{this.elementType = value;}
		}
		#endregion
	}
}
