using System;
using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// MSG: a window message as the browser control hands it over (winuser.h).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class COMMSG
	{
		public IntPtr hwnd;
		public int message;
		public IntPtr wParam;
		public IntPtr lParam;
		public int time;
		public int pt_x;
		public int pt_y;
	}
}
