using System;
using System.Runtime.InteropServices;

namespace SyriFen.Networking.Internal
{
	/// <summary>
	/// The BITS job manager coclass, reached through IBackgroundCopyManager: "new
	/// BackgroundCopyManager()" creates BackgroundCopyManagerClass and returns its interface.
	/// </summary>
	[ComImport, Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C"), CoClass(typeof(BackgroundCopyManagerClass))]
	interface BackgroundCopyManager : IBackgroundCopyManager
	{
	}

	[ComImport, Guid("4991D34B-80A1-4291-83B6-3328366B9097")]
	class BackgroundCopyManagerClass
	{
	}
}
