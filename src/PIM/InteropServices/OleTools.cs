using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyriFen.PIM.InteropServices
{
	/// <summary>
	/// Reads the OLE formats of a dropped data object.
	/// </summary>
	public class OleTools
	{
		/// <summary>
		/// HRESULT of a data object that does not offer the requested format.
		/// </summary>
		internal const int DV_E_FORMATETC = unchecked((int)0x80040064);

		private const string ObjectDescriptorFormat = "Object Descriptor";

		private OleTools()
		{
		}

		/// <summary>
		/// The data of the format as a stream (an HGLOBAL or IStream medium), or null when the
		/// data object does not offer it.
		/// </summary>
		public static Stream GetStreamData(IDataObject dobj, string format)
		{
			if (dobj == null)
				throw new ArgumentNullException("dobj");
			if (!dobj.GetDataPresent(format))
				return null;
			return dobj.GetData(format) as Stream;
		}

		/// <summary>
		/// The object descriptor of the data object; throws a COMException when it has none.
		/// </summary>
		public static ObjectDescriptor GetObjectDescriptor(IDataObject dobj)
		{
			Stream stream = GetStreamData(dobj, ObjectDescriptorFormat);
			if (stream == null)
				throw new COMException("The data object has no object descriptor.", DV_E_FORMATETC);
			return new ObjectDescriptor(stream);
		}
	}
}
