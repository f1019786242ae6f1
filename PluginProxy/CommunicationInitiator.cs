using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PluginProxy
{
	/// <summary>
	/// Interface definition for CommunicationInitiator
	/// </summary>
	[Guid("D7D7FC67-4104-4cbc-9129-70742CB1A246")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ICommunicationInitiator
	{
		[ComVisible(true)]
		void Dial(string number);

		[ComVisible(true)]
		void InviteToWebCollab(string email);

		[ComVisible(true)]
		void InviteToVideoCollab(string email);

		[ComVisible(true)]
		void InviteToCustomCollab(string email);

		[ComVisible(true)]
		void LaunchYA();

		[ComVisible(true)]
		bool IsYARunning();
	}

	[ProgId("PluginProxy.CommunicationInitiator")]
	[Guid("9DD7B998-9FF4-4629-BC43-53DFBF901E66")]
	[ComVisible(true)]
	public class CommunicationInitiator : ICommunicationInitiator
	{
		/// <summary>
		/// These codes are sent as dwData and tell the receiver which action is requested.
		/// </summary>
		const int DIALNUMBER = 0;
		const int WEBCOLLAB = 100;
		const int VIDEOCOLLAB = 101;
		const int CUSTOMCOLLAB = 102;
		/// <summary>
		/// This is the caption of the receiving window, found with FindWindow.
		/// </summary>
		const string DESTINATION = "8629f55f-a454-443d-b4aa-b9e61dc31a8f";

		readonly WMCOPYDATA channel;

		public CommunicationInitiator()
		{
			// This caption is the name FindWindow looks up. The constructor ignores Initialize's
			// result.
			channel = new WMCOPYDATA("YA Invisible Window");
			channel.Initialize();
		}

		[DispId(1)]
		public void Dial(string number)
		{
			// ASCII encoding replaces every non-ASCII character with '?'. A null number throws
			// before anything is sent.
			byte[] msg = ASCIIEncoding.ASCII.GetBytes(number);
			channel.SendMessage(DIALNUMBER, ref msg, DESTINATION);
		}

		[DispId(2)]
		public void InviteToWebCollab(string email)
		{
			byte[] msg = ASCIIEncoding.ASCII.GetBytes(email);
			channel.SendMessage(WEBCOLLAB, ref msg, DESTINATION);
		}

		[DispId(3)]
		public void InviteToVideoCollab(string email)
		{
			byte[] msg = ASCIIEncoding.ASCII.GetBytes(email);
			channel.SendMessage(VIDEOCOLLAB, ref msg, DESTINATION);
		}

		[DispId(6)]
		public void InviteToCustomCollab(string email)
		{
			byte[] msg = ASCIIEncoding.ASCII.GetBytes(email);
			channel.SendMessage(CUSTOMCOLLAB, ref msg, DESTINATION);
		}

		[DispId(4)]
		public void LaunchYA()
		{
			//The application needs to be launched from the installation directory.
			RegistryKey subkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\SyriFen Software");
			if (subkey == null)
			{
				return;
			}

			object installPath = subkey.GetValue("Path");
			string path = installPath as string;
			// A missing value or a value that is not a string is treated the same as an empty one,
			// and nothing is started.
			if (String.IsNullOrEmpty(path))
			{
				return;
			}

			// For example, "C:\Prog" becomes "C:\Prog\Assemblies\ya.exe".
			path = Path.Combine(path, @"Assemblies\ya.exe");
			Process.Start(path);
		}

		[DispId(5)]
		public bool IsYARunning()
		{
			// The client runs while its receiving window is there, whatever its process is named.
			return !WMCOPYDATA.FormX.FindWindow(null, DESTINATION).Equals(IntPtr.Zero);
		}
	}

	class WMCOPYDATA
	{
		public delegate int EventHandler(object sender, IPCMessageEventArgs e);
		public event WMCOPYDATA.EventHandler MessageReceived;
		private readonly object syncobject = new object();
		private readonly AutoResetEvent windowCreatedSignal;
		private FormX fx;
		private readonly string name;

		bool initialized;
		private Thread tWindow;

		public WMCOPYDATA(string name)
		{
			this.name = name;
			windowCreatedSignal = new AutoResetEvent(false);
		}

		private bool Initialized
		{
			get
			{
				bool value;
				lock (syncobject)
				{
					value = initialized;
				}
				return value;
			}

			set
			{
				lock (syncobject)
				{
					initialized = value;
				}
			}
		}

		public bool Initialize()
		{
			//Already initialized
			if (Initialized)
			{
				return false;
			}

			// If a window with this caption already exists, no thread or window is created. fx
			// then stays null, and SendMessage returns -1.
			if (!FormX.FindWindow(null, name).Equals(IntPtr.Zero))
			{
				return false;
			}

			tWindow = new Thread(windowThread);
			tWindow.IsBackground = true;
			tWindow.Start();

			// Blocks until the window thread has assigned fx and created the handle, so
			// SendMessage never sees a half-built window once this returns.
			windowCreatedSignal.WaitOne();
			Initialized = true;

			return true;
		}

		public void Close()
		{
			if (!Initialized)
			{
				return;
			}

			IntPtr hwnd = FormX.FindWindow(null, name);
			// Don't send a close message if the window doesn't exist
			if (hwnd.Equals(IntPtr.Zero))
			{
				return;
			}
			FormX.PostMessage(hwnd, FormX.WM_CLOSE, 0, 0);

			if (tWindow != null)
			{
				tWindow.Join();
				tWindow = null;
			}

			Initialized = false;
		}

		/// <summary>
		/// Returns -1 on null or empty input or when there is no window. Otherwise it returns the
		/// receiver's reply.
		/// </summary>
		public int SendMessage(int messageID, ref byte[] messageData, string destWindowName)
		{
			if (fx == null)
			{
				return -1;
			}

			if (messageData == null)
			{
				return -1;
			}

			if (destWindowName == null)
			{
				return -1;
			}

			if (destWindowName.Length == 0)
			{
				return -1;
			}

			return fx.SendMessage(messageID, ref messageData, destWindowName);
		}

		public string WindowName
		{
			get
			{
				return name;
			}
		}

		void windowThread()
		{
			//If this is a singleton appliction, then there is no need
			//for a window caption. However, this implementation of WMCOPYDATA
			//allows multiple instances.
			CreateParams cp = new CreateParams();
			cp.Caption = name;
			fx = new FormX();
			fx.parent = this;
			// The handle is created on this thread, so its messages are delivered to this thread's
			// loop.
			fx.CreateHandle(cp);
			windowCreatedSignal.Set();
			// Runs a message loop on this thread so the hidden window can receive messages. The
			// thread is a background thread, so it does not keep the process alive.
			Application.Run();
		}

		internal void fire(int messageID, ref byte[] messageData)
		{
			if (MessageReceived != null)
			{
				MessageReceived(this, new IPCMessageEventArgs(messageID, ref messageData));
			}
		}

		internal static void ApplicationExitThread()
		{
			Application.ExitThread();
		}
		internal class FormX : NativeWindow
		{
			const int WCOPYDATA = 0x004A;
			public const int WM_CLOSE = 0x0010;
			internal WMCOPYDATA parent;

			[System.Runtime.InteropServices.DllImport("USER32.DLL", EntryPoint = "FindWindow")]
			public static extern IntPtr FindWindow(string classname, string title);
			[System.Runtime.InteropServices.DllImport("USER32.DLL", EntryPoint = "PostMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			public static extern bool PostMessage(IntPtr hwnd, int message, int wParam, int lParam);
			[System.Runtime.InteropServices.DllImport("USER32.DLL", EntryPoint = "SendMessage")]
			static extern int SendMessage(IntPtr hWnd, uint Msg, uint wParam, ref COPYDATASTRUCT lParam);

			[System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
			protected override void WndProc(ref Message m)
			{
				if (WCOPYDATA == m.Msg)
				{
					// lpData is only valid while this message is being handled, so the bytes are
					// copied into a managed array before the handler is raised.
					COPYDATASTRUCT copyData = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
					int messageId = copyData.dwData;
					byte[] messageData = new byte[copyData.cbData];
					Marshal.Copy(copyData.lpData, messageData, 0, copyData.cbData);
					parent.fire(messageId, ref messageData);
				}
				else if (WM_CLOSE == m.Msg)
				{
					// Ends the Application.Run loop on the window thread, which lets Close's Join
					// return.
					ApplicationExitThread();
				}

				base.WndProc(ref m);
			}

			public int SendMessage(int messageID, ref byte[] messageData, string destWindowName)
			{
				//Get handle to destination window
				IntPtr destHWND = FindWindow(null, destWindowName);
				// Returns -1 when no window with that caption exists, for example when the client
				// is not running.
				if (destHWND.Equals(IntPtr.Zero))
				{
					return -1;
				}

				COPYDATASTRUCT messageStruct = new COPYDATASTRUCT();
				messageStruct.dwData = messageID;
				// The bytes are copied into unmanaged memory because a managed array can move
				// during the call. A zero-length array still allocates and sends cbData = 0.
				IntPtr p = Marshal.AllocHGlobal(messageData.Length);
				Marshal.Copy(messageData, 0, p, messageData.Length);
				messageStruct.lpData = p;
				messageStruct.cbData = messageData.Length;

				// The sending window's handle goes in wParam, as WM_COPYDATA expects. SendMessage
				// blocks until the destination has handled the message, so the buffer stays valid
				// for the whole call.
				int rval = SendMessage(destHWND, WCOPYDATA, (uint)(int)Handle, ref messageStruct);

				// This runs only after SendMessage has returned, so the receiver has finished
				// reading the buffer before it is freed.
				Marshal.FreeHGlobal(p);

				return rval;
			}

			/// <summary>
			/// The structure passed by the WM_COPYDATA message
			/// </summary>
			public struct COPYDATASTRUCT
			{
				public int dwData;	//The message ID
				public int cbData;	//Size in bytes
				public IntPtr lpData;	//Pointer to a buffer that contains data to be transferred
			}
		}
	}

	/// <summary> 
	/// Inter Process Communication Message Event Args. Provides the message and data necessary to interpret
	/// and respond to interprocess communication messages across instances of applications.
	/// </summary> 
	internal class IPCMessageEventArgs
		: EventArgs
	{
		readonly byte[] message;
		readonly int messageID;

		public IPCMessageEventArgs(int messageID, ref byte[] msg)
		{
			this.messageID = messageID;
			message = msg;
		}

		/// <summary> 
		/// Message data. These bytes are passed along interprocess communication barriers using the 
		/// WM_COPYDATA message from the Microsoft Windows NT &#174; operating system
		/// </summary> 
		public byte[] MessageData
		{
			get
			{
				return message;
			}
		}

		/// <summary> 
		/// Message ID. Identifies the kind of inter process communication message.
		/// </summary>
		public int MessageID
		{
			get
			{
				return messageID;
			}
		}
	}
}
