namespace SyriFen.YA3.Services
{
	/// <summary>
	/// Handles a DTMF key pressed on a headset or handset.
	/// </summary>
	public delegate void DTMFButtonPressEventHandler(object sender, DTMFButtonPressEventArgs args);
}
