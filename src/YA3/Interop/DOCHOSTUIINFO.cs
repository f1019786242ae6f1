using System;
using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// What the host tells the browser control about its UI; dwFlags holds DOCHOSTUIFLAG values
	/// (mshtmhst.h).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DOCHOSTUIINFO
	{
		public int cbSize;
		public int dwFlags;
		public int dwDoubleClick;
		public IntPtr pchHostCss;
		public IntPtr pchHostNS;
	}
}
