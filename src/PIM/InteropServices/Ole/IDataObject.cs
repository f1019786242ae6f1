/*
 * OLE data-object binding in vtable order; methods without PreserveSig return their out value and
 * raise failed HRESULTs as exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Encapsulates an OLE data object.
	/// </summary>
	[ComImport, Guid("0000010e-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDataObject
	{
		STGMEDIUM GetData(ref FORMATETC pformatetcIn);
		void GetDataHere(ref FORMATETC pformatetcIn, ref STGMEDIUM pmedium);
		/// <summary>
		/// QueryGetData keeps its HRESULT, so callers can test a format without catching
		/// exceptions.
		/// </summary>
		[PreserveSig]
		int QueryGetData(ref FORMATETC pformatetcIn);
		FORMATETC GetCanonicalFormatEtc(ref FORMATETC pformatetcIn);
		void SetData(ref FORMATETC pformatetcIn, ref STGMEDIUM pmedium, bool fRelease);
		IEnumFORMATETC EnumFormatEtc(DataDirection dwDirection);
	}
}
