using System;
using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// OLEINPLACEFRAMEINFO: the frame and accelerators of an in-place container (oleidl.h).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class tagOIFI
	{
		public int cb;
		public int fMDIApp;
		public IntPtr hwndFrame;
		public IntPtr hAccel;
		public int cAccelEntries;
	}
}
