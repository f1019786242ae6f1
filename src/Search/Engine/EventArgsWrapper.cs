using System.Runtime.InteropServices;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Native holder of a GCHandle to the DtsSearchEngine that raises a job's events.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Size = 4 )]
	internal struct EventArgsWrapper
	{
	}
}
