/*
 * Ends another process by name. It either posts a quit message to a thread whose id that process
 * publishes in a named shared-memory block, or kills the process. ShutDownNoWait only posts the
 * message; ShutDownAndWait also finds the process, waits for it and kills it if needed. Errors are
 * logged rather than thrown.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace SyriFen.Library
{
    public class ProcessShutdownSynchronizer
    {
        private string processShortName;
        private string sharedBufferName;
        private const int sharedBufferSize = 1024;
        
        // Native functions defs
        [DllImport("Kernel32.dll")]
        private static extern System.IntPtr OpenFileMapping( uint dwDesiredAccess, bool bInheritHandle, string lpName );
        
        [DllImport("Kernel32.dll")]
        private static extern System.IntPtr MapViewOfFile( System.IntPtr hFileMappingObject, uint dwDesiredAccess ,
            uint dwFileOffsetHigh , uint dwFileOffsetLow , UIntPtr dwNumberOfBytesToMap );
                    
        [DllImport("Kernel32.dll",SetLastError=true)]
        private static extern bool CloseHandle( System.IntPtr hObject );
        
        [DllImport("Kernel32.dll")]
        private static extern bool UnmapViewOfFile( System.IntPtr lpBaseAddress );            

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool PostThreadMessage( int threadId, int message, int wParam, int lParam );

        public ProcessShutdownSynchronizer(string processShortName, string sharedBufferName)
        {
            this.processShortName = processShortName;
            this.sharedBufferName = sharedBufferName;
        }
            
        public string ProcessShortName {get{return processShortName;}}
        public string SharedBufferName {get{return sharedBufferName;}}

        void TellServerToQuit(int code)
        {
			IntPtr hMapFile = IntPtr.Zero;
			IntPtr pSharedMem = IntPtr.Zero;

			try
			{
				// If the named mapping does not exist, there is nothing to signal and the method
				// returns quietly.
				hMapFile = OpenFileMapping( 2, false, sharedBufferName );
				if ( hMapFile == IntPtr.Zero ) return;

				pSharedMem = MapViewOfFile( hMapFile, 2,0,0, new UIntPtr(Convert.ToUInt32(sharedBufferSize)));
				if ( pSharedMem == IntPtr.Zero ) return;

				Int32[] threadId;

				// Get the thread id.
				threadId = new Int32[1];

				// The first 32-bit value of the shared block is read as the target thread id.
				Marshal.Copy( pSharedMem, threadId, 0, 1 );

				// code travels as WM_QUIT's wParam, which a standard message loop takes as its
				// exit code: 1 from ShutDownNoWait, 0 from ShutDownAndWait.
				PostThreadMessage( threadId[0], Messages.WM_QUIT, code, 0 );
			}
			catch(Exception lp_exp)
			{
                SyriFen.Application.Log.LogError("ProcessShutdownSynchronizer", "Failed to signal termination", lp_exp);
			}
			finally
			{
				// The view and the handle are released in reverse order on every path, including
				// the early returns.
				if ( pSharedMem != IntPtr.Zero ) UnmapViewOfFile( pSharedMem );
				if ( hMapFile != IntPtr.Zero ) CloseHandle( hMapFile );
			}
        }
        
        public void ShutDownNoWait()
        {
            TellServerToQuit(1);
        }

        public void ShutDownAndWait()
        {
            string processName = this.processShortName + ".exe";

            try
            {
                // Kill the process

                Process[] theProcess;

                // GetProcessesByName takes the name without the .exe extension; processName is
                // used only in log text.
                theProcess = Process.GetProcessesByName(this.processShortName); 
                // With more than one matching process no message is sent; every instance is killed
                // and its handle closed, each step ignoring its own failure.
                if (theProcess.Length > 1)

                {
                    SyriFen.Application.Log.LogInfo("ProcessShutdownSynchronizer", "Terminating multiple instances of " + processName);

                    for (int i=0;i<theProcess.Length;i++)
					{
						try{theProcess[i].Kill();}catch{}
						try{theProcess[i].Close();}catch{}
					}
                }
                else
                    if (theProcess.Length==1)

                    {
                        // Signal the child process to die.
                        TellServerToQuit(0);
                        
                        // Give it a certain amount of time to die by itself
                        int i = 100;
                        // Waits in 100 slices of 100 ms, about 10 seconds in all. A break leaves i
                        // above zero, so i reaching 0 means every wait timed out and the process
                        // is killed.
                        for (;i>0;i--)
                        {
                            if (theProcess[0].WaitForExit(100))
                            {
                                SyriFen.Application.Log.LogInfo("ProcessShutdownSynchronizer", processName + " has exited");
                                break;
                            }
                        }

                        // Otherwise kill it
                        if (i==0)
                        {
                            SyriFen.Application.Log.LogInfo("ProcessShutdownSynchronizer", "Terminating " + processName);
                            try{theProcess[0].Kill();}catch{}
                        }
                        
                        // The Process handle is closed whether the process exited or was killed.
                        try{theProcess[0].Close();}catch{}
                    }
                    else
                    {
                        SyriFen.Application.Log.LogInfo("ProcessShutdownSynchronizer", "Did not find " + processName + " running");
                    }
             }
             catch(Exception exp)
             {
                 SyriFen.Application.Log.LogError("ProcessShutdownSynchronizer", "Unable to access " + processName, exp);
             }
        }
    }
}
