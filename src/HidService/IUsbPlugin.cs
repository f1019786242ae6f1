namespace SyriFen.HidService
{
	/// <summary>
	/// A plugin, loaded from a usbplugin.*.dll beside the application, that drives the USB
	/// devices it supports with its own controller.
	/// </summary>
	public interface IUsbPlugin
	{
		/// <summary>
		/// Called once after the plugin is loaded.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Called when the service shuts down.
		/// </summary>
		void Shutdown();

		/// <summary>
		/// Gets the name of the plugin.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the devices the plugin supports.
		/// </summary>
		HidDeviceInformation[] SupportedDevices { get; }

		/// <summary>
		/// Gets a controller for the device at the given path.
		/// </summary>
		IHidController GetController(string path, HidDeviceInformation info);
	}
}
