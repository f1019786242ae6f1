using System.Runtime.InteropServices;

namespace SyriFen.YA3.Interop
{
	/// <summary>
	/// The frame window of an in-place active object (oleidl.h). The host only passes it on, so no
	/// member is declared.
	/// </summary>
	[ComImport, Guid("00000116-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleInPlaceFrame
	{
	}
}
