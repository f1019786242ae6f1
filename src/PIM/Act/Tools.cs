using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Helpers shared by the ACT! items: their IDs, starting ACT! and asking its plug-in to show
	/// an item.
	/// </summary>
	class Tools
	{
		private const string ACT_KEY = "SOFTWARE\\ACT\\Install";
		private const int WM_COPYDATA = 0x004A;

		/// <summary>
		/// Length of "pim://act/", the part of an item ID before the ACT! GUID.
		/// </summary>
		public static readonly int IDPrefixLength = PIMID.BuildID(Constants.SourceName, string.Empty).Length;

		private Tools()
		{
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct COPYDATASTRUCT
		{
			public int dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[DllImport("user32.dll", EntryPoint="FindWindow")]
		private static extern IntPtr FindWindow(string className, string title);

		[DllImport("user32.dll", EntryPoint="SendMessage")]
		private static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

		/// <summary>
		/// Starts ACT! unless its plug-in window is already there, and waits up to 30 seconds for
		/// the plug-in to come up.
		/// </summary>
		public static void LaunchAct()
		{
			if (FindWindow(null, Constants.PluginChannelName) != IntPtr.Zero)
				return;

			RegistryKey key = Registry.LocalMachine.OpenSubKey(ACT_KEY);
			if (key == null)
				return;
			string path;
			try
			{
				object value = key.GetValue("InstallPath");
				path = (value == null) ? string.Empty : value.ToString();
			}
			finally
			{
				key.Close();
			}
			if (path.Length == 0)
				return;

			for (int ver = 10; ver > 6; ver--)
			{
				string exe = Path.Combine(path, "act" + ver + ".exe");
				if (File.Exists(exe))
				{
					Process.Start(exe);
					for (int i = 0; i < 60 && FindWindow(null, Constants.PluginChannelName) == IntPtr.Zero; i++)
						Thread.Sleep(500);
					return;
				}
			}
		}

		/// <summary>
		/// Asks the plug-in to open the contact or activity with the given ACT! ID; the window
		/// kind is the message id. Returns false when the plug-in is not running.
		/// </summary>
		public static bool ShowItem(int window, string id)
		{
			IntPtr hWnd = FindWindow(null, Constants.PluginChannelName);
			if (hWnd == IntPtr.Zero)
				return false;

			byte[] data = System.Text.Encoding.ASCII.GetBytes(id);
			COPYDATASTRUCT cds;
			cds.dwData = window;
			cds.cbData = data.Length;
			cds.lpData = Marshal.AllocHGlobal(data.Length);
			try
			{
				Marshal.Copy(data, 0, cds.lpData, data.Length);
				SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
			}
			finally
			{
				Marshal.FreeHGlobal(cds.lpData);
			}
			return true;
		}

		/// <summary>
		/// Plain text of an RTF text; text that is not RTF is returned as it is.
		/// </summary>
		public static string RtfToText(string rtf)
		{
			if (rtf == null || !rtf.StartsWith("{\\rtf"))
				return (rtf == null) ? string.Empty : rtf;

			using (RichTextBox box = new RichTextBox())
			{
				try
				{
					box.Rtf = rtf;
					return box.Text;
				}
				catch (ArgumentException)
				{
					return rtf;
				}
			}
		}
	}
}
