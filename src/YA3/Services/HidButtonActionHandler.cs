using SyriFen.HidService;

namespace SyriFen.YA3.Services
{
	/// <summary>
	/// Carries out the action a headset or handset button is programmed for.
	/// </summary>
	public delegate void HidButtonActionHandler(HidButtonAction action);
}
