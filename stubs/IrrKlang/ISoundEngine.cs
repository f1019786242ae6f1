// Stand-in for IrrKlang.ISoundEngine (the irrKlang sound library): a sound device that plays nothing
// audible but reports what it was asked to play, on which device, and whether it is still playing.
using System;
using System.Collections.Generic;
using System.IO;

namespace IrrKlang
{
	public class ISoundEngine
	{
		private readonly string deviceID;
		private readonly List<string> soundSources = new List<string>();
		private readonly List<string> played = new List<string>();
		private readonly Dictionary<string, DateTime> playing = new Dictionary<string, DateTime>();

		/// <summary>
		/// An engine on the machine's default device.
		/// </summary>
		public ISoundEngine() : this(SoundOutputDriver.AutoDetect, SoundEngineOptionFlag.DefaultOptions, string.Empty)
		{
		}

		public ISoundEngine(SoundOutputDriver driver, SoundEngineOptionFlag options, string deviceID)
		{
			this.deviceID = deviceID ?? string.Empty;
		}

		/// <summary>
		/// The device this engine plays on; empty for the default device.
		/// </summary>
		public string DeviceID
		{
			get { return deviceID; }
		}

		/// <summary>
		/// Every file this engine was asked to play, in order.
		/// </summary>
		public string[] PlayedSounds
		{
			get { lock (played) return played.ToArray(); }
		}

		/// <summary>
		/// A looped sound plays until StopAllSounds; any other until its length (read from a WAV
		/// header where the file has one) has passed.
		/// </summary>
		public void Play2D(string soundFileName, bool playLooped)
		{
			lock (played)
			{
				if (!soundSources.Contains(soundFileName))
					soundSources.Add(soundFileName);
				played.Add(soundFileName);
				playing[soundFileName] = playLooped ? DateTime.MaxValue : DateTime.Now + GetLength(soundFileName);
			}
		}

		public bool IsCurrentlyPlaying(string soundName)
		{
			lock (played)
			{
				DateTime end;
				return playing.TryGetValue(soundName, out end) && end > DateTime.Now;
			}
		}

		public void StopAllSounds()
		{
			lock (played) playing.Clear();
		}

		public void RemoveAllSoundSources()
		{
			lock (played)
			{
				playing.Clear();
				soundSources.Clear();
			}
		}

		public int SoundSourceCount
		{
			get { lock (played) return soundSources.Count; }
		}

		private static TimeSpan GetLength(string fileName)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
				{
					if (reader.BaseStream.Length < 44)
						return TimeSpan.Zero;
					reader.BaseStream.Position = 28;
					int bytesPerSecond = reader.ReadInt32();
					if (bytesPerSecond <= 0)
						return TimeSpan.Zero;
					return TimeSpan.FromSeconds((double)(reader.BaseStream.Length - 44) / bytesPerSecond);
				}
			}
			catch (IOException)
			{
				return TimeSpan.Zero;
			}
			catch (UnauthorizedAccessException)
			{
				return TimeSpan.Zero;
			}
		}
	}
}
