/*
 * COM bindings for the manager that creates, finds and enumerates jobs; JobType's order gives
 * Download 0, Upload 1, UploadReply 2.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	enum JobType
	{
		Download,
		Upload,
		UploadReply
	}

	[ComImport, Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyManager
	{
		[PreserveSig] int CreateJob([MarshalAs(UnmanagedType.LPWStr)] String name, JobType type, out Guid guid, out IBackgroundCopyJob job);
		/// <summary>
		/// Yields a raw pointer rather than a marshalled interface, so the caller must convert it.
		/// </summary>
		[PreserveSig] int GetJob(ref Guid guid, out IntPtr ptr);
		[PreserveSig] int EnumJobs(Int32 flags, ref IEnumBackgroundCopyJobs ptr);
		[PreserveSig] int GetErrorDescription(int error, int langID, [MarshalAs(UnmanagedType.LPWStr)] out string description);
	}
}
