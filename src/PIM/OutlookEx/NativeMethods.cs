namespace SyriFen.PIM.OutlookEx
{
	using System;
	using System.Runtime.InteropServices;

	sealed class NativeMethods
	{
		private NativeMethods() {}

		[DllImport("ole32.dll")]
		public static extern uint CoInitializeEx(IntPtr lpReserved, uint dwFlags);

		[DllImport("ole32.dll")]
		public static extern void CoUninitialize();

		// In order to force MAPI to use the correct mode (by calling CoInitialize),
		// we only need to call CoInitalizeEx the CoUnititialize without changing any other state
		// MS doc: http://support.microsoft.com/kb/274513/en-us

		public static void CoSwitch()
		{
			// 2 is COINIT_APARTMENTTHREADED; the return value is ignored and CoUninitialize always
			// follows, leaving the apartment count unchanged.
			CoInitializeEx(IntPtr.Zero, 2u);
			CoUninitialize();
		}
	}
}
