using System.Runtime.InteropServices;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// A document being handed to the native indexer: text pointer, read position, text length,
	/// field data pointer, then a dtsFileInfo. Built by NativeModule.DocumentSource_Construct,
	/// released by NativeModule.DocumentSource_Delete.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Size = 1640 )]
	internal struct DocumentSource
	{
	}
}
