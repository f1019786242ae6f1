using System;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace SyriFen.Licensing
{
	/// <summary>
	/// Reads the values a machine identity is made of from this machine.
	/// </summary>
	public class MachineInfo
	{
		private MachineInfo()
		{
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
			out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
			StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

		/// <summary>
		/// MAC address of the first network adapter that is up and not the loopback, as 12 hex
		/// digits; an empty string when there is none.
		/// </summary>
		public static string GetMACAddress()
		{
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if ((nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) ||
					(nic.OperationalStatus != OperationalStatus.Up))
					continue;

				string mac = nic.GetPhysicalAddress().ToString();
				if (mac.Length > 0)
					return mac;
			}

			return "";
		}

		/// <summary>
		/// Serial number of the volume holding the system directory, as 8 hex digits.
		/// </summary>
		public static string GetSystemVolumeSerial()
		{
			string root = Path.GetPathRoot(System.Environment.SystemDirectory);
			uint serial, maxComponentLength, flags;

			if (!GetVolumeInformation(root, null, 0, out serial, out maxComponentLength, out flags, null, 0))
				throw new IOException("Cannot read the serial number of volume " + root + ".", Marshal.GetHRForLastWin32Error());

			return serial.ToString("X8");
		}

		/// <summary>
		/// Processor id of the first processor, as reported by WMI.
		/// </summary>
		public static string GetCPUId()
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
			{
				foreach (ManagementObject processor in searcher.Get())
				{
					object id = processor["ProcessorId"];
					if (id != null)
						return id.ToString().Trim();
				}
			}

			return "";
		}
	}
}
