namespace SyriFen.HidService
{
	/// <summary>
	/// Handles the ConnectedHidDevicesChanged event of the service.
	/// </summary>
	public delegate void ConnectedHidDevicesChangedHandler(object sender, ConnectedHidDevicesChangedEventArgs args);
}
