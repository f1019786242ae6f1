namespace SyriFen.HidService
{
	#region Using Directives

	using System;

	#endregion

	/// <summary>
	/// An opened HID device that turns its button presses into actions.
	/// </summary>
	public interface IHidDevice
	{
		/// <summary>
		/// Gets the device information.
		/// </summary>
		IHidDeviceInformation DeviceInformation { get; }

		/// <summary>
		/// Gets or sets the button to action mapping for this device.
		/// </summary>
		HidButtonsDictionary ButtonsMapping { get; set; }

		/// <summary>
		/// Gets the device path for this device.
		/// </summary>
		string DevicePath { get; }

		/// <summary>
		/// Gets whether the device is connected or not.
		/// </summary>
		bool Connected { get; }

		/// <summary>
		/// Fired when an action is requested for a button press.
		/// </summary>
		event ActionEventHandler ActionRequested;

		/// <summary>
		/// Fired when the device becomes disconnected.
		/// </summary>
		event EventHandler Disconnected;
	}
}
