// Stand-in for IrrKlang.ISoundDeviceList (the irrKlang sound library): the sound output devices of
// the machine. There is no sound hardware here, so the list holds what a test or the host adds to
// Devices (an ID and a description each).
using System.Collections.Generic;

namespace IrrKlang
{
	public class ISoundDeviceList
	{
		/// <summary>
		/// The machine's output devices as pairs of ID and description.
		/// </summary>
		public static readonly List<KeyValuePair<string, string>> Devices = new List<KeyValuePair<string, string>>();

		private readonly KeyValuePair<string, string>[] devices;

		public ISoundDeviceList()
		{
			lock (Devices) devices = Devices.ToArray();
		}

		public int DeviceCount
		{
			get { return devices.Length; }
		}

		public string getDeviceID(int index)
		{
			return devices[index].Key;
		}

		public string getDeviceDescription(int index)
		{
			return devices[index].Value;
		}
	}
}
