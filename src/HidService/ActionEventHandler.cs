namespace SyriFen.HidService
{
	/// <summary>
	/// Handles the ActionRequested event of a device.
	/// </summary>
	public delegate void ActionEventHandler(object sender, HidButtonActionEventArgs args);
}
