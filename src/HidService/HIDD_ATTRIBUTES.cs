#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// HIDD_ATTRIBUTES from hidsdi.h: vendor id, product id and version of a device.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class HIDD_ATTRIBUTES
	{
		public int Size;
		public ushort VendorID;
		public ushort ProductID;
		public ushort VersionNumber;

		/// <summary>
		/// Size is set to the size of the structure, as HidD_GetAttributes expects.
		/// </summary>
		public HIDD_ATTRIBUTES()
		{
			Size = Marshal.SizeOf(typeof(HIDD_ATTRIBUTES));
		}
	}
}
