namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// Download control flags the browser control reads from the ambient property
	/// DISPID_AMBIENT_DLCONTROL (mshtmdid.h).
	/// </summary>
	public enum DLCTL
	{
		DLIMAGES = 0x00000010,
		NO_SCRIPTS = 0x00000080,
		NO_JAVA = 0x00000100,
		NO_FRAMEDOWNLOAD = 0x00001000,
		SILENT = 0x40000000
	}
}
