// Stand-in for the library's collection of device names (HxVARIANTCollection2Class, see WaveBridge),
// counted from 1 as COM collections are.
using System.Collections;

namespace Stubs.WAVEAndSoftphoneLib
{
	public class DeviceNames
	{
		private readonly ArrayList names;

		public DeviceNames(string[] names)
		{
			this.names = new ArrayList(names);
		}

		public int Count
		{
			get { return this.names.Count; }
		}

		public object this[int index]
		{
			get { return this.names[index - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return this.names.GetEnumerator();
		}
	}
}
