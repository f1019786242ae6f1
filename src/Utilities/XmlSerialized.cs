/*
 * Round-trips objects through XML with XmlSerializer. The static FromXmlString builds a serializer
 * for the requested type and insists that exactly that type comes back. The static ToXmlString
 * serializes any object by its runtime type, and the instance ToXmlString lets a subclass
 * serialize itself.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SyriFen.Utilities;

namespace SyriFen.Utilities {
	/// <summary>
	/// Base class that implements XML serialization helpers
	/// </summary>
	public abstract class XmlSerialized {

		/// <summary>
		/// Constructs an <see cref="XmlSerialized"/> object
		/// </summary>
		protected XmlSerialized() {}

		/// <summary>
		/// Create an instance from an xml string
		/// </summary>
		/// <param name="xml">The xml string</param>
		/// <param name="type">Type of the object</param>
		/// <returns>A reference to new instance</returns>
		public static object FromXmlString(string xml, Type type) {
		
			if(xml == null) {
				throw new ArgumentNullException("xml");
			}
		
			if(type == null) {
				throw new ArgumentNullException("type");
			}
			
			StringReader reader = new StringReader(xml);
			// A new serializer is built on every call for the given type.
			XmlSerializer s = new XmlSerializer(type);
			 
			object result = s.Deserialize(reader);

			// The comparison is exact, so a result of a class derived from type is rejected with
			// an ArgumentException whose message comes from a resource string.
			if(result.GetType() != type) {
				throw new ArgumentException(
					String.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					ResourceHelper.GetString("ArgumentException.UnexpectedType"), 
					   type.ToString(), result.GetType().ToString()));
			}
			return result;
		}

		public static string ToXmlString(object source) {
			if(source == null) {
				throw new ArgumentNullException("source");
			}

			StringBuilder sb = new StringBuilder();
			StringWriter writer = new StringWriter(sb, System.Globalization.CultureInfo.InvariantCulture);
			// The runtime type is used, so a subclass instance is written with its own public
			// members, not just those of the declared type.
			XmlSerializer s = new XmlSerializer(source.GetType());
			s.Serialize(writer, source);
			return sb.ToString();
			 
		}

        /// <summary>
		/// Converts this instance to its equivelent xml representation
		/// </summary>
        /// <returns>The xml string</returns>
		public string ToXmlString() {
			// Passing this means the derived class's runtime type decides the XML.
			return ToXmlString(this);
		}
	}
}
