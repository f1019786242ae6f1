using System.Runtime.InteropServices;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Native holder of a GCHandle to the job (JobBase) a native callback reports to.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Size = 4 )]
	internal struct EngineParameterWrapper
	{
	}
}
