using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SyriFen.Networking;

namespace SyriFen.Library
{
	/// <summary>
	/// Windows helpers: user data directories, window and message calls.
	/// </summary>
	public sealed class Win32Utility
	{
		#region Constants

		public const int WM_COPYDATA = 0x004A;
		public const int WM_SETICON = 0x0080;
		public const int ICON_BIG = 1;
		public const int GWL_HWNDPARENT = -8;
		public const int HWND_TOPMOST = -1;
		public const int HWND_NOTOPMOST = -2;
		public const uint SWP_NOSIZE = 0x0001;
		public const uint SWP_NOMOVE = 0x0002;
		public const uint SWP_NOACTIVATE = 0x0010;
		public const int SB_THUMBPOSITION = 4;

		private const int SW_RESTORE = 9;

		#endregion

		#region Structures

		/// <summary>
		/// The Win32 COPYDATASTRUCT sent with WM_COPYDATA, laid out as every receiver of the project
		/// reads it (a 32-bit dwData).
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public int dwData;
			public int cbData;
			public IntPtr lpData;

			public COPYDATASTRUCT(int data, int size, IntPtr buffer)
			{
				dwData = data;
				cbData = size;
				lpData = buffer;
			}
		}

		/// <summary>
		/// The Win32 FLASHWINFO passed to FlashWindowEx.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FlashWInfo
		{
			public int cbSize;
			public int hWnd;
			public int dwFlags;
			public int uCount;
			public int dwTimeout;
		}

		/// <summary>
		/// A window's edges: x and y are the left and top.
		/// </summary>
		public struct ManagedRect
		{
			public int x;
			public int y;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// Where a window stands when it is neither minimized nor maximized.
		/// </summary>
		public class ManagedWindowPlacement
		{
			public ManagedRect normalPosition;
		}

		#endregion

		#region API Routines

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, string lParam);

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll")]
		public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

		[DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int index);

		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

		[DllImport("user32.dll")]
		public static extern IntPtr GetActiveWindow();

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool FlashWindowEx(ref FlashWInfo info);

		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool MessageBeep(uint type);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr ShellExecute(IntPtr hWnd, string operation, string file, string parameters, string directory, int showCmd);

		#endregion

		private Win32Utility()
		{
		}

		/// <summary>
		/// The program's directory in the roaming application data of the user
		/// (Application Data\company\product), created when missing.
		/// </summary>
		public static string RoamableUserDataDirectory
		{
			get
			{
				string path = Path.Combine(
					System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
					Path.Combine(System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName));
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		/// <summary>
		/// Milliseconds since the system started, wrapping after 49.7 days as GetTickCount does.
		/// </summary>
		public static uint GetTickCount()
		{
			return unchecked((uint) System.Environment.TickCount);
		}

		/// <summary>
		/// True when one of the mouse buttons is held down.
		/// </summary>
		public static bool MouseButtonIsDown()
		{
			return Control.MouseButtons != MouseButtons.None;
		}

		/// <summary>
		/// True when the host answers an ICMP echo.
		/// </summary>
		public static bool PingHost(string host)
		{
			try
			{
				using (Ping ping = new Ping())
				{
					return ping.Send(host).Status == IPStatus.Success;
				}
			}
			catch (PingException)
			{
				return false;
			}
		}

		/// <summary>
		/// Fills the placement with the normal (restored) bounds of one of this program's windows.
		/// </summary>
		public static bool GetWindowPlacement(uint hWnd, ManagedWindowPlacement placement)
		{
			Control control = Control.FromHandle(new IntPtr((int) hWnd));
			if (control == null)
			{
				return false;
			}
			Form form = control as Form;
			Rectangle bounds = (form != null && form.WindowState != FormWindowState.Normal) ? form.RestoreBounds : control.Bounds;
			placement.normalPosition.x = bounds.Left;
			placement.normalPosition.y = bounds.Top;
			placement.normalPosition.right = bounds.Right;
			placement.normalPosition.bottom = bounds.Bottom;
			return true;
		}

		/// <summary>
		/// Restores and activates the top-level window with the given title; false when there is none.
		/// </summary>
		public static bool BringToFront(string windowTitle)
		{
			IntPtr hWnd = FindWindow(null, windowTitle);
			if (hWnd == IntPtr.Zero)
			{
				return false;
			}
			ShowWindow(hWnd, SW_RESTORE);
			return SetForegroundWindow(hWnd);
		}

		/// <summary>
		/// Puts the window above all others without taking the focus from the active application.
		/// Where user32 is missing, the window is made TopMost through Windows Forms.
		/// </summary>
		public static void BringToFrontWithoutFocus(IntPtr hWnd)
		{
			try
			{
				SetWindowPos(hWnd, new IntPtr(HWND_TOPMOST), 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
			}
			catch (DllNotFoundException)
			{
				MakeTopMost(hWnd);
			}
			catch (EntryPointNotFoundException)
			{
				MakeTopMost(hWnd);
			}
		}

		private static void MakeTopMost(IntPtr hWnd)
		{
			Form form = Control.FromHandle(hWnd) as Form;
			if (form != null)
			{
				form.TopMost = true;
			}
		}

		/// <summary>
		/// One entry per network adapter with an IPv4 address ("0.0.0.0" when it has none), its
		/// gateway, description and MAC (lower-case hex, no separators). The loopback is left out.
		/// </summary>
		public static ArrayList GetAdapterProperties()
		{
			ArrayList adapters = new ArrayList();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
				{
					continue;
				}
				IPInterfaceProperties ipProperties = nic.GetIPProperties();
				AdapterProperties properties = new AdapterProperties();
				properties.Description = nic.Description;
				properties.Mac = nic.GetPhysicalAddress().ToString().ToLowerInvariant();
				properties.IP = "0.0.0.0";
				foreach (UnicastIPAddressInformation address in ipProperties.UnicastAddresses)
				{
					if (address.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						properties.IP = address.Address.ToString();
						break;
					}
				}
				properties.IPGateway = "0.0.0.0";
				foreach (GatewayIPAddressInformation gateway in ipProperties.GatewayAddresses)
				{
					if (gateway.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						properties.IPGateway = gateway.Address.ToString();
						break;
					}
				}
				adapters.Add(properties);
			}
			return adapters;
		}

		/// <summary>
		/// An adapter is connected when it holds an IP address.
		/// </summary>
		public static bool IsAdapterConnected(AdapterProperties adapter)
		{
			return adapter != null && adapter.IP != null && adapter.IP.Length > 0 && adapter.IP != "0.0.0.0";
		}
	}
}
