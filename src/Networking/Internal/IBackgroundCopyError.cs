using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// Derived from decompiling quartz.dll with ildasm.exe on 11/26/03.
	/// </summary>
	[ComImport, Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81"), 
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyError
	{
		/// <summary>
		/// Reports the error context and HRESULT together as two uints; compare them with
		/// BitsError.
		/// </summary>
		[PreserveSig]
		int GetError(out uint context, out uint errorcode);
	}
}
