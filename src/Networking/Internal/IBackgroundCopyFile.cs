/*
 * COM view of one file in a BITS job, giving its remote name, local name and progress as
 * HRESULT-returning calls.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// Method order must match the native interface, because calls go by vtable slot.
	/// </summary>
	[ComImport, Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A"), 
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyFile
	{
		[PreserveSig]
		int GetRemoteName([MarshalAs(UnmanagedType.LPWStr)]ref string name);

		[PreserveSig]
		int GetLocalName([MarshalAs (UnmanagedType.LPWStr)]ref string name);

		//BG_FILE_PROGRESS*
		[PreserveSig]
		int GetProgress(ref FileProgress progress);
	}
}
