#region Using Directives

using System;
using System.IO;
using System.Threading;

#endregion

namespace SyriFen.HidService
{
	/// <summary>
    /// This class uses the HidControllerBase class to initiate
    /// a connection with a USB HID enabled device.
	/// This is most suitable for simple, Async, single button pressed devices.
    /// </summary>
	internal class HidController : HidControllerBase, IHidController
	{
        #region Constructors

		/// <summary>
		/// Used when extending with the base for acquireing using the HidService Library.
		/// This should be updated via. HidOpenFile before use.  This was intended to
		/// support extended usage of HidControllerBase.
		/// </summary>
		public HidController()
		{
		}
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="devicePath">Device Path for the device controlled by the this HidController.</param>
        public HidController(string devicePath) : base(devicePath) {}
        #endregion

        #region IDisposable Methods
        /// <summary>
        /// Close runs first so opened is false before the base frees the handles. The base closes
        /// again only if the handle is still nonzero.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && opened)
            {
                Close();
            }

            base.Dispose (disposing);
        }
        #endregion

        #region Protected Methods

        public override void HidWrite(byte[] bytes, int length)
        {
            // While not opened, writes are dropped silently rather than throwing.
            if (!opened)
            {
                return;
            }

            
            base.HidWrite (bytes, length);
        }


        /// <summary>
        /// Calls ReadFile async to read a single HID frame see ReadCallback 
        /// </summary>
        private void Read()
        {
            if (opened)
            {
                try
                {
                    // Only one read is outstanding at a time, and ReadCallback queues the next
                    // one. A failure to start a read is reported as a disconnect.
                    AsyncStream.BeginRead(readBuffer,
                        0,
                        readBuffer.Length,
                        new AsyncCallback(ReadCallback),
                        readStateObject);
                }
                catch(Exception)
                {
                    RaiseDisconnected();
                }
            }
        }
        /// <summary>
        /// Callback fired after Async ReadFile completes.
        /// Any failed read is treated as a disconnect.
        /// </summary>
        /// <param name="asyncResult">Async result.</param>
        private void ReadCallback(IAsyncResult asyncResult)
        {
            uint bytesRead = 0;

            try
            {
                // Close nulls the stream, so a callback that completes after closing stops here
                // without queueing another read.
                if (AsyncStream == null)
                {
                    return;
                }

                // On successful read process the data
                bytesRead = (uint)AsyncStream.EndRead(asyncResult);
            }
            catch(Exception)
            {
                // Don't schecdule another read, we need to close the file.
                RaiseDisconnected();
                return;
            }
            
            // Decode and handler errors are swallowed so the finally block always queues the next
            // read. Read does nothing once opened is false.
            try
            {
                // Get usage data from the POST report
                USAGE_AND_PAGE[] usages = new USAGE_AND_PAGE[UsageLength];
                // On input this is the array capacity. HidP_GetUsagesEx overwrites it with the
                // number of usages actually down in this report.
                uint usageLength = (uint)usages.Length;

               	// hid.dll report function to get the current "down" (pressed) Usages for all buttons.
				if (Hid.HidP_GetUsagesEx(
					HIDP_REPORT_TYPE.HidP_Input,
					0,
					usages,
					ref usageLength,
					PreparsedData,
                    readBuffer,
					bytesRead) == HidSupport.HIDP_STATUS_SUCCESS)
				{
					// Process the button usages
                    if (usageLength > 0)
                    {
                        // Each usage that is down goes through RaiseButtonPress, so a chord of
                        // several buttons raises at most one event.
                        for (int i = 0; i < (int)usageLength; i++)
                        {
						    // This may be null, so...
                            if (ButtonPressed != null)
                            {
                                RaiseButtonPress(this, new HidButtonPressEventArgs(usages[i].UsagePage, usages[i].Usage));
                            }
                        }
                    }
				}
            }
            catch(Exception)
            {
            }                
            finally
            {
                // Schedule additional reads!!!!! - Must be called for next read to happen!
                Read();
            }
        }

        /// <summary>
        /// This debounces across all buttons. Only the first press after 150 ms of quiet is raised,
        /// and each later press restarts the window. For presses at 0, 100 and 200 ms, only the one
        /// at 0 ms is raised, and the next raised press must come at 350 ms or later.
        /// </summary>
        protected virtual void RaiseButtonPress(object sender, HidButtonPressEventArgs args)
        {
            bool firePressed = false;

            lock (pendingButtonPressSync)
            {
                if (pendingButtonPressTimer == null)
                {
                    pendingButtonPressTimer = new Timer(PendingButtonPressTimeout, null, PENDING_TIMER_INTERVAL, Timeout.Infinite);
                    firePressed = true;
                }
                else
                {
                    pendingButtonPressTimer.Change(PENDING_TIMER_INTERVAL, Timeout.Infinite);
                }
            }

            if (firePressed && ButtonPressed != null)
            {
                // The event is raised outside the lock so handlers cannot block the timer callback
                // that ends the window.
                ButtonPressed(this, args);
            }
        }

        private void PendingButtonPressTimeout(object state)
        {
            lock (pendingButtonPressSync)
            {
                // The timer is disposed and cleared under the lock, so the next press creates a
                // fresh timer and is raised.
                pendingButtonPressTimer.Dispose();
                pendingButtonPressTimer = null;
            }
        }

        /// <summary>
        /// This value is in milliseconds.
        /// </summary>
        private const int PENDING_TIMER_INTERVAL = 150;
        private Timer pendingButtonPressTimer;

        private object pendingButtonPressSync = new object();

        private void RaiseDisconnected()
        {
            // Opened becomes false here. Open sets reading back to true.
            reading = false;

            if (Disconnected != null)
            {
                Disconnected(this, System.EventArgs.Empty);
            }
        }
        #endregion

        #region Public Methods


        public void Open(bool bEnableReading)
        {
            // HidOpenFile throws on failure, so opened stays false and no read is queued.
            HidOpenFile(bEnableReading);
            // This must be set before the first Read, because Read does nothing while opened is
            // false.
            reading = true;
            opened = true;

            // Schedule first read
            if(bEnableReading)
            {
                Read();
            }
        }


        public void Close()
        {
            // Don't close the async stream until this calls back!  It is
            // poorly closed if it is attempted before the callback.
            opened = false;

            HidCloseFile();				
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Event fires when a any button is pressed.
        /// </summary>
		public event HidButtonPressHandler ButtonPressed;

		/// <summary>
		/// Event fires when the hid controller node disconnects.
		/// </summary>
		public event System.EventHandler Disconnected;

        #endregion

        #region Public Properies

        /// <summary>
        /// Gets the <see cref="HidDeviceInformation"/> for the device.
        /// </summary>
        public IHidDeviceInformation HidDeviceInformation
        {
            get
            {
                // The info is built once from the attributes and strings read at open, then
                // cached.
                if (opened)
                {
                    if (deviceInfo == null)
                    {
                        deviceInfo = new HidDeviceInformation(HiddAttributes.VendorID,
                            VendorName,
                            HiddAttributes.ProductID,
                            ProductName,
                            HiddAttributes.VersionNumber);
                    }
                    return deviceInfo;
                }

                throw new HidException("Can not query HidDeviceInformation when device is not opened.");
            }
        }


        /// <summary>
        /// Gets if the device is opened or not.
        /// </summary>
        public bool Opened
        {
            // This is true only while the controller is open and no read failure has been
            // reported.
            get { return opened && reading; }
        }

        /// <summary>
        /// Gets the device path to the HID device.
        /// </summary>
        public string HidDevicePath
        {
            get { return DevicePath; }
        }

        #endregion
        
        #region Member Variables

        /// <summary>
        /// This is used for asynchronous buffered reads of the HidController.
        /// </summary>
        private byte[] readBuffer = new byte[256];

        /// <summary>
        /// Used to provide state to an async call.
        /// </summary>
        private object readStateObject = new object();
        
        /// <summary>
        /// Whether or not the controller is opened.
        /// </summary>
        private bool opened         = false;

        /// <summary>
        /// Determines to read or not.
        /// </summary>
        private bool reading = true;

        /// <summary>
        /// Cached device information.
        /// </summary>
        private HidDeviceInformation deviceInfo;
        #endregion
	}
}
