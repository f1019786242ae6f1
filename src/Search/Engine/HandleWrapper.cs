using System.Runtime.InteropServices;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Native holder of a GCHandle to a managed object.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Size = 4 )]
	internal struct HandleWrapper
	{
	}
}
