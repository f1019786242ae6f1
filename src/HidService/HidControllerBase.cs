#region Using Directives

using System;
using System.IO;
using System.Text;
using Microsoft.Win32.SafeHandles;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// This is the code for Base HID protocol implementation
    /// provides a base class for communication between USB HID 
    /// enabled devices and the system. 
	/// </summary>
	internal class HidControllerBase : IDisposable
	{
        #region Public Properties

        /// <summary>
        /// Gets the Vendor name string for the device.
        /// </summary>
        public string VendorName
        {
            get { return vendorName; }
        }
            
        /// <summary>
        /// Gets the Product name string for the device.
        /// </summary>
        public string ProductName
        {
            get { return productName; }
        }
		
        /// <summary>
        /// Gets or sets the Fully Qualified Device Path.
        /// </summary>
        public string DevicePath
        {
            get { return devicePath; }
            set 
            {
                // A handle that HidCloseFile has reset to zero means closed. Any other value,
                // including one left by a failed open, blocks the change.
                if (readWriteHandle != IntPtr.Zero)
                {
                    throw new InvalidOperationException("Can't change USB device path once device is opened");
                }

                devicePath = value; 
            }
        }

		#endregion

		#region Protected Properties

        /// <summary>
        /// Allows controller logic over Async read/write access.
        /// You should design a synchronous logic to satisfy
        /// syncronized access to the HidController logic.
        /// This is exposed for advanced users that need
        /// to do comples reads and writes from the
        /// device via the Device Controller.
        /// </summary>
        protected FileStream AsyncStream
        {
            get { return asyncStream; }
        }
		#endregion
		
        #region IDisposable Methods
        /// <summary>
		/// Clean up the unmanaged resources.
		/// </summary>
		~HidControllerBase()
		{
            // This runs Dispose(), which passes true, so the finalizer takes the same locked close
            // as an explicit Dispose.
            Dispose();
		}

        /// <summary>
        /// Returns HID_ATTRIBUTES structure 
        /// </summary>
        protected HIDD_ATTRIBUTES HiddAttributes 
        {
            get { return hiddAttributes; }
        }

        /// <summary>
        /// Returns PREPARSED_DATA structure 
        /// </summary>
        protected IntPtr PreparsedData 
        {
            get { return preparsedData; } 
        }

        /// <summary>
        /// Returns HIDP_CAPS structure 
        /// </summary>
        protected HIDP_CAPS Capabilities 
        {
            get { return capabilities; }
        }

        /// <summary>
        /// Max Usage List length
        /// </summary>
        protected uint UsageLength 
        {
            get { return usageLength; }
        }

		#endregion

        #region Constructors

		/// <summary>
		/// Used when acquireing using the HidService Library.
		/// </summary>
		protected HidControllerBase()
		{
		}

        /// <summary>
        /// Creates an instance of the controller.
        /// </summary>
        /// <param name="devicePath">Device Path found from GUID query against HID Device.</param>
        public HidControllerBase(string devicePath)
        {
			// A null path is rejected at construction, so HidOpenFile never passes null to
			// CreateFile.
			if (devicePath == null)
			{
                throw new ArgumentException("devicePath must not be null");
			}
			this.devicePath = devicePath;
        }
        #endregion

		#region Public Methods

        /// <summary>
        /// This always passes true. The unlocked branch of Dispose(bool) is reached only by a
        /// caller that passes false directly.
        /// </summary>
        public void Dispose()
		{
            Dispose(true);
		}


        #region Protected Methods

        /// <summary>
        /// Opens file for both async and non-async IO.
        /// Performs HIDD_ATTRIBUTES query, and some initialization
        /// calls for preparsed comm below.
        /// </summary>
        /// <param name="bEnableReading">Whether or not to allocate an asynchronous read stream.</param>
        public virtual void HidOpenFile(bool bEnableReading)
        {
            bool success = false;
            // The lock is reentrant, so the HidCloseFile call in the finally block can take it
            // again on this thread.
            lock (syncLock)
            {
                try
                {
                    // open the device with Blocking
                    readWriteHandle = Kernel32Dll.CreateFile(devicePath,
                        FileAccess.ReadWrite,
                        FileShare.ReadWrite,
                        0,
                        FileMode.Open,
                        0,
                        IntPtr.Zero);

                    if (readWriteHandle == HidSupport.INVALID_HANDLE_VALUE)
                    {
                        throw new HidException("Error opening read handle");
                    }

                    if (bEnableReading)
                    {
                        asyncHandle = Kernel32Dll.CreateFile(devicePath,
                            FileAccess.ReadWrite,
                            FileShare.ReadWrite,
                            0,
                            FileMode.Open,
                            HidSupport.FILE_FLAG_OVERLAPPED,
                            IntPtr.Zero);

                        if (asyncHandle == HidSupport.INVALID_HANDLE_VALUE)
                        {
                            throw new HidException("Error opening async handle");
                        }

                        // Open a Filestream for Async. Mono wraps only handles it opened itself, so
                        // there the stream opens the device path.
                        asyncStream = System.Environment.OSVersion.Platform != PlatformID.Unix
                            ? new FileStream(new SafeFileHandle(asyncHandle, false),
                            FileAccess.ReadWrite,
                            DEFAULT_STREAM_BUFFER_SIZE,
                            true)
                            : new FileStream(devicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, DEFAULT_STREAM_BUFFER_SIZE, true);
                    }

                    // Get Manufacturer, and Product Strings
                    StringBuilder buffer = new StringBuilder(512);
                    Hid.HidD_GetManufacturerString(readWriteHandle, buffer, (uint)buffer.Capacity);
                    vendorName = buffer.ToString();

                    Hid.HidD_GetProductString(readWriteHandle, buffer, (uint)buffer.Capacity);
                    productName = buffer.ToString();

                    // Query hiddAttributes
                    hiddAttributes = new HIDD_ATTRIBUTES(); 
                    // The attributes object is a class marshalled as an out pointer, so the call
                    // fills this instance in place.
                    if (!Hid.HidD_GetAttributes(readWriteHandle, HiddAttributes))
                    {
                        throw new HidException("Error obtaining HIDD_ATTRIBUTES");
                    }

                    // Query preparsedData
                    IntPtr tempPreparsedData = IntPtr.Zero;
                    bool retVal = Hid.HidD_GetPreparsedData(readWriteHandle, ref tempPreparsedData);
                    // This is stored before the result is checked, so the finally block still
                    // frees whatever pointer the call returned.
                    preparsedData = tempPreparsedData;
                    if (!retVal)
                    {
                        throw new HidException("Error obtaining PreparsedData");
                    }

                    // Query capabilities.
                    capabilities = new HIDP_CAPS();
                    // This fills the capabilities object in place.
                    Hid.HidP_GetCaps(PreparsedData, Capabilities);

                    // For extended usage queries using HidGetUsagesEx we need
                    // to allocate this array for button usages & need to know
                    // the size of the array...
                    usageLength = Hid.HidP_MaxUsageListLength(HIDP_REPORT_TYPE.HidP_Input, 0, PreparsedData);

                    success = true;
                }
                catch (Exception ex)
                {
                    // A HidException passes through unchanged and any other failure is wrapped, so
                    // callers only ever see HidException.
                    if (ex is HidException)
                    {
                        throw;
                    }

                    throw new HidException("Error opening HID device", ex);
                }
                finally
                {
                    // On any failure, whatever was opened so far is released before the exception
                    // leaves.
                    if (!success)
                    {
                        HidCloseFile();
                    }
                }
            }
        }

        /// <summary>
        /// Close the Handles and free allocated memory.
        /// </summary>
        public virtual void HidCloseFile()
        {
            // reset these
            usageLength = 0;
            // These are cleared outside the lock. Only the handles and the preparsed data are
            // guarded.
            capabilities = null;
            hiddAttributes = null;

            lock (syncLock)
            {
                // Clean up the unmanaged resources.
                if (PreparsedData != IntPtr.Zero)
                {
                    Hid.HidD_FreePreparsedData(PreparsedData);
                    // It is zeroed after freeing so a repeated close does not free it twice.
                    preparsedData = IntPtr.Zero;
                }

                // close the streams
                if (AsyncStream != null)
                {
                    // The stream does not own asyncHandle, so closing it frees only the managed
                    // wrapper.
                    AsyncStream.Close();
                }
                asyncStream = null;						

                // Both zero and INVALID_HANDLE_VALUE count as no handle. Zeroing after CloseHandle
                // makes repeated calls no-ops.
                if (asyncHandle != HidSupport.INVALID_HANDLE_VALUE && asyncHandle != IntPtr.Zero)
                {
                    Kernel32Dll.CloseHandle(asyncHandle);
                    asyncHandle = IntPtr.Zero;
                }

                if (readWriteHandle != HidSupport.INVALID_HANDLE_VALUE && readWriteHandle != IntPtr.Zero)
                {
                    Kernel32Dll.CloseHandle(readWriteHandle);
                    readWriteHandle = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Synchronously writes the given bytes to the device, blocking
        /// until the write completes.
        /// </summary>
        /// <param name="bytes">Pointer to bytes to be written to the HID device.</param>
        /// <param name="length">Length in bytes to be written.</param>
        public virtual void HidWrite(byte[] bytes, int length)
        {
            uint bytesWritten = 0;
            // This blocks on the non-overlapped handle. The result and bytesWritten are ignored.
            // length should not exceed bytes.Length.
            Kernel32Dll.WriteFile(readWriteHandle,
                bytes,
                (uint)length,
                ref bytesWritten,
                IntPtr.Zero);
        }
        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// This method performs the dispose action. Expects to
        /// provide actions to a given disposing context. 
		/// If true, perform managed object disposal on objects.
        /// else just dispose of unmanaged.
        /// </summary>
        public virtual void Dispose(bool disposing)
		{			
            // Let go of local member.
            if (disposing)
            {
                // Only one thread at a time may touch these handles, so take
                // the lock before cleaning them up.
                lock (syncLock)
                {
                    // HidCloseFile takes the same lock again on this thread, which the reentrant
                    // lock allows.
                    if (readWriteHandle != IntPtr.Zero)
                    {
                        HidCloseFile();
                    }
                }
            }
            // This Controller is disposing, typically from the finalizer.
            else
            {
                // This is the same close without the outer lock. HidCloseFile still takes the lock
                // itself.
                if (readWriteHandle != IntPtr.Zero)
                {
                    HidCloseFile();
                }
            }
		}

        #endregion
        #region Private methods

        #endregion

        #region Member Variables

        /// <summary>
        /// Size of the default buffer for async reads.
        /// </summary>
        private const int DEFAULT_STREAM_BUFFER_SIZE = 0x100; // default is 256 bytes (0x100)

        /// <summary>
        /// The path to the HID device.
        /// </summary>
        private string  devicePath;
        
        /// <summary>
        /// Used to grab the Vendor ID, Product ID, and Version Number
        /// </summary>
        private HIDD_ATTRIBUTES         hiddAttributes;

        /// <summary>
        /// Used to cleanup allocated memory form HidGetPreparsedData call
        /// </summary>
        private IntPtr                  preparsedData;

        /// <summary>
        /// Interesting device capabilities...
        /// This backs the updaters below for links to public ro properties
        /// </summary>
        private HIDP_CAPS               capabilities;

        /// <summary>
        /// Used to allocate the array for usages for the buttons
        /// </summary>
        private uint                    usageLength;

        /// <summary>
        /// Synchronous handle.
        /// </summary>
        private IntPtr readWriteHandle = IntPtr.Zero;

        /// <summary>
        /// Asynchronous handle.
        /// </summary>
        private IntPtr asyncHandle = IntPtr.Zero;

        /// <summary>
        /// Used for asynchronous reads.
        /// </summary>
        private FileStream asyncStream;

        /// <summary>
        /// Our synchronization object.
        /// </summary>
        private object syncLock = new object();

        /// <summary>
        /// Vendor name for the HID Controller.
        /// </summary>
        private string vendorName;
        
        /// <summary>
        /// Product name for the HID Controller.
        /// </summary>
        private string productName;

        #endregion
	}
}
