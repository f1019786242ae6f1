// Stand-in for the library's sound device object (HxWave2Class, see WaveBridge): one sound card with a
// microphone (input, device type 0) and speakers (output 1, which also rings as alert 2). It keeps
// the device chosen, the volume and the microphone's mute of each type, plays nothing audible, and
// records the voice path as a WAV file of silence as long as the recording ran (pauses left out),
// written when the recording stops.
using System;
using System.Collections;
using System.IO;

namespace Stubs.WAVEAndSoftphoneLib
{
	public class Wave
	{
		private const int Input = 0;
		private const int SampleRate = 8000;
		private static readonly string[] inputs = { "Microphone" }, outputs = { "Speakers" };
		private readonly Hashtable chosen = new Hashtable(), volumes = new Hashtable(), playing = new Hashtable();
		private readonly Hashtable recordings = new Hashtable();	// file -> Recording
		private bool muted, voicePath;

		private class Recording
		{
			public TimeSpan Recorded;
			public DateTime Since = DateTime.Now;
			public bool Paused;
		}

		public void initialize(int mode)
		{
		}

		public void shutdown()
		{
			lock (this)
				foreach (string file in new ArrayList(this.recordings.Keys))
					this.stopRecording(file);
		}

		public DeviceNames getDeviceNames(int deviceType)
		{
			return new DeviceNames(deviceType == Input ? inputs : outputs);
		}

		public void setDeviceByName(int deviceType, string name)
		{
			lock (this)
				this.chosen[deviceType] = name;
		}

		public string getDeviceName(int deviceType)
		{
			lock (this)
				return (string)this.chosen[deviceType] ?? string.Empty;
		}

		/// <summary>The device of the type is the machine's default: none chosen, or the only one there is.</summary>
		public bool isDefaultDevice(int deviceType)
		{
			string name = this.getDeviceName(deviceType);
			return name.Length == 0 || Array.IndexOf(deviceType == Input ? inputs : outputs, name) == 0;
		}

		public void startVoicePath()
		{
			this.voicePath = true;
		}

		public void stopVoicePath()
		{
			this.voicePath = false;
		}

		public void muteInput()
		{
			this.muted = true;
		}

		public void unmuteInput()
		{
			this.muted = false;
		}

		public int getMuteInputState()
		{
			return this.muted ? 1 : 0;
		}

		public void setDeviceVolume(int deviceType, int percentOfMax)
		{
			lock (this)
				this.volumes[deviceType] = Math.Max(0, Math.Min(100, percentOfMax));
		}

		public int getDeviceVolume(int deviceType)
		{
			lock (this)
				return this.volumes.Contains(deviceType) ? (int)this.volumes[deviceType] : 50;
		}

		public void playFileToDevice(int deviceType, string filename, int looping)
		{
			lock (this)
				this.playing[deviceType] = filename;
		}

		public void stopPlayingToDevice(int deviceType)
		{
			lock (this)
				this.playing.Remove(deviceType);
		}

		public void pausePlayingToDevice(int deviceType)
		{
		}

		public void resumePlayingToDevice(int deviceType)
		{
		}

		public int getBufferDiscards(int deviceType)
		{
			return 0;
		}

		/// <summary>Starts recording into the file, or goes on with its recording when it is paused.</summary>
		public void startRecording(string filename)
		{
			lock (this)
			{
				Recording paused = (Recording)this.recordings[filename];
				if (paused != null && paused.Paused)
					this.pauseRecording(filename);
				else
					this.recordings[filename] = new Recording();
			}
		}

		/// <summary>Pauses the recording of the file, or goes on with it when it is paused.</summary>
		public void pauseRecording(string filename)
		{
			lock (this)
			{
				Recording recording = (Recording)this.recordings[filename];
				if (recording == null)
					return;
				if (!recording.Paused)
					recording.Recorded += DateTime.Now - recording.Since;
				recording.Since = DateTime.Now;
				recording.Paused = !recording.Paused;
			}
		}

		public void stopRecording(string filename)
		{
			lock (this)
			{
				Recording recording = (Recording)this.recordings[filename];
				if (recording == null)
					return;
				this.recordings.Remove(filename);
				if (!recording.Paused)
					recording.Recorded += DateTime.Now - recording.Since;
				int samples = (int)(recording.Recorded.TotalSeconds * SampleRate);
				using (BinaryWriter wav = new BinaryWriter(File.Create(filename)))
				{
					// RIFF header of 16-bit mono PCM, then the samples (silence)
					wav.Write(new char[] { 'R', 'I', 'F', 'F' });
					wav.Write(36 + samples * 2);
					wav.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
					wav.Write(16);
					wav.Write((short)1);
					wav.Write((short)1);
					wav.Write(SampleRate);
					wav.Write(SampleRate * 2);
					wav.Write((short)2);
					wav.Write((short)16);
					wav.Write(new char[] { 'd', 'a', 't', 'a' });
					wav.Write(samples * 2);
					wav.Write(new byte[samples * 2]);
				}
			}
		}
	}
}
