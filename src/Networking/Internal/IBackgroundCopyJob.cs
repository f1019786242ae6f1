/*
 * COM bindings for a background copy job. IBackgroundCopyJob maps the job's vtable, so callers can
 * add files, drive the job through Suspend, Resume, Cancel and Complete, and read its state,
 * progress and notification settings. NotifyFlags bits are combined for SetNotifyFlags. Each
 * method returns its HRESULT as an int for the caller to check.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	internal struct NotifyFlags
	{
		/// <summary>
		/// Each flag is one bit, so 0x0001 | 0x0002 gives 0x0003, which asks for both notices.
		/// </summary>
		public const int BG_NOTIFY_JOB_TRANSFERRED = 0x0001;
		public const int BG_NOTIFY_JOB_ERROR = 0x0002;
		public const int BG_NOTIFY_DISABLE = 0x0004;
		public const int BG_NOTIFY_JOB_MODIFICATION = 0x0008;
		public const int BG_NOTIFY_FILE_TRANSFERRED = 0x0010;
	}

	[ComImport, Guid("37668D37-507E-4160-9316-26306D150B12"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IBackgroundCopyJob
	{
		/// <summary>
		/// Slots bind by declaration order, so every __v entry must stay; dropping one shifts each
		/// later call onto the wrong native method.
		/// </summary>
		[PreserveSig] int __v0();
		[PreserveSig] int AddFile([MarshalAs(UnmanagedType.LPWStr)] String remoteFile, [MarshalAs(UnmanagedType.LPWStr)] String localFile);
		[PreserveSig] int EnumFiles(ref IEnumBackgroundCopyFiles files);
		[PreserveSig] int Suspend();
		[PreserveSig] int Resume();
		[PreserveSig] int Cancel();
		[PreserveSig] int Complete();
		[PreserveSig] int GetId(out Guid guid);
		[PreserveSig] int GetType(out JobType type);
		[PreserveSig] int GetProgress(out BitsTransferProgress progress);
		[PreserveSig] int __v2();
		[PreserveSig] int GetState(out BitsTransferState state);
		[PreserveSig] int __v3();
		[PreserveSig] int __v4();
		[PreserveSig] int __v5();
		[PreserveSig] int __v6();
		[PreserveSig] int __v7();
		[PreserveSig] int __v8();
		[PreserveSig] int SetPriority(Int32 priority);
		[PreserveSig] int GetPriority(out int priority);
		[PreserveSig] int SetNotifyFlags(int flags);
		[PreserveSig] int __v11();
		[PreserveSig] int SetNotifyInterface(IBackgroundCopyCallback ptr);
		[PreserveSig] int GetNotifyInterface(out IBackgroundCopyCallback ptr);
		[PreserveSig] int SetMinimumRetryDelay(UInt32 retryDelaySeconds);
		[PreserveSig] int GetMinimumRetryDelay(out UInt32 retryDelaySeconds);
		[PreserveSig] int SetNoProgressTimeout(UInt32 noProgressTimeoutSeconds);
		[PreserveSig] int GetNoProgressTimeout(out UInt32 noProgressTimeoutSeconds);
	}
}
