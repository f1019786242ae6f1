using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace SyriFen.Library
{
	/// <summary>
	/// Client/server shared memory server implementation.
	/// </summary>
	public class SharedMem
	{
		/// <summary>
		/// Default size is overwritten by the constructor, which rejects zero; a negative size
		/// passes that check and then fails in Convert.ToUInt32 during initialization.
		/// </summary>
		private int m_sharedMemSize = 1024;
		/// <summary>
		/// Recorded during initialization; nothing in this class reads it.
		/// </summary>
		private uint m_dwProcessId;                	// process identifier 
		private IntPtr m_hMap;                      // handle to file mapping 
		private IntPtr m_pMsg;                      // pointer to message  
		private IntPtr m_hExec;						// handle to event execute
		private IntPtr m_hDone;						// handle to event done
		/// <summary>
		/// Named system mutex shared by every client of the same name, so only one client writes
		/// into the shared area at a time.
		/// </summary>
		private Mutex m_hFree;						// FREE mutex
		private string m_name;
		private volatile bool m_shutdown;
		private Thread m_serverThread;
		/// <summary>
		/// Filled only by the server thread; each entry is a full copy of the shared area.
		/// </summary>
		private SharedQueue m_receiveQueue = new SharedQueue();

		[DllImport("kernel32.dll")]
		static extern uint GetCurrentProcessId();

		/// <summary> Creates a named or unnamed file mapping object for a file.</summary>
		/// <param name="hFile">
		/// A handle to the file from which to create a file mapping object.
		/// The file must be opened with an access mode compatible with the protection 
		/// flags specified by the flProtect parameter. It is recommended, though not 
		/// required, that files you intend to map be opened for exclusive access.
		/// </param>
		/// <param name="lpFileMappingAttributes">Not used/SECURITY_ATTRIBUTES structure</param>
		/// <param name="flProtect">Protection allowed to mapped view.</param>
		/// <param name="dwMaximumSizeLow">Low 32-bits of maximum size of shared mem space</param>
		/// <param name="dwMaximumSizeHigh">High 32-bits of maximum size of shared mem space</param>
		/// <param name="lpName">name for file mapping object</param>
		/// <returns>A pointer to the memory mapped file on success, IntPtr.Zero on failure</returns>
		[DllImport("kernel32.dll", EntryPoint="CreateFileMapping",SetLastError=true)] 
		static extern IntPtr CreateFileMapping(     
			IntPtr hFile,           // handle to file to map  
			IntPtr lpFileMappingAttributes, // optional security attributes  
			PageProtection flProtect,       // protection for mapping object  
			uint dwMaximumSizeHigh,         // high-order 32 bits of object size  
			uint dwMaximumSizeLow,          // low-order 32 bits of object size  
			string lpName 
			);

		// hFile - 
		// HANDLE value must have been opened with at least the access that is required by the protection value
		// To create a file mapping object for a file on disk, call CreateFileMapping 
		// before calling the MapViewOfFile  function to map the file view into an address space. 

		
		/// <summary>Opens a named file mapping object for existing file.</summary>
		/// <param name="dwDesiredAccess">Security permissions requested for mapped view. </param>
		/// <param name="bInheritHandle">Pass TRUE to inherit access.</param>
		/// <param name="lpName">name for file mapping object to open</param>
		/// <returns>A pointer to the memory mapped file on success, IntPtr.Zero on failure</returns>
		[DllImport("kernel32.dll")] 
		static extern IntPtr OpenFileMapping(
			uint dwDesiredAccess,   // access to a named file-mapping object 
			bool bInheritHandle,    // inheritance option      
			string lpName       // name of file-mapping object to open  
			);

		

		/// <summary>Maps a view of a file into the address space of the calling process. </summary>
		/// <param name="hFileMappingObject">A handle to a file mapping object.  </param>
		/// <param name="dwDesiredAccess">The type of access to the file view</param>
		/// <param name="dwFileOffsetHigh">The high-order 32 bits of the file offset where mapping is to begin.</param>
		/// <param name="dwFileOffsetLow">The low-order 32 bits of the file offset where mapping is to begin. The combination of the high and low offsets must specify an offset within the file mapping. They must also match the memory allocation granularity of the system. That is, the offset must be a multiple of the allocation granularity.</param>
		/// <param name="dwNumberOfBytesToMap">The number of bytes of the mapping to map to the view.</param>
		/// <returns>The return value is the starting address of the mapped view.</returns>
		[DllImport("kernel32.dll")] 
		static extern IntPtr MapViewOfFile(    
			IntPtr hFileMappingObject,  // handle to file-mapping object  
			uint dwDesiredAccess,           // access mode  
			uint dwFileOffsetHigh,          // high-order 32 bits of file offset  
			uint dwFileOffsetLow,           // low-order 32 bits of file offset  
			System.UIntPtr dwNumberOfBytesToMap // number of bytes to map 
			);


		/// <summary>Creates an event.</summary>
		/// <param name="lpEventAttributes">Not used</param>
		/// <param name="bManualReset">true to indicate that a manual-reset event object is created</param>
		/// <param name="bInitialState">true to indicate initial state of event is signalled</param>
		/// <param name="lpName">name of event to create</param>
		/// <returns>Handle to event on success, IntPtr.Zero on error</returns>
		[DllImport("kernel32.dll")]
		static extern IntPtr CreateEvent(IntPtr lpEventAttributes,bool bManualReset,bool bInitialState,string lpName);

		#region P/Invokes
		/// <returns>0 - the state is signaled. </returns>
		[DllImport("kernel32", SetLastError=true, ExactSpelling=true)]
		internal static extern int WaitForSingleObject(
			IntPtr handle, // handle to object  
			uint milliseconds  // time-out interval 
			);

		/// <summary>Signal event</summary>
		/// <param name="hEvent">handle to event object</param>
		/// <returns>true on success, otherwise false</returns>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
		static extern bool SetEvent(IntPtr hEvent);

		/// <summary>Closes an open object handle.</summary>
		/// <param name="hObject">A valid handle to an open object.</param>
		/// <returns>true on success, otherwise false</returns>
		[DllImport("kernel32.dll", SetLastError=true)]
		static extern bool CloseHandle(IntPtr hObject);

		/// <summary>Unmaps a mapped view of a file from the calling process's address space. </summary>
		/// <param name="lpBaseAddress">pointer to base address of mapped view</param>
		/// <returns>true on success, otherwise false</returns>
		[DllImport("kernel32.dll")]
		static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);


		/// <summary> Specifies the protection for the file mapping object. </summary>
		[Flags]
		private enum PageProtection : uint
		{
			/// <summary>
			/// Values match the Win32 PAGE_* protection constants and are passed straight to
			/// CreateFileMapping.
			/// </summary>
			NoAccess			= 0x01,
			Readonly			= 0x02,
			ReadWrite			= 0x04,
			WriteCopy			= 0x08,
			Execute				= 0x10,
			ExecuteRead			= 0x20,
			ExecuteReadWrite	= 0x40,
			ExecuteWriteCopy	= 0x80,
			Guard				= 0x100,
			NoCache				= 0x200,
			WriteCombine		= 0x400,
		}
		#endregion

		#region Public Routines
		/// <summary>Initialize SharedMem</summary>
		/// <param name="name">Name or UUID to use </param>
		/// <param name="size">Shared memory area size (in bytes)</param>
		public SharedMem(string name,int size)
		{
			// An empty name would produce names like "SharedMem" and "Free" that every unnamed
			// instance would share.
			if(name == null || name.Length == 0)
			{
				throw new ArgumentNullException("name","The name parameter must not be null and must be > 0 length");
			}
			// Only zero is rejected here; the value must also fit the mapping created by the
			// server.
			if(size == 0)
			{
				throw new ArgumentOutOfRangeException("size",0,"Size must be > 0");
			}
			m_name = name;
			m_sharedMemSize = size;
		}

		public SharedQueue ReceiveQueue
		{
			get{ return m_receiveQueue; }
		}

		/// <summary>Disable server</summary>
		/// <remarks>Clients will get shutdown messages, server will be forced to quit, etc.</remarks>
		public void Shutdown()
		{
			// Setting the stop flag and signalling the exec event ends the server thread's wait;
			// the handles are closed once that thread has exited. Another program's thread waiting on
			// the same named event may take the signal, so the wait for it is bounded; the stop flag
			// keeps the thread from copying when it wakes later.
			m_shutdown = true;
			if(m_serverThread != null)
			{
				SetEvent(m_hExec);
				m_serverThread.Join(1000);
			}
			// close handles
			CloseHandle(m_hExec);
			CloseHandle(m_hDone);
			// The mutex is null if Shutdown runs before either Initialize method.
			if(m_hFree != null)
			{
				m_hFree.Close();
			}
			// The view is unmapped before the mapping handle is closed, in reverse order of
			// creation.
			UnmapViewOfFile(m_pMsg);
			CloseHandle(m_hMap);
		}

		/// <summary>Initialize Client</summary>
		/// <remarks>Must have been setup previously (via InitializeServer()</remarks>
		public void InitializeClient()
		{
			// Requires the server to have created the mapping first; otherwise the handle is zero
			// and the view below maps nothing.
			m_dwProcessId = GetCurrentProcessId(); 
			m_hMap = OpenFileMapping(
				0x0002, // read/write access  
				false,	// do not inherit the name  
				m_name+"SharedMem");

			// Opens or creates the same named mutex the server uses, without taking ownership.
			m_hFree = new Mutex(false,m_name+"Free");

			// Map a view of the file mapping into the address space of the current process
			m_pMsg = MapViewOfFile(m_hMap, 2, 0, 0, (UIntPtr)Convert.ToUInt32(m_sharedMemSize)); 

			// Open events
			m_hExec = CreateEvent(IntPtr.Zero,false,false,m_name+"Exec");
			// Auto-reset events with the same names as the server's; CreateEvent opens the
			// existing ones when they already exist.
			m_hDone = CreateEvent(IntPtr.Zero,false,false,m_name+"Done");
		}

		/// <summary>Shove byte data into shared memory space (as a client)</summary>
		/// <param name="messageBytes">data to copy into the shared memory space</param>
		public void SendToServer(byte[] messageBytes)
		{
			// A message may be shorter than the area; the server always reads the whole area, so
			// bytes past the message are whatever an earlier write left there.
			if(messageBytes.Length > m_sharedMemSize)
			{
				throw new ArgumentException(messageBytes.Length + " byte message is longer that SharedMemory size ("+m_sharedMemSize+" bytes)");
			}

			// If the mutex is not acquired within 250 ms, the method returns without sending and
			// without reporting it.
			if(m_hFree.WaitOne(250,false))	// trying to capture the mutex
			{
				// Clear any done signal left over from an earlier send
				WaitForSingleObject(m_hDone,0);

				// copy the message into shared memory area through the pointer
				Marshal.Copy(messageBytes,0,m_pMsg,messageBytes.Length);

				// Activate the exec event (let server know we put something in the shared space)
				SetEvent(m_hExec);

				// wait for the server to finish processing
				if(WaitForSingleObject(m_hDone,250) != 0)
				{
					// The mutex is released before this is thrown, so other clients are not blocked.
					m_hFree.ReleaseMutex();
					throw new ApplicationException("Client timed out waiting for server to process data");
				}
				// Released only after the server signals done, so the next client cannot overwrite
				// data that is still being read.
				m_hFree.ReleaseMutex();
			}	
		}


		/// <summary>Initialize Server and start thread listening for events.</summary>
		/// <remarks>This is done implicitly</remarks>
		public void InitializeServer()
		{
			// The server must run before any client, because clients only open the mapping and
			// never create it.
			m_dwProcessId = GetCurrentProcessId();  
			// A mapping backed by the page file, since the file handle is zero; its maximum size
			// is the configured size.
			m_hMap = CreateFileMapping( 
				IntPtr.Zero,   
				IntPtr.Zero,    
				PageProtection.ReadWrite,     
				0,             
				Convert.ToUInt32(m_sharedMemSize),	
				m_name+"SharedMem");

			// Map a view of the file mapping into the address space of the current process  
			 m_pMsg = MapViewOfFile( 
				m_hMap, 
				2,
				0,
				0, 
				(UIntPtr)Convert.ToUInt32(m_sharedMemSize));

			// create mutex
			m_hFree = new Mutex(false,m_name+"Free");

			 // open events
			m_hExec = CreateEvent(IntPtr.Zero,false,false,m_name+"Exec");
			// Auto-reset events: each SetEvent wakes exactly one waiter and then resets itself.
			m_hDone = CreateEvent(IntPtr.Zero,false,false,m_name+"Done");

			// start thread for waiting on exec events (for read/write)
			Thread t = new Thread(new ThreadStart(this.sharedMemServerThread));
			// A background thread, so it does not keep the process alive on its own.
			t.Name = "SharedMemServer";
			t.IsBackground = true;
			// Started last, so the events and view it uses already exist.
			t.Start();
			m_serverThread = t;
		}
		#endregion

		#region Private
		/// <summary> Server thread routine for waiting on events  </summary>
		private void sharedMemServerThread()
		{
			// A new buffer is allocated for each message, so queued arrays are never overwritten
			// afterwards.
			Byte[] messageBytes;
			int eventResult = 0;

			// thread exits only when shutdown() is called.
			do
			{
				// Wait for client to queue up message for reading from SharedMem..
				eventResult = SharedMem.WaitForSingleObject(m_hExec,0xFFFFFFFF);
										
				// Must check value above, thread should exit when shutdown() is called.
				// WaitForSingleObject returns 0 if exec event has been activated (bringing us out of INFINITE wait)
				// Shutdown sets the stop flag and signals the m_hExec event to bring us out of the wait
				if(eventResult != 0 || m_shutdown)
				{
					// Any nonzero result, or the stop flag that Shutdown sets, ends the loop.
					break;
				}

				// The whole area is copied, whatever the message length; receivers get arrays of
				// exactly m_sharedMemSize bytes.
				messageBytes = new Byte[m_sharedMemSize];
			
				// Copy message from shared memory to C# byte array
				Marshal.Copy(m_pMsg,messageBytes,0,m_sharedMemSize);
				// Queued before done is signalled, so the client waits until the data has been
				// captured.
				m_receiveQueue.Enqueue(messageBytes);

				// Signal client we're done reading from shared memory
				SetEvent(m_hDone);
			}
			while(true);

			// Logs the wait result that ended the loop.
			Application.Log.LogInfo("SharedMemory"+m_name,"Thread Exiting ("+eventResult+")");
		}
		#endregion
	}
}
