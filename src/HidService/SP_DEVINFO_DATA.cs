#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// SP_DEVINFO_DATA from setupapi.h: one device of a device information set.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class SP_DEVINFO_DATA
	{
		public int cbSize;
		public Guid ClassGuid;
		public int DevInst;
		public IntPtr Reserved;
	}
}
