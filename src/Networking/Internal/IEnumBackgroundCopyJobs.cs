/*
 * COM binding that walks a set of background copy jobs in batches through Next, with Skip, Reset,
 * Clone and GetCount.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	[ComImport, Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IEnumBackgroundCopyJobs
	{
		[PreserveSig]
		int Next(uint count, ref IBackgroundCopyJob job, ref uint fetchedCount);
		[PreserveSig]
		int Skip(uint count);
		[PreserveSig]
		int Reset();
		[PreserveSig]
		int Clone(ref IEnumBackgroundCopyJobs jobs);
		[PreserveSig]
		int GetCount(ref uint count);
	}
}
