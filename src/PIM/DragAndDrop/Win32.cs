/*
 * Declares the user32 calls the drag sources use to find other applications' windows and send them
 * commands, plus the Windows message ids they need.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// This class contains Win32 PInvoke Wrappers
	/// </summary>
	internal class Win32
	{
		#region Private Constructors
		// no public constructors
		private Win32()
		{
		}
		#endregion
		#region Win32 Constants

		public enum Msg : int
		{
			WM_COMMAND = 0x111,
			WM_USER = 0x0400,
			WM_NCHITTEST = 0x0084
		}
		#endregion
		#region PInvoke

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string _ClassName, string _WindowName);

		/// <summary>
		/// A zero parent searches top-level windows, which is how LotusNotesDragSource finds the
		/// "NOTES" window.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindowEx(IntPtr parent, 
			IntPtr child, string className, string windowName);
		
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetDlgItem(IntPtr hwnd, int itemNum);
		
		/// <summary>
		/// PostMessage queues the message and returns at once, whereas SendMessage waits until the
		/// target window has handled it.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool PostMessage(IntPtr hwnd, int message, int wParam, int lParam);
		
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool SendMessage(IntPtr hwnd, int message, int wParam, int lParam);
		#endregion
	}
}
