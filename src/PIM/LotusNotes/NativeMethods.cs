/*
 * Declares two user32 functions for finding a window by class or title and sending it a message;
 * CharSet.Auto picks the ANSI or Unicode entry point.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.PIM.LotusNotes
{
	internal class NativeMethods
	{
		[DllImport( "user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr FindWindowEx( IntPtr parent, IntPtr child, string className, string windowName );
		
		[DllImport( "user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage( IntPtr hWnd, int message, int wParam, int lParam );
	} 
}
