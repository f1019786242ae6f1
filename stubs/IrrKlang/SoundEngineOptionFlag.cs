// Stand-in for IrrKlang.SoundEngineOptionFlag (the irrKlang sound library): options of an engine.
using System;

namespace IrrKlang
{
	[Flags]
	public enum SoundEngineOptionFlag
	{
		MultiThreaded = 0x01,
		MuteIfNotFocused = 0x02,
		LoadPlugins = 0x04,
		Use3DBuffers = 0x08,
		PrintDebugInfoToDebugger = 0x10,
		PrintDebugInfoToStdOut = 0x20,
		LinearRolloff = 0x40,
		DefaultOptions = MultiThreaded | LoadPlugins | Use3DBuffers | PrintDebugInfoToDebugger
	}
}
