using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;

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
						SurrogateSelector selector = new SurrogateSelector();
						selector.AddSurrogate(typeof(DateTime), formatter.Context, new DateTimeSurrogate());
						formatter.SurrogateSelector = selector;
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
