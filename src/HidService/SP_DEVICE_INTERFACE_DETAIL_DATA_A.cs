#region Using Directives

using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// SP_DEVICE_INTERFACE_DETAIL_DATA_A from setupapi.h: the path of a device interface, in ANSI.
	/// cbSize must hold the size of the fixed part of the native structure (5 bytes on 32-bit
	/// Windows, 8 on 64-bit), not the size of this one.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct SP_DEVICE_INTERFACE_DETAIL_DATA_A
	{
		public int cbSize;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public string DevicePath;
	}
}
