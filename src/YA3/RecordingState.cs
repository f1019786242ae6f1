using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// The states a Recorder moves through while a call is recorded.
	/// </summary>
	public enum RecordingState
	{
		stopped,
		starting,
		recording,
		pausing,
		paused,
		stopping
	}
}
