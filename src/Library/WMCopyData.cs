using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Security.Permissions;

namespace SyriFen.Library
{
	/// <summary>
	/// Represents a message received from another process (via WM_COPYDATA ipc facilities)
	/// </summary>
	public class IPCMessageEventArgs : System.EventArgs
	{
		byte[] m_message;
		int m_messageID;


		/// <summary>
		/// The array is stored by reference, not copied.
		/// </summary>
		public IPCMessageEventArgs(int messageID,ref byte[] msg)
		{
			m_messageID = messageID;
			m_message = msg;
		}

		public byte[] MessageData
		{
			get{ return m_message; }
		}

		public int MessageID
		{
			get{ return m_messageID; }
		}
	}


	/// <summary>
	/// This class represents an IPC mechanism (using WM_COPYDATA windows messages) that allows messages to be passed to a single window 
	/// </summary>
	public class WMCOPYDATA
	{
		#region FormX
		/// <summary>Hidden form used to monitor WM_COPYDATA messages </summary>
		private class FormX : NativeWindow
		{
			#region API Routines
			/// <summary>
			/// Its layout must match the Win32 COPYDATASTRUCT, because it is marshalled from
			/// lParam.
			/// </summary>
			public struct COPYDATASTRUCT
			{                
				public int dwData;
				public int cbData;
				public IntPtr lpData;
			}

			[DllImport("user32.dll")]
			public static extern IntPtr FindWindow(string classname,string title);

			[DllImport("user32.dll")]
			private static extern int SendMessage(IntPtr hWnd,uint Msg,uint wParam,ref COPYDATASTRUCT lParam);

			[DllImport("user32.dll",EntryPoint="SendMessage")]
			private static extern int SendMessage(IntPtr hWnd,uint Msg,uint wParam,uint lParam);
			#endregion

			/// <summary>
			/// The Win32 WM_COPYDATA message number.
			/// </summary>
			const int WM_COPYDATA	= 0x004A;

			public WMCOPYDATA parent;

			/// <summary>
			/// Maps window caption to HWND. Entries are never removed, so a handle stays cached
			/// after its window is destroyed.
			/// </summary>
			private Hashtable m_mapWindowNameToHandle = new Hashtable();

			public FormX()
			{
			}


			/// <summary> Handle WM_COPYDATA messages</summary>
			[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
			protected override void WndProc(ref Message m)
			{
				// Other messages pass straight to the default handling below.
				if(WMCOPYDATA.FormX.WM_COPYDATA == m.Msg)
				{
					// The data lives only in the sender's buffer while SendMessage blocks, so it
					// is copied before being relayed.
					COPYDATASTRUCT rec = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
					int id = rec.dwData;

					Byte[] msgData = new Byte[rec.cbData];
					Marshal.Copy(rec.lpData,msgData,0,rec.cbData);
					
					// relay the request to parent
					parent.fire(id,ref msgData);
				}
				// WM_COPYDATA also reaches base handling after it has been relayed.
				base.WndProc(ref m);
			}

			/// <summary>Find message broker (lookup / cache)</summary>
			/// <param name="windowName">name of window to find</param>
			/// <returns>IntPtr.Zero if there was a problem</returns>
			private IntPtr getWindowHandle(string windowName)
			{
				IntPtr handle = IntPtr.Zero;
				object tmp = m_mapWindowNameToHandle[windowName];
				// A null entry means the window was not found; failed lookups are not cached, so
				// they are searched for again each time.
				if(tmp == null) // not found in cache, search
				{
					// See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/userinput/keyboardinput/usingkeyboardinput.asp
					// for a discussion on window classname usage (we're using a NULL class right now and just searching for window captions)
					handle = WMCOPYDATA.FormX.FindWindow(null,windowName);
					// Only handles that were found are cached.
					if(!handle.Equals(IntPtr.Zero))
					{
						m_mapWindowNameToHandle[windowName] = handle;
					}
				}
				else
				{
					// already in cache
					handle = (IntPtr)tmp;
				}
				return handle;
			}


			/// <summary>Send WM_COPYDATA message</summary>
			/// <param name="messageID">identifier for message data</param>
			/// <param name="messageData">data to send</param>
			/// <param name="destWindowName">caption of the window to send it to</param>
			/// <returns>result of SendMessage, -1 if the window was not found</returns>
			public int SendMessage(int messageID,ref byte[] messageData,string destWindowName)
			{
				// the target window is looked up by name instead of being passed as HWND

				IntPtr destWindowHandle = getWindowHandle(destWindowName);
				
				// No window has this caption, so nothing is sent.
				if(destWindowHandle.Equals(IntPtr.Zero))
				{
					return -1;
				}

				// allocate and compose message
				COPYDATASTRUCT copyData; 
				// The sender's message id travels in dwData and comes back as MessageID on the
				// receiving side.
				copyData.dwData = messageID; // stream id/or something
				
				// Unmanaged copy, because lpData must point to memory that does not move during
				// the call.
				IntPtr pMessageData = Marshal.AllocHGlobal(messageData.Length);
				Marshal.Copy(messageData,0,pMessageData,messageData.Length);
				copyData.lpData = pMessageData;
				copyData.cbData = messageData.Length;

				// SendMessage blocks until the target window handles the message, so freeing the
				// buffer afterwards is in order.
				int retval = SendMessage(destWindowHandle,FormX.WM_COPYDATA,(uint)this.Handle,ref copyData);

				// done with allocated memory
				Marshal.FreeHGlobal(pMessageData);

				// Passes back whatever the receiving window returned.
				return retval;

			} // SendMessage
		}
		#endregion

		private FormX fx;
		private string m_name;

		/// <summary>
		/// This delegate hides System.EventHandler inside this class and returns an int.
		/// </summary>
		public delegate int EventHandler(object sender,IPCMessageEventArgs e);

		/// <summary>The event that's fired on reception of a WM_COPYDATA message</summary>
		public event EventHandler MessageReceived;

		/// <summary>
		/// Makes Initialize wait until the window handle exists on the other thread.
		/// </summary>
		private AutoResetEvent m_windowCreatedSignal = new AutoResetEvent(false);


		/// <summary>
		/// The name becomes the window caption that other processes search for.
		/// </summary>
		public WMCOPYDATA(string name)
		{
			m_name = name;
		}

		/// <summary>Close window</summary>
		public void Close()
		{
			// Looks up by caption, so the handle found may belong to another window with the same
			// caption.
			IntPtr handle = FormX.FindWindow(null,m_name);
			if(!handle.Equals(IntPtr.Zero))
			{
				fx.DestroyHandle();
				handle = FormX.FindWindow(null,m_name);
			}
		}


		/// <summary>Initialize object</summary>
		/// <returns>true once the window has been created</returns>
		public bool Initialize()
		{
			// Captions are the addresses, so a duplicate name would make lookups by caption
			// ambiguous.
			IntPtr handle = FormX.FindWindow(null,m_name);
			if(!handle.Equals(IntPtr.Zero))
			{
				throw new IPCException("A window with the name "+m_name+" already exists.");
			}

			// Mono's X11 driver lets each thread's message loop take the X events of every window
			// (racing another thread's paint, taking the event its scrolls wait for), so under Mono
			// the window is made on the main UI thread, whose loop serves it.
			if (Type.GetType("Mono.Runtime") != null)
			{
				SyriFen.Framework.App.MainUIThread.Execute(new ThreadStart(this.windowThread));
				return true;
			}

			Thread t = new Thread(new ThreadStart(this.windowThread));
			// STA thread, because the window and its message pump run on this thread.
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Start();
			// Waits with no timeout; if creating the window throws, this call never returns.
			m_windowCreatedSignal.WaitOne();

			return true;
		}


		/// <summary>create window for receiving messages.</summary>
		/// <remarks>a message pump is started in this thread also</remarks>
		private void windowThread()
		{
			// Only the caption is set, which is what FindWindow searches on.
			CreateParams cp = new CreateParams();
			cp.Caption = m_name;
			fx = new FormX();
			fx.parent = this;

			// The handle must be created on this thread, because its messages are pumped by
			// Application.Run below.
			fx.CreateHandle(cp);
			
			// signal to constructor we're created to window
			m_windowCreatedSignal.Set();

			// start msg pump
			if (Type.GetType("Mono.Runtime") == null)
				System.Windows.Forms.Application.Run();
		}

		/// <summary>Send message</summary>
		/// <param name="messageID">identifier for message data</param>
		/// <param name="messageData">data to send</param>
		/// <param name="destWindowName">window to send it to</param>
		/// <returns>result of SendMessage, -1 if the window was not found</returns>
		public int SendMessage(int messageID,ref byte[] messageData,string destWindowName)
		{
			// fx is assigned on the window thread before Initialize returns.
			if(fx == null)
			{
				throw new IPCException("WMCOPYDATA not initialized.");
			}

			if(messageData == null)
			{
				throw new IPCException("The messageData parameter must not be null (try using 0 length array instead)");
			}

			if(destWindowName == null)
			{
				throw new IPCException("The destWindowName parameter must not be null");
			}

			if(destWindowName.Length == 0)
			{
				throw new IPCException("The destWindowName parameter must not be 0 length");
			}

			// Send window message
			return this.fx.SendMessage(messageID,ref messageData,destWindowName);
		}


		/// <summary> Fire onMessageReceived event. Relayed from fx (actul window) </summary>
		/// <param name="messageID">Message identifier. Implementer is responsible for attaching semantic value to this id number.</param>
		/// <param name="messageData">Data contained in message</param>
		internal void fire(int messageID,ref byte[] messageData)
		{
			// MessageReceived may have no subscribers; the null check is left to Events.Fire.
			Events.Fire(MessageReceived,new object[] {this,new IPCMessageEventArgs(messageID,ref messageData)});
		}


		public string WindowName
		{
			get{ return m_name; }
		}
	}
}
