using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Enumerates the formats an OLE data object offers; slot order follows the COM interface.
	/// </summary>
	[ComImport, Guid("00000103-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumFORMATETC
	{
		[PreserveSig]
		int Next(int celt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] FORMATETC[] rgelt, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] int[] pceltFetched);
		[PreserveSig]
		int Skip(int celt);
		[PreserveSig]
		int Reset();
		IEnumFORMATETC Clone();
	}
}
