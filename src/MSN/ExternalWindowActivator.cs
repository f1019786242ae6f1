using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SyriFen.MSN
{
	/// <summary>
	/// Brings to the front a window another program opens. Created before the call that opens the
	/// window, it notes the top-level windows of the class that exist already; Activate then
	/// brings forward the first new one. Windows of the ignored process (e.g. OUTLOOK) are
	/// never picked.
	/// </summary>
	internal class ExternalWindowActivator
	{
		private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		[DllImport("user32.dll")]
		private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

		[DllImport("user32.dll")]
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);

		[DllImport("user32.dll")]
		private static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		private readonly string windowClass;
		private readonly string ignoredProcess;
		private readonly ArrayList existingWindows;

		public ExternalWindowActivator(string windowClass, string ignoredProcess)
		{
			this.windowClass = windowClass;
			this.ignoredProcess = ignoredProcess;
			this.existingWindows = FindWindows();
		}

		/// <summary>
		/// Waits up to two seconds for the new window; if none appears nothing is changed.
		/// </summary>
		public void Activate()
		{
			for (int tries = 0; tries < 20; tries++)
			{
				foreach (IntPtr hWnd in FindWindows())
				{
					if (!existingWindows.Contains(hWnd))
					{
						SetForegroundWindow(hWnd);
						return;
					}
				}
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// The visible top-level windows of the class, but those of the ignored process. Where
		/// there is no user32 (not Windows) there are none.
		/// </summary>
		private ArrayList FindWindows()
		{
			ArrayList windows = new ArrayList();
			try
			{
				EnumWindows(delegate(IntPtr hWnd, IntPtr lParam)
				{
					StringBuilder className = new StringBuilder(256);
					GetClassName(hWnd, className, className.Capacity);
					if (className.ToString() == windowClass && IsWindowVisible(hWnd) && !IsOfIgnoredProcess(hWnd))
					{
						windows.Add(hWnd);
					}
					return true;
				}, IntPtr.Zero);
			}
			catch (DllNotFoundException)
			{
			}
			return windows;
		}

		private bool IsOfIgnoredProcess(IntPtr hWnd)
		{
			int processId;
			GetWindowThreadProcessId(hWnd, out processId);
			try
			{
				return string.Compare(Process.GetProcessById(processId).ProcessName, ignoredProcess, true) == 0;
			}
			catch (ArgumentException)
			{
				// The process has ended.
				return false;
			}
		}
	}
}
