#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// SP_DEVICE_INTERFACE_DATA from setupapi.h: one device interface of a device information
	/// set. cbSize must hold the size of the structure before the call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SP_DEVICE_INTERFACE_DATA
	{
		public int cbSize;
		public Guid InterfaceClassGuid;
		public int Flags;
		public IntPtr Reserved;
	}
}
