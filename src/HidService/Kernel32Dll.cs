/*
 * Declares the kernel32 file calls used to open, write to and close HID device handles.
 */
#region Using Directives

using System;
using System.IO;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

#endregion

namespace SyriFen.HidService
{
	/// <summary>
	/// Native declarations from kernel32.dll.
	/// </summary>
	internal class Kernel32Dll
	{
		/// <summary>
		/// HidOpenFile calls this twice: once with attr 0 for the blocking handle, and once with
		/// FILE_FLAG_OVERLAPPED for the async stream. It treats INVALID_HANDLE_VALUE as failure.
		/// </summary>
		[DllImport("KERNEL32.DLL")]
		public static extern IntPtr CreateFile(
			string name,
			FileAccess access, 
			FileShare sharing, 
			uint secattr, 
			FileMode mode, 
			uint attr, 
			IntPtr template);
   
		[DllImport("KERNEL32.DLL")]
		public static extern bool CloseHandle(IntPtr handle);


		[DllImport("KERNEL32.DLL")]
		public static extern bool ReadFile(
			IntPtr handle, 
			byte[] buf, 
			uint len, 
			ref uint wlen,
			IntPtr overlapped);
   
		/// <summary>
		/// HidWrite passes IntPtr.Zero as overlapped on the blocking handle.
		/// </summary>
		[DllImport("KERNEL32.DLL")]
		public static extern bool WriteFile(
			IntPtr handle, 
			byte[] buf, 
			uint len, 
			ref uint wlen,
			IntPtr overlapped);
   
		[DllImport("KERNEL32.DLL")]
		public static extern uint GetLastError();
	}
}
