/*
 * Chooses on every access between NullSoundDevice and the real Sound singleton based on a static
 * flag that starts true, and forwards Restart to the selected instance.
 */
namespace SyriFen.ElderixSoftphone
{
	public class SoundFactory
	{

		static bool usingNullWaveDevice = true;

		/// <summary>
		/// Reading SoundInstance after setting the flag creates the chosen singleton at once; for
		/// Sound that initializes the COM objects and starts the watcher thread.
		/// </summary>
		public static void Configure(bool useNullWaveDevice)
		{
			usingNullWaveDevice = useNullWaveDevice;

			// Ensure we've grabbed an instance:
			var si = SoundInstance;
		}

		public static void Restart()
		{
			ISound si = SoundInstance;
			if (si != null)
			{
				Application.Log.LogInfo("Sound", "Restarting sound module");
				si.Restart();
			}
		}

		public static ISound SoundInstance
		{
			get
			{
				if (usingNullWaveDevice)
					return NullSoundDevice.Instance;
				else
					return Sound.Instance;
			}
		}
	}
}
