using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace SyriFen.Library
{
	/// <summary>
	/// Sends data to a mailslot server.
	/// </summary>
	public class MailslotStreamClient: System.IO.MemoryStream
	{
		#region Private Fields

		private const int InvalidHandle = -1;
		private const string KernelDLL = "KERNEL32.DLL";

		private static readonly Encoding encoding=Encoding.UTF8;
		private readonly IntPtr handle;
		#endregion

		#region Native Methods

		[DllImport(KernelDLL)]
		private static extern bool WriteFile(IntPtr handle, byte[] buf, int len, ref int wlen, IntPtr overlapped);

		[DllImport(KernelDLL, SetLastError = true)]
		private static extern IntPtr CreateFile(string name, FileAccess access, FileShare shareing,
			IntPtr secattr, FileMode mode, int attr, IntPtr template);

		[DllImport(KernelDLL)]
		private static extern bool CloseHandle(IntPtr handle);

		#endregion

		private bool closed;

		/// <summary>
        /// Opens the mailslot with the given name for writing.
        /// </summary>
		/// <param name="name">Name of the receiver mailslot.</param>
		/// <exception cref="IOException"/>
        public MailslotStreamClient(string name)
		{
			// Prefixes the local-machine mailslot path, so callers pass only the bare slot name.
			name="\\\\.\\mailslot\\"+name;
            // FileMode.Open never creates a slot; it fails unless a server already holds it, which
            // signals that the receiver is not running.
            handle=CreateFile(name, FileAccess.Write, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
			if(!IsCreated)
			{
				// Read the error straight after CreateFile, before any other call can overwrite
				// it.
				string err=Marshal.GetLastWin32Error().ToString();
				err="Could not create mailslot. Error: "+err;
				throw new System.IO.IOException(err);
			}
		}

		/// <summary>
		/// Gets whether the underlying class has been created successfully.
		/// </summary>
		public bool IsCreated{get{return (handle!=(IntPtr)InvalidHandle);}}

		/// <summary>
		/// Closes the mailslot handle once, then the stream.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if(!closed && IsCreated)
				{
					closed=true;
					CloseHandle(handle);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

	   /// <summary>
		/// Dumps data to the mailslot server
		/// <exception cref="InvalidOperationException"/>
		/// </summary>
		public void Dump()
		{
			int size=0;
			// GetBuffer returns the whole internal array, which may be longer than the data, so
			// only Length bytes are written.
			byte[] arr=base.GetBuffer();
			bool res=WriteFile(handle, arr, (int)this.Length, ref size, IntPtr.Zero);
			if(res)
			{
				// On success the stream is emptied so the next message starts at zero.
				base.SetLength(0); 
				return;
			}	
			throw new System.InvalidOperationException();
		}

		public void Send(string str)
		{
			if(str!=null)
			{
				// One extra byte is reserved for the zero terminator, e.g. "123" takes 3 UTF-8
				// bytes plus 1, so 4.
				this.SetLength(encoding.GetByteCount(str)+1);
				byte[] arr=this.GetBuffer();
				encoding.GetBytes(str, 0, str.Length, arr, 0);
				arr[this.Length-1]=0; // terminal 0
			}
			else
			{
				// A null string still sends an empty message.
				this.SetLength(0);
			}

			Dump();
		}
	}
}
