using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SyriFen.PIM.InteropServices.Ole;

namespace SyriFen.PIM.InteropServices
{
	/// <summary>
	/// The contents of the "Object Descriptor" clipboard format: an OBJECTDESCRIPTOR followed by
	/// the strings its offsets point at.
	/// </summary>
	public class ObjectDescriptor
	{
		private readonly string typeName;

		public ObjectDescriptor(Stream stream)
		{
			byte[] data = new byte[stream.Length - stream.Position];
			int read = 0;
			while (read < data.Length)
			{
				int n = stream.Read(data, read, data.Length - read);
				if (n <= 0)
					break;
				read += n;
			}

			if (read < Marshal.SizeOf(typeof(OBJECTDESCRIPTOR)))
				throw new COMException("The object descriptor is too short.", OleTools.DV_E_FORMATETC);

			OBJECTDESCRIPTOR descriptor;
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				descriptor = (OBJECTDESCRIPTOR)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(OBJECTDESCRIPTOR));
			}
			finally
			{
				handle.Free();
			}

			typeName = GetString(data, read, descriptor.TypeNameOffset);
		}

		/// <summary>
		/// The full user type name of the object, or an empty string when the descriptor has none.
		/// </summary>
		public string TypeName
		{
			get { return typeName; }
		}

		/// <summary>
		/// The null-terminated Unicode string at offset; 0 means none.
		/// </summary>
		private static string GetString(byte[] data, int length, int offset)
		{
			if (offset <= 0 || offset >= length)
				return string.Empty;
			int end = offset;
			while (end + 1 < length && (data[end] != 0 || data[end + 1] != 0))
				end += 2;
			return Encoding.Unicode.GetString(data, offset, end - offset);
		}
	}
}
