namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// Flags of DOCHOSTUIINFO.dwFlags (mshtmhst.h).
	/// </summary>
	public enum DOCHOSTUIFLAG
	{
		DIALOG = 0x00000001,
		NO3DBORDER = 0x00000004,
		SCROLL_NO = 0x00000008,
		DISABLE_SCRIPT_INACTIVE = 0x00000010
	}
}
