using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// A call recording, known by the file it is written to.
	/// </summary>
	public interface IRecording
	{
		string FileName { get; }
	}
}
