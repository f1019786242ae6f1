namespace SyriFen.HidService
{
	/// <summary>
	/// Handles the ButtonPressed event of a controller.
	/// </summary>
	public delegate void HidButtonPressHandler(object sender, HidButtonPressEventArgs args);
}
