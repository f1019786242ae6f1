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
