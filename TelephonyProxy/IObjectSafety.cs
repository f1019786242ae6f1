/*
 * Declares the COM IObjectSafety interface under its fixed IID. PreserveSig makes both methods
 * return their HRESULT as an int instead of raising exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TelephonyProxy
{
	[ComImport]
	[Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IObjectSafety
    {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)] ref int pdwSupportedOptions, [MarshalAs(UnmanagedType.U4)] ref int pdwEnabledOptions);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)] int dwOptionSetMask, [MarshalAs(UnmanagedType.U4)] int dwEnabledOptions);
    }
}
