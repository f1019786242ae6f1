namespace SyriFen.YA3.PopupWindow
{
	/// <summary>
	/// Sets up the popup's buttons on the UI thread; true shows the callback buttons.
	/// </summary>
	internal delegate void SetupPopupButtonsDelegate(bool isCallback);
}
