namespace SyriFen.HidService
{
	/// <summary>
	/// Finds the connected USB HID devices and hands out devices to read their buttons.
	/// </summary>
	public interface IHidService
	{
		/// <summary>
		/// Loads the plugins, reads the connected devices and starts watching for changes.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Stops watching for changes and shuts the plugins down.
		/// </summary>
		void Shutdown();

		/// <summary>
		/// Opens the device at the given path.
		/// </summary>
		IHidDevice GetDevice(string path);

		/// <summary>
		/// Closes a device got from GetDevice.
		/// </summary>
		void ReleaseDevice(IHidDevice dev);

		/// <summary>
		/// Gets the connected devices with their paths.
		/// </summary>
		HidDevicePathsDictionary ConnectedHidDevicesTable { get; }

		/// <summary>
		/// Fired when the set of connected devices changes.
		/// </summary>
		event ConnectedHidDevicesChangedHandler ConnectedHidDevicesChanged;
	}
}
