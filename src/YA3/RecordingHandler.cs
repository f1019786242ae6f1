using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// Handles the recording events of RecordingService.
	/// </summary>
	public delegate void RecordingHandler(object sender, RecordingEventArgs e);
}
