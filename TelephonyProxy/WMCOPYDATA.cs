/*
 * Runs a native window on its own background thread so this process can exchange WM_COPYDATA
 * messages with other windows found by title. Initialize starts that thread and blocks until the
 * window handle exists. The window procedure copies each incoming payload into a byte array and
 * passes it back through fire to MessageReceived subscribers. SendMessage finds the destination
 * window by title and sends a buffer copied to unmanaged memory. Close posts WM_CLOSE, which ends
 * the thread's message loop, then joins the thread.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;

namespace TelephonyProxy
{
	[ComVisible(false)]
	public class WMCOPYDATA
	{

		/// <summary>
		/// Assigned on the window thread in windowThread and read from the caller's thread by Close
		/// and SendMessage; it stays null until Initialize has run.
		/// </summary>
		private TelephonyProxy.WMCOPYDATA.FormX fx = null;

		/// <summary>
		/// windowThread sets this once the handle exists, and Initialize waits on it, so fx.Handle
		/// is valid by the time Initialize returns.
		/// </summary>
		private System.Threading.AutoResetEvent windowCreatedSignal;
		private object syncObject = new object();
		private string name;
		private bool inited;
		private EventHandler MessageReceivedEvent;
		public event EventHandler MessageReceived
		{
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				MessageReceivedEvent = (EventHandler)System.Delegate.Combine(MessageReceivedEvent, value);
			}
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				MessageReceivedEvent = (EventHandler)System.Delegate.Remove(MessageReceivedEvent, value);
			}
		}
		private System.Threading.Thread tWindow;
		
		public delegate void EventHandler(object sender, IPCMessageEventArgs e );
		[ComVisible(false)]
		public class FormX : NativeWindow
		{
			private const int WCOPYDATA_MSG = 0x4A;
			[StructLayout(LayoutKind.Sequential)]
			public struct COPYDATASTRUCT
			{
				/// <summary>
				/// dwData carries the message ID, cdData the payload byte count, and lpData the
				/// address of the payload.
				/// </summary>
				public int dwData;
				public int cdData;
				public System.IntPtr lpData;
			}
			
			[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);
			[DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			private static extern System.IntPtr SendMessage(System.IntPtr hWnd, uint Msg, System.IntPtr wParam, ref COPYDATASTRUCT lParam);
			[DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern bool PostMessage(System.IntPtr hWnd, uint Msg,
					   System.IntPtr wParam, System.IntPtr lParam);
			public const int WM_CLOSE = 0x0010;
			internal TelephonyProxy.WMCOPYDATA parent;
			[DebuggerNonUserCode()]
			public FormX()
			{
			}

			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				byte[] messageData;

				if (m.Msg == WCOPYDATA_MSG)
				{
					// The struct's members are read through late binding; cdData serves as both
					// the array size and the copy length, so a count of zero yields an empty
					// array.
					object data = m.GetLParam(typeof(FormX.COPYDATASTRUCT));
					object msgid = NewLateBinding.LateGet(data, null, "dwData", new object[0], null, null, null);
					messageData = new byte[Conversions.ToInteger(NewLateBinding.LateGet(data, null, "cdData", new object[0], null, null, null))];
					System.Runtime.InteropServices.Marshal.Copy((IntPtr)NewLateBinding.LateGet(data, null, "lpData", new object[0], null, null, null), messageData, 0,Conversions.ToInteger(NewLateBinding.LateGet(data, null, "cdData", new object[0], null, null, null)));
					// Handlers run on this window thread, not on the thread that called
					// Initialize.
					parent.fire(Conversions.ToInteger(msgid), ref messageData);
				}
				else if(WM_CLOSE == m.Msg)
				{
					// The WM_CLOSE posted by Close ends the Application.Run loop in windowThread,
					// which lets Close's Join return.
					Application.ExitThread();
				}
				base.WndProc(ref m);
			}

			public int SendMessage(int messageID, ref byte[] messageData, string destWindowName)
			{
				COPYDATASTRUCT cds = new COPYDATASTRUCT();
				IntPtr hWnd = FindWindow(null, destWindowName);
				if (hWnd == IntPtr.Zero)
					return -1;

				cds.dwData = messageID;
				// The payload is copied to unmanaged memory because the receiver reads it through
				// lpData. SendMessage blocks until the receiving window has handled the message,
				// so freeing the buffer right after the call is in order.
				IntPtr msgBytes = System.Runtime.InteropServices.Marshal.AllocHGlobal(messageData.Length);
				System.Runtime.InteropServices.Marshal.Copy(messageData, 0, msgBytes, messageData.Length);
				cds.lpData = msgBytes;
				cds.cdData = messageData.Length;
				int r = (int)SendMessage(hWnd, WCOPYDATA_MSG, this.Handle, ref cds);
				System.Runtime.InteropServices.Marshal.FreeHGlobal(msgBytes);
				return r;
			}
		}

		public WMCOPYDATA(string name)
		{
			this.name = name;
			windowCreatedSignal = new System.Threading.AutoResetEvent(false);
			this.inited = false;
		}
		

		private object Initialized
		{
			set
			{
				this.inited = Conversions.ToBoolean( value);
			}
			get
			{
				return this.inited;
			}
		}

		/// <summary>
		/// Returns false if already initialized, or if unique is true and a window with this title
		/// already exists; otherwise returns true once the window thread has signalled.
		/// </summary>
		public bool Initialize(bool unique)
		{
			if (Conversions.ToBoolean(Initialized))
				return false;

			if (unique)
			{
				IntPtr wHandle = FormX.FindWindow(null, this.name);
				if (!wHandle.Equals(IntPtr.Zero))
					return false;
			}
			

			tWindow = new System.Threading.Thread(new System.Threading.ThreadStart(this.windowThread));
			tWindow.IsBackground = true;
			tWindow.Start();

			windowCreatedSignal.WaitOne();

			Initialized = true;

			return true;
		}

		public void Close()
		{
			if (!Conversions.ToBoolean(Initialized))
				return;


			// With no window handle there is nothing to post to, so Close returns and Initialized
			// stays true.
			IntPtr wHandle = fx != null ? fx.Handle : IntPtr.Zero;
			if (wHandle.Equals(IntPtr.Zero))
				return;


			const uint WM_CLOSE_FORM = FormX.WM_CLOSE;
			FormX.PostMessage(wHandle, WM_CLOSE_FORM, IntPtr.Zero, IntPtr.Zero);

			if (tWindow != null)
			{
				// Waits for the window thread to leave Application.Run after it handles WM_CLOSE.
				tWindow.Join();
				tWindow = null;
			}
			Initialized = false;
		}
		/// <summary>
		/// Returns -1 when not yet initialized, when the data is null, or when the destination name
		/// is null or empty. Otherwise it returns fx.SendMessage's result, which is also -1 when no
		/// window has that title.
		/// </summary>
		public int SendMessage(int messageID, ref byte[] messageData, string destWindowName)
		{
			if (fx == null)
				return -1;
			if (messageData == null)
				return -1;
			if (destWindowName== null)
				return -1;
			if (destWindowName.Length == 0)
				return -1;
			return fx.SendMessage(messageID, ref messageData, destWindowName);
		}

		public string WindowName
		{
			get
			{
				return name;
			}
		}

		//this runs in other thred. signal sender when ready.
		private void windowThread()
		{
			CreateParams cp = new CreateParams();
			// The caption becomes the window title that FindWindow matches, both in Initialize and
			// for senders looking up this window.
			cp.Caption = name;
			//Create the messsage-only window
			this.fx = new FormX();
			//pass my reference to child FormX
			fx.parent = this;

			//Create a handle hWnd is set then
			fx.CreateHandle(cp);

			//set the predetermined event to signal the waiting thread
			windowCreatedSignal.Set();

			//Create a message pump. Will exit when message received is
			//a WM_QUIT message
			Application.Run();
		}

		/// <summary>
		/// The payload is passed by ref into IPCMessageEventArgs. Nothing happens when there are no
		/// subscribers.
		/// </summary>
		internal void fire(int messageID, ref byte[] messageData)
		{
			MessageReceivedEvent?.Invoke(this, new IPCMessageEventArgs(messageID, ref messageData));
		}

		/// <summary>
		/// Application.ExitThread stops the message loop of the calling thread, so this ends the
		/// window's loop only when it is called on the window thread.
		/// </summary>
		public void ApplicationExitThread()
		{
			Application.ExitThread();
		}
	}
}
