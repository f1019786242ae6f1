using System;

namespace SyriFen.Licensing
{
	/// <summary>
	/// The machine a licence is bound to, by MAC address, system volume serial and CPU id.
	/// </summary>
	[Serializable]
	public class MachineIdentity : IMachineIdentity
	{
		private string macAddress;
		private string hddSerial;
		private string cpuId;

		public MachineIdentity(string macAddress, string hddSerial, string cpuId)
		{
			this.macAddress = (macAddress == null) ? "" : macAddress;
			this.hddSerial = (hddSerial == null) ? "" : hddSerial;
			this.cpuId = (cpuId == null) ? "" : cpuId;
		}

		#region IMachineIdentity Members
		public string CPUId
		{
			get
			{
				return cpuId;
			}
		}

		public string HDDSerial
		{
			get
			{
				return hddSerial;
			}
		}

		public string MACAddress
		{
			get
			{
				return macAddress;
			}
		}
		#endregion
	}
}
