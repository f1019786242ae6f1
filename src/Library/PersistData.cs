using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Xml;

using SyriFen.Utilities;

namespace SyriFen.Library
{
	/// <summary>
	/// Loads and saves objects as SOAP files.
	/// </summary>
	public sealed class PersistData
	{
		private PersistData()
		{
		}

		/// <summary>
		/// Mono's SOAP reader reads a DateTime value, then completes it as an ISerializable object
		/// with no data and throws; this keeps the value it read.
		/// </summary>
		private sealed class DateTimeSurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				return obj;
			}
		}

		/// <summary>
		/// Mono's SOAP reader leaves the references inside the KeyValuePair structs of a generic
		/// dictionary unresolved, so a dictionary whose keys or values are objects comes back with nulls:
		/// each pair is made anew from its key and value. It skips the text of an enum inside an
		/// ISerializable object's own data and hands back the enum's default: Load gives each such value
		/// an id, so the reader keeps its text, and the enum is parsed from it before the object's own
		/// constructor reads its data. The reader's object manager holds back each reference to an
		/// object whose surrogate may hand back another object until that object is complete, so a cycle
		/// of such objects (the nodes of an import tree and their locations) never completes: the
		/// surrogate of an ISerializable object, which keeps the object, is given as one for cycles.
		/// </summary>
		private sealed class PairAndEnumSurrogates : SurrogateSelector, ISerializationSurrogate
		{
			public override ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
			{
				ISerializationSurrogate surrogate = base.GetSurrogate(type, context, out selector);
				// A pair holding a struct, or an object of any type, is left to the reader, which reads
				// neither a struct nor a boxed value as the pair's own data. The framework's own types keep
				// no enums in their data.
				if (surrogate == null && (IsPair(type) && Array.TrueForAll(type.GetGenericArguments(), delegate(Type t) { return t.IsPrimitive || t.IsEnum || !t.IsValueType && t != typeof(object); })
					|| typeof(ISerializable).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly))
				{
					selector = this;
					surrogate = IsPair(type) ? this : FormatterServices.GetSurrogateForCyclicalReference(this);
				}
				return surrogate;
			}

			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				Type type = obj.GetType();
				if (IsPair(type))
				{
					Type[] types = type.GetGenericArguments();
					return Activator.CreateInstance(type, Value(info.GetValue("key", typeof(object)), types[0]), Value(info.GetValue("value", typeof(object)), types[1]));
				}
				SerializationInfo data = new SerializationInfo(type, new FormatterConverter());
				foreach (SerializationEntry entry in info)
				{
					data.AddValue(entry.Name, Value(entry.Value, entry.ObjectType), entry.ObjectType);
				}
				type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null).Invoke(obj, new object[] { data, context });
				return obj;
			}

			private static bool IsPair(Type type)
			{
				return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>);
			}

			/// <summary>
			/// The reader gives an enum or a number in a pair, and a marked enum, as its text.
			/// </summary>
			private static object Value(object value, Type type)
			{
				return type.IsEnum && value is string ? Enum.Parse(type, (string)value) : type.IsPrimitive ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture) : value;
			}
		}

		/// <summary>
		/// Tells whether the stream holds a SOAP envelope; reads from the current position.
		/// </summary>
		public static bool IsSoap(Stream stream)
		{
			byte[] buffer = new byte[256];
			int read = stream.Read(buffer, 0, buffer.Length);
			string start = Encoding.UTF8.GetString(buffer, 0, read);
			return start.IndexOf("<SOAP-ENV:Envelope") >= 0;
		}

		/// <summary>
		/// Returns null when the file is missing or cannot be read.
		/// </summary>
		public static object Load(string fileName)
		{
			return Load(fileName, null);
		}

		public static object Load(string fileName, SerializationBinder binder)
		{
			if (!File.Exists(fileName))
			{
				return null;
			}
			try
			{
				using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					SoapFormatter formatter = new SoapFormatter();
					if (binder != null)
					{
						formatter.Binder = binder;
					}
					if (Type.GetType("Mono.Runtime") != null)
					{
						SurrogateSelector selector = new PairAndEnumSurrogates();
						selector.AddSurrogate(typeof(DateTime), formatter.Context, new DateTimeSurrogate());
						formatter.SurrogateSelector = selector;
						// Marks the values typed as a CLR type that hold no elements, in an object's own
						// data (not in an array): the enums inside ISerializable objects.
						XmlDocument document = new XmlDocument();
						document.PreserveWhitespace = true;
						document.Load(stream);
						long id = 1L << 40;
						foreach (XmlElement value in document.SelectNodes("/*/*/*[local-name() != 'Array']/*[@*[local-name() = 'type'] and not(*) and text()]"))
						{
							if (value.GetNamespaceOfPrefix(value.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance").Split(':')[0]).StartsWith("http://schemas.microsoft.com/clr/"))
							{
								value.SetAttribute("id", "ref-" + id++);
							}
						}
						return formatter.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(document.OuterXml)));
					}
					return formatter.Deserialize(stream);
				}
			}
			catch
			{
				return null;
			}
		}

		public static void Save(string fileName, object data)
		{
			DataPersister.Save(fileName, data);
		}
	}
}
