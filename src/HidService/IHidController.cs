namespace SyriFen.HidService
{
	#region Using Directives

	using System;

	#endregion

	/// <summary>
	/// Opens a HID device and reports its raw button presses. HidController is the default one;
	/// a USB plugin may supply its own for the devices it supports.
	/// </summary>
	public interface IHidController
	{
		/// <summary>
		/// Opens the device, and starts reading it when bEnableReading is true.
		/// </summary>
		void Open(bool bEnableReading);

		/// <summary>
		/// Closes the device.
		/// </summary>
		void Close();

		/// <summary>
		/// Gets if the device is opened or not.
		/// </summary>
		bool Opened { get; }

		/// <summary>
		/// Gets the information of the opened device.
		/// </summary>
		IHidDeviceInformation HidDeviceInformation { get; }

		/// <summary>
		/// Gets the device path to the HID device.
		/// </summary>
		string HidDevicePath { get; }

		/// <summary>
		/// Fired when a button is pressed.
		/// </summary>
		event HidButtonPressHandler ButtonPressed;

		/// <summary>
		/// Fired when the device disconnects.
		/// </summary>
		event EventHandler Disconnected;
	}
}
