/*
 * Stores branding values in a two-level table: the key, then the language code, with the empty
 * language code holding the default. SetElement creates the inner table and a matching Attributes
 * entry on first use. GetElement returns the exact language value or falls back to the default.
 * GetAllElements flattens the tables into BrandElement objects whose Type is inferred from the
 * default value. Clone copies both tables and clones any ICloneable values, and custom
 * serialization stores only the two tables.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;

namespace SyriFen.Branding
{
	[Serializable]
	public class Brand : ICloneable, ISerializable
	{
		/// <summary>
		/// Maps each key to a Hashtable of language code to value, where "" holds the default.
		/// </summary>
		private Hashtable elements;
		/// <summary>
		/// Maps each key to its Attributes; GetElementAttributes adds entries on demand, so this
		/// can hold keys that elements lacks.
		/// </summary>
		private Hashtable attributes;

		public Brand()
		{
			elements = new Hashtable();
			attributes = new Hashtable();
		}

		private void AddElementsToBrandElementList(Hashtable itemTable, ArrayList elementList)
		{
			BrandElement newElement;

			foreach (string key in itemTable.Keys)
			{
				newElement = new BrandElement(key);

				Hashtable languageTable = itemTable[key] as Hashtable;

				foreach (string language in languageTable.Keys)
				{
					// Example: CompanyName with {"": "X", "de": "Y"} gives DefaultElement "X" and
					// one localized entry under "de".
					if (language.Length == 0)
						newElement.DefaultElement = languageTable[language];
					else
						newElement.LocalizedElements.Add(language, languageTable[language]);
				}

				// Type depends only on the default, so a key with only localized values has a null
				// default and becomes Object. Byte arrays and FileElement both map to File.
				if (newElement.DefaultElement is string)
					newElement.Type = BrandElement.ElementType.String;
				else if (newElement.DefaultElement is Image)
					newElement.Type = BrandElement.ElementType.Image;
				else if (newElement.DefaultElement is ColorScheme)
					newElement.Type = BrandElement.ElementType.ColorScheme;
				else if (newElement.DefaultElement is byte[])
					newElement.Type = BrandElement.ElementType.File;
				else if (newElement.DefaultElement is FileElement)
					newElement.Type = BrandElement.ElementType.File;
				else if (newElement.DefaultElement is Color)
					newElement.Type = BrandElement.ElementType.Color;
				else
					newElement.Type = BrandElement.ElementType.Object;

				// GetElementAttributes stores a new Attributes for a key that has none, so listing
				// elements can add entries to attributes.
				newElement.Attributes = GetElementAttributes(key);

				elementList.Add(newElement);
			}
		}

		private void RemoveFromHashtable(string key)
		{
			if (elements.ContainsKey(key))
				elements.Remove(key);
			if (attributes.ContainsKey(key))
				attributes.Remove(key);
		}

		/// <summary>
		/// Removing "" drops the default fallback; the key stays even when its inner table becomes
		/// empty, so GetKeys still lists it.
		/// </summary>
		private void RemoveFromHashtable(string key, string languageCode)
		{
			if (elements.ContainsKey(key))
			{
				Hashtable languageTable = elements[key] as Hashtable;
				if (languageTable.Contains(languageCode))
					languageTable.Remove(languageCode);
			}
		}

		/// <summary>
		/// With {"": a, "fr": b}, "fr" returns b, "de" falls back to a, and an unknown key returns
		/// null, as does a known key with neither language.
		/// </summary>
		private object RetreiveFromHashtable(string key, string languageCode)
		{
			if (elements.ContainsKey(key))
			{
				Hashtable languageTable = elements[key] as Hashtable;

				if (languageTable.Contains(languageCode))
				{
					return languageTable[languageCode];
				}
				else if (languageTable.Contains(""))
				{
					return languageTable[""];
				}
			}

			return null;
		}

		private void StoreInHashtable(string key, string languageCode, object brandItem)
		{
			if (elements.ContainsKey(key))
			{
				Hashtable table = elements[key] as Hashtable;
				// An existing value for the same language is overwritten.
				table[languageCode] = brandItem;
			}
			else
			{
				Hashtable table = new Hashtable();
				table[languageCode] = brandItem;

				elements.Add(key, table);
				// Attributes created earlier by GetElementAttributes or carried over by a rename
				// are kept.
				if (!attributes.ContainsKey(key))
					attributes.Add(key, new Attributes());
			}
		}

		public Attributes GetElementAttributes(string key)
		{
			if (attributes.ContainsKey(key))
				return attributes[key] as Attributes;
			else
			{
				Attributes atts = new Attributes();
				attributes[key] = atts;
				return atts;
			}
		}

		public virtual BrandElement[] GetAllElements()
		{
			ArrayList elementList = new ArrayList(elements.Count);

			AddElementsToBrandElementList(elements, elementList);

			return elementList.ToArray(typeof(BrandElement)) as BrandElement[];
		}

		public virtual object GetElement(string key, string languageCode)
		{
			return RetreiveFromHashtable(key, languageCode);
		}

		/// <summary>
		/// Order follows Hashtable enumeration and includes "" when a default is set.
		/// </summary>
		public virtual string[] GetElementLanguages(string key)
		{
			string[] languages;

			if (elements.ContainsKey(key))
			{
				Hashtable languageTable = elements[key] as Hashtable;
				languages = new string[languageTable.Keys.Count];
				int i = 0;
				foreach (string language in languageTable.Keys)
				{
					languages[i] = language;
					i++;
				}
			}
			else
			{
				languages = new string[0];
			}

			return languages;
		}

		public virtual string[] GetKeys()
		{
			string[] keys = new string[elements.Keys.Count];
			elements.Keys.CopyTo(keys, 0);
			return keys;
		}

		public virtual void RemoveElement(string key)
		{
			this.RemoveFromHashtable(key);
		}

		public virtual void RemoveElement(string key, string languageCode)
		{
			this.RemoveFromHashtable(key, languageCode);
		}

		public virtual void RenameElement(string key, string newKey)
		{
			if (elements.ContainsKey(key))
			{
				// Renaming a key to itself just re-adds it; only a different existing key throws.
				// An unknown key is ignored.
				if (key != newKey && elements.ContainsKey(newKey))
					throw new ArgumentException("An element with the same key already exists.", "newKey");
				object oldElements = elements[key];
				elements.Remove(key);
				elements.Add(newKey, oldElements);

				// The Hashtable indexer yields null for a missing key, so a key without attributes
				// leaves none under newKey.
				object oldAttributes = attributes[key];
				attributes.Remove(key);
				if (oldAttributes != null)
					attributes[newKey] = oldAttributes;
			}
		}

		public virtual void SetElement(string key, string languageCode, object element)
		{
			this.StoreInHashtable(key,languageCode,element);
		}

		public object Clone()
		{
			Brand myClone = new Brand();

			//copy elements
			foreach (string key in elements.Keys)
			{
				Hashtable languageTable = elements[key] as Hashtable;
				Hashtable clonedLanguageTable = new Hashtable();

				foreach (string language in languageTable.Keys)
				{
					object originalElement = languageTable[language];
					// Values that are not ICloneable, such as strings or boxed Colors, are shared
					// with the clone by reference.
					if (originalElement is ICloneable)
						clonedLanguageTable[language] = ((ICloneable)originalElement).Clone();
					else
						clonedLanguageTable[language] = originalElement;
				}
				myClone.elements[key] = clonedLanguageTable;
			}

			//copy attributes
			foreach (string key in attributes.Keys)
			{
				// The cast requires every attributes value to implement ICloneable, which
				// Attributes does.
				myClone.attributes[key] = ((ICloneable)attributes[key]).Clone();
			}

			return myClone;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("elements", elements);
			info.AddValue("attributes", attributes);
		}

		/// <summary>
		/// A missing entry in the serialized data yields an empty table instead of failing the
		/// load.
		/// </summary>
		protected Brand(SerializationInfo info, StreamingContext context)
		{
			try
			{
				elements = (Hashtable) info.GetValue("elements", typeof(Hashtable));
			}
			catch (SerializationException)
			{
				elements = new Hashtable();
			}

			try
			{
				attributes = (Hashtable) info.GetValue("attributes", typeof(Hashtable));
			}
			catch (SerializationException)
			{
				attributes = new Hashtable();
			}
		}
	}
}
