namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// The window styles PIMConfigurationWindow sets or clears in its CreateParams.
	/// </summary>
	internal enum WS_
	{
		WS_MAXIMIZEBOX = 0x00010000,
		WS_MINIMIZEBOX = 0x00020000,
		WS_SYSMENU = 0x00080000
	}
}
