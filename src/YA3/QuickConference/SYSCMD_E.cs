namespace SyriFen.YA3.QuickConference
{
	/// <summary>
	/// The WM_SYSCOMMAND commands QCConfigurationWindow routes to its own close and minimize.
	/// </summary>
	internal enum SYSCMD_E
	{
		SC_MINIMIZE = 0xF020,
		SC_CLOSE = 0xF060
	}
}
