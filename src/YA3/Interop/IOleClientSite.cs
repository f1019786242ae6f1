using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// The site an embedded OLE object talks to in its container (oleidl.h).
	/// </summary>
	[ComImport, Guid("00000118-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleClientSite
	{
		[PreserveSig]
		int SaveObject();

		[PreserveSig]
		int GetMoniker(int dwAssign, int dwWhichMoniker, [MarshalAs(UnmanagedType.Interface)] out object ppmk);

		[PreserveSig]
		int GetContainer(out IOleContainer ppContainer);

		[PreserveSig]
		int ShowObject();

		[PreserveSig]
		int OnShowWindow(int fShow);

		[PreserveSig]
		int RequestNewObjectLayout();
	}
}
