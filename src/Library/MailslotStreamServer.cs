using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using SyriFen.Application;

namespace SyriFen.Library
{
	/// <summary>
	/// The reading end of a Win32 mailslot (\\.\mailslot\name), the server side of
	/// MailslotStreamClient: each message is UTF-8 text ending with a zero byte. Creating a
	/// mailslot that another instance of the program already holds throws
	/// AppInstanceDetectedException.
	/// </summary>
	public class MailslotStreamServer : MemoryStream
	{
		/// <summary>
		/// The mailslot is held by another running instance.
		/// </summary>
		public class AppInstanceDetectedException : ApplicationException
		{
			public AppInstanceDetectedException(string message) : base(message)
			{
			}
		}

		private const int InvalidHandle = -1;
		private const string KernelDLL = "KERNEL32.DLL";
		private const int ERROR_ALREADY_EXISTS = 183;
		private const int ERROR_SEM_TIMEOUT = 121;
		// Each wait for a message times out after this many milliseconds, so the stop flag is
		// checked between waits.
		private const int ReadTimeout = 200;

		private static readonly Encoding encoding = Encoding.UTF8;

		private IntPtr handle = new IntPtr(InvalidHandle);

		[DllImport(KernelDLL, EntryPoint = "CreateMailslot", SetLastError = true)]
		private static extern IntPtr CreateMailslot(string name, uint size, int timeout, IntPtr secattr);

		[DllImport(KernelDLL, EntryPoint = "ReadFile", SetLastError = true)]
		private static extern bool ReadFile(IntPtr handle, byte[] buf, int len, ref int rlen, IntPtr overlapped);

		[DllImport(KernelDLL, EntryPoint = "ReadFile", SetLastError = true)]
		private static extern bool ReadFile(IntPtr handle, byte[] buf, int len, IntPtr rlen, IntPtr overlapped);

		[DllImport(KernelDLL, EntryPoint = "GetMailslotInfo", SetLastError = true)]
		private static extern bool GetMailslotInfo(IntPtr handle, IntPtr max, ref int size, IntPtr count, IntPtr timeout);

		[DllImport(KernelDLL, EntryPoint = "CloseHandle")]
		private static extern bool CloseHandle(IntPtr handle);

		public MailslotStreamServer(string name)
		{
			name = @"\\.\mailslot\" + name;
			int error;
			try
			{
				handle = CreateMailslot(name, 0, ReadTimeout, IntPtr.Zero);
				error = Marshal.GetLastWin32Error();
			}
			catch (DllNotFoundException e)
			{
				Log.LogError("MailslotStreamServer", "Mailslots are not available here: " + name, e);
				return;
			}
			catch (EntryPointNotFoundException e)
			{
				Log.LogError("MailslotStreamServer", "Mailslots are not available here: " + name, e);
				return;
			}
			if (!IsMailslotCreated)
			{
				if (error == ERROR_ALREADY_EXISTS)
				{
					throw new AppInstanceDetectedException("The mailslot " + name + " is held by another instance.");
				}
				Log.LogError("MailslotStreamServer", "Could not create the mailslot " + name + ", error code=" + error);
			}
		}

		public bool IsMailslotCreated
		{
			get { return handle != new IntPtr(InvalidHandle); }
		}

		public override void Close()
		{
			if (IsMailslotCreated)
			{
				CloseHandle(handle);
				handle = new IntPtr(InvalidHandle);
			}
			base.Close();
		}

		/// <summary>
		/// Blocks until a message is waiting (true) or the stop flag is set (false).
		/// </summary>
		public bool Wait(ref bool stop)
		{
			while (!stop)
			{
				// Reads no data; it only blocks until a message arrives or the read times out.
				ReadFile(handle, null, 0, IntPtr.Zero, IntPtr.Zero);
				if (Marshal.GetLastWin32Error() != ERROR_SEM_TIMEOUT)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the waiting message, without its trailing zero byte; null for an empty message.
		/// </summary>
		/// <exception cref="InvalidOperationException">The message could not be read.</exception>
		public void Receive(out string str)
		{
			Load();
			if (Length > 0)
			{
				str = encoding.GetString(GetBuffer(), 0, (int) Length - 1);
			}
			else
			{
				str = null;
			}
		}

		private void Load()
		{
			int size = 0;
			if (!GetMailslotInfo(handle, IntPtr.Zero, ref size, IntPtr.Zero, IntPtr.Zero) || size < 0)
			{
				throw new InvalidOperationException();
			}
			SetLength(size);
			int read = 0;
			if (!ReadFile(handle, GetBuffer(), size, ref read, IntPtr.Zero))
			{
				throw new InvalidOperationException();
			}
			Position = 0;
		}
	}
}
