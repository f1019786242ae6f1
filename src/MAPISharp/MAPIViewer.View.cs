namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    public abstract partial class MAPIViewer
    {
        /// <summary>
        /// Runs viewer.Invoke on the viewer thread and returns at once. The thread is started on
        /// first use and keeps a message loop until Shutdown posts WM_QUIT; each viewer arrives
        /// as a WM_APP message, so viewers run one after another.
        /// </summary>
        public static unsafe void View(MAPIViewer viewer)
        {
            if(viewer == null) throw new ArgumentNullException("viewer");

            try
            {
                Monitor.Enter(sync);

                if(hThread == null)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread t = new Thread(delegate() { Loop(ready); });
                    t.Name = "MAPIViewer";
                    t.IsBackground = true;
                    t.SetApartmentState(ApartmentState.STA);
                    t.Start();
                    ready.WaitOne();
                    ready.Close();
                }

                IntPtr h = GCHandle.ToIntPtr(GCHandle.Alloc(viewer));
                if(!PostThreadMessageW(dwThreadID, WM_APP, IntPtr.Zero, h))
                    GCHandle.FromIntPtr(h).Free();
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        private const uint WM_APP = 0x8000;

        /// <summary>
        /// The viewer thread. It makes its message queue and a real handle to itself (for
        /// Shutdown's wait) before View may post to it.
        /// </summary>
        private static unsafe void Loop(ManualResetEvent ready)
        {
            MSG msg;
            PeekMessageW(out msg, IntPtr.Zero, 0, 0, 0);
            void* handle;
            DuplicateHandle(GetCurrentProcess(), GetCurrentThread(), GetCurrentProcess(), out handle, 0, false, 2);
            dwThreadID = GetCurrentThreadId();
            hThread = handle;
            ready.Set();

            while(GetMessageW(out msg, IntPtr.Zero, 0, 0) > 0)
            {
                if(msg.hwnd == IntPtr.Zero && msg.message == WM_APP)
                {
                    GCHandle g = GCHandle.FromIntPtr(msg.lParam);
                    MAPIViewer viewer = (MAPIViewer)g.Target;
                    g.Free();
                    try
                    {
                        viewer.Invoke();
                    }
                    catch(MAPIException)
                    {
                        // a failed dialog must not end the viewer thread
                    }
                    continue;
                }
                TranslateMessage(ref msg);
                DispatchMessageW(ref msg);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int x;
            public int y;
        }

        [DllImport("user32.dll")]
        private static extern int GetMessageW(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PeekMessageW(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool TranslateMessage(ref MSG lpMsg);

        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessageW(ref MSG lpMsg);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostThreadMessageW(uint idThread, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentThread();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern unsafe bool DuplicateHandle(IntPtr hSourceProcessHandle, IntPtr hSourceHandle, IntPtr hTargetProcessHandle, out void* lpTargetHandle, uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, uint dwOptions);
    }
}
