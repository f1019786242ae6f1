namespace SyriFen.YA3.QuickConference
{
	/// <summary>
	/// The window message QCConfigurationWindow handles in its WndProc.
	/// </summary>
	internal enum WINMSG_E
	{
		WM_SYSCOMMAND = 0x0112
	}
}
