using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// Slot order matches the COM enumerator and must not be rearranged.
	/// </summary>
	[ComImport, Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IEnumBackgroundCopyFiles
	{
		[PreserveSig]
		int Next(uint count, ref IBackgroundCopyFile file, ref uint fetchedCount);
		[PreserveSig]
		int Skip(uint count);
		[PreserveSig]
		int Reset();
		[PreserveSig]
		int Clone(ref IEnumBackgroundCopyFiles files);
		[PreserveSig]
		int GetCount(ref uint count);
	}
}
