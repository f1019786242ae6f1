/*
 * Wraps a write-only handle to a local Windows mailslot in a MemoryStream. Send fills the stream's
 * own buffer with a zero-terminated UTF-8 string, and Dump writes the current bytes to the handle
 * in one WriteFile call and then empties the stream. Dispose closes the handle once.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace SyriFen.Library {
  public class MailslotStreamClient : MemoryStream {
    private const int InvalidHandle = -1;
    private const string KernelDLL = "KERNEL32.DLL";

    private readonly IntPtr handle;
    [DllImport(KernelDLL, EntryPoint="WriteFile")]
    private static extern bool WriteFile(IntPtr handle, byte[] buf, int len, ref int wlen, IntPtr overlapped);
    [DllImport(KernelDLL, EntryPoint="CreateFile")]
    private static extern IntPtr CreateFile(string name, FileAccess access, FileShare shareing, IntPtr secattr, FileMode mode, int attr, IntPtr template);
    [DllImport(KernelDLL, EntryPoint="CloseHandle")]
    private static extern bool CloseHandle(IntPtr handle);

    private bool closed;

    private static readonly Encoding encoding = Encoding.UTF8;
    public void Send(string str) {
      if (str!=null) {
        // One extra byte holds the terminating zero, so for "dial" Length is 4 plus 1, which is 5.
        SetLength(encoding.GetByteCount(str)+1);
        byte[] buf = GetBuffer();
        encoding.GetBytes(str,0,str.Length, buf,0);
        buf[Length-1] = 0;
      } else {
        SetLength(0);
      }
      Dump();
    }

    public MailslotStreamClient(string name) {
      name = @"\\.\mailslot\"+name;
      handle = CreateFile(name, FileAccess.Write, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
      // CreateFile with FileMode.Open only opens a mailslot that already exists, so this throws
      // when no reader has created it.
      if (!IsCreated) {
        string id = Marshal.GetLastWin32Error().ToString();
        string errmsg = "Could not create mailslot. Error: "+id;
        throw new IOException(errmsg);
      }
    }

    public bool IsCreated { get { return handle!=(IntPtr)InvalidHandle; } }

    protected override void Dispose(bool disposing) {
      try {
        // The closed flag keeps a second Dispose from closing the handle again.
        if (!closed && IsCreated) {
          closed = true;
          CloseHandle(handle);
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    public void Dump() {
      int written = 0;
      byte[] buf = GetBuffer();
      if (WriteFile(handle, buf, (int)Length, ref written, IntPtr.Zero)) {
        // Resetting the length lets the same instance be reused for the next message.
        SetLength(0);
      } else throw new System.InvalidOperationException();
    }
  }
}
