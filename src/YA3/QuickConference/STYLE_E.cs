namespace SyriFen.YA3.QuickConference
{
	/// <summary>
	/// The window styles QCConfigurationWindow sets or clears in its CreateParams.
	/// </summary>
	internal enum STYLE_E
	{
		WS_MAXIMIZEBOX = 0x00010000,
		WS_MINIMIZEBOX = 0x00020000,
		WS_SYSMENU = 0x00080000
	}
}
