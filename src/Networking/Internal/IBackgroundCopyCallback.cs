/*
 * COM callback interface that the BITS service calls when a job finishes, fails or changes. Each
 * method returns its HRESULT directly.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// Dervived from C:\Program Files\Microsoft Platform SDK\Include\BitsMsg.h 
	/// on 11/24/03.
	/// </summary>
	[ComImport, Guid("97EA99C7-0186-4AD4-8DF9-C5B4E0ED6B22"), 
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyCallback
	{
		/// <summary>
		/// For a ComImport interface, these methods must stay in the native vtable order.
		/// </summary>
		[PreserveSig]
		int JobTransferred(IBackgroundCopyJob job);
		[PreserveSig]
		int JobError(IBackgroundCopyJob job, IntPtr error);
		[PreserveSig]
		int JobModification(IBackgroundCopyJob job, uint reserved);
	}
}
