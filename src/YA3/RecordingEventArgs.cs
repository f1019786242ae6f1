/*
 * Carries one IRecording as the payload of a recording-related event.
 */
using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for RecordingEventArgs.
	/// </summary>
	public class RecordingEventArgs : EventArgs
	{
        /// <summary>
        /// Set only by the constructor; null is stored as given.
        /// </summary>
        private readonly IRecording recording;

        public RecordingEventArgs(IRecording recording)
		{
			this.recording = recording;
		}

        public IRecording Recording
		{
			get{return recording;}
		}
    
    }
}
