using System.Runtime.InteropServices;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// The native side of a managed IDataSource: a GCHandle to the source in its first 4 bytes.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Size = 4 )]
	internal struct DataSource
	{
	}
}
