/*
 * Loads one process-wide Brand from a file and answers lookups against it. Initialize deserializes
 * the file with BinaryFormatter into the static field. Every other method checks that field and
 * throws InvalidOperationException until Initialize has succeeded, so callers must call Initialize
 * before GetElement, GetKeys or GetColorSchemes. GetColorSchemes walks the flattened list from
 * Brand.GetAllElements and picks one value per color-scheme element for the requested language.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SyriFen.Branding
{
	public class AppBrand
	{
		/// <summary>
		/// Should be called during the application's startup routine.  Loads all
		/// branding information and sets up the private configuration member.
		/// </summary>
		/// <param name="brandFile">
		/// The file containing the serialized Brand object.
		/// </param>
		public static void Initialize(string brandFile)
		{
			IFormatter formatter = new BinaryFormatter();
			// If the file is missing, or deserialization or the cast fails, the exception
			// propagates and brand keeps its previous value, which is null on a first call.
			System.IO.Stream stream = new FileStream(brandFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			brand = (Brand) formatter.Deserialize(stream);
			stream.Close();
		}

		/// <summary>
		/// Retrieves a branding element:  an Image, String, Brand object, or ColorScheme object associated
		/// with the passed-in string key.
		/// <param name="key">
		/// The key used when the associated Brand element is added to the application's
		/// branding data(e.g. CompanyName).
		/// </param>
		/// <param name="languageCode">
		/// The 2-character ISO language code for the language to return the retrieved 
		/// branding element in.
		/// </param>
		/// </summary>
		public static object GetElement(string key, string languageCode)
		{
			if (brand != null)
				return brand.GetElement(key, languageCode);
			else
				throw new InvalidOperationException("GetElement cannot be called before the AppBrand has been initialized.");
		}

		/// <summary>
		/// Retrieves all keys for the entries stored in the Brand object.
		/// </summary>
		public static string[] GetKeys()
		{
			if (brand != null)
				return brand.GetKeys();
			else
				throw new InvalidOperationException("GetKeys cannot be called before the AppBrand has been initialized.");
		}

		public static ColorScheme[] GetColorSchemes(string languageCode)
		{
			if (brand != null)
			{
				// GetAllElements builds fresh BrandElement objects on each call, so this cost is
				// paid every time the schemes are requested.
				BrandElement[] elements = brand.GetAllElements();
				ArrayList list = new ArrayList();
				foreach (BrandElement element in elements)
				{
					if (element.Type == BrandElement.ElementType.ColorScheme)
					{
						// When the language has no localized value, the default is used, which
						// keeps one entry per color-scheme element; order follows Hashtable
						// enumeration, not insertion.
						if (element.LocalizedElements.ContainsKey(languageCode))
							list.Add(element.LocalizedElements[languageCode]);
						else
							list.Add(element.DefaultElement);
					}
				}
				return list.ToArray(typeof(ColorScheme)) as ColorScheme[];
			}
			else
				throw new InvalidOperationException("GetColorSchemes cannot be called before the AppBrand has been initialized.");
		}
		/// <summary>
		/// Null until Initialize succeeds; shared by every caller in the process.
		/// </summary>
		static private Brand brand;
	}
}
