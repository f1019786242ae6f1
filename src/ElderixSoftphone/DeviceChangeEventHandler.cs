/*
 * Declares the callback signature for sound-device list change notifications.
 */
namespace SyriFen.ElderixSoftphone
{
	public delegate void DeviceChangeEventHandler(DeviceChangeEventArgs args);
}
