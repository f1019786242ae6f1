/*
 * Collects the system-environment strings that go into an error report, each returned as text
 * through a static property. Operating system, runtime, process memory and registry values are
 * read fresh on each call. Processor and memory details come from WMI queries, run once on first
 * use and cached in two static tables that the properties read by key. Any lookup that fails or
 * finds nothing yields an empty string rather than an exception.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SyriFen.Networking;

namespace SyriFen.ErrorReporting
{
	/// <summary>
	/// A class to return various environment variables that may be helpful to error reports.
	/// This class is largely self-contained.
	/// </summary>
	internal sealed class SystemInfo
	{
		/// <summary>
		/// Null until first use, then filled only once; if the query failed, the table stays empty,
		/// and its getters return "" without retrying.
		/// </summary>
		private static Hashtable processorInfo;
		private static Hashtable memoryInfo;

		private SystemInfo()
		{}

		internal static string OSPlatform
		{
			get { return System.Environment.OSVersion.Platform.ToString(); }
		}

		internal static string OSVersion
		{
			get { return System.Environment.OSVersion.Version.ToString(); }
		}

		internal static string IEVersion
		{
			get
			{
				RegistryKey	key = Registry.LocalMachine.OpenSubKey(
					"SOFTWARE\\Microsoft\\Internet Explorer");

				if (key != null)
				{
					return key.GetValue("Version").ToString();
				}
				else
				{
					return String.Empty;
				}
			}
		}

		internal static string CpuCaption
		{
			get
			{
				// Each of the three processor getters checks the cache, so it does not matter
				// which one runs first.
				if (processorInfo == null)
				{
					PopulateProcessorInfo();
				}

				return processorInfo.ContainsKey("caption") ? 
					processorInfo["caption"].ToString() : "";
			}
		}

		internal static string CpuSpeed
		{
			get
			{
				if (processorInfo == null)
				{
					PopulateProcessorInfo();
				}

				return processorInfo.ContainsKey("currentclockspeed") ? 
					processorInfo["currentclockspeed"] + " MHz" : "";
			}
		}

		internal static string CpuCount
		{
			get
			{
				if (processorInfo == null)
				{
					PopulateProcessorInfo();
				}

				return processorInfo.ContainsKey("num") ? 
					processorInfo["num"].ToString() : "";
			}
		}

		internal static string ProcessVirtualMemory
		{
			get
			{
				Process	thisProcess = Process.GetCurrentProcess();

				// Integer division truncates; for example, 1,536,500 bytes gives "1500 KB".
				return (thisProcess.PagedMemorySize64/1024) + " KB";
			}
		}

		internal static string ProcessPhysicalMemory
		{
			get
			{
				Process	thisProcess = Process.GetCurrentProcess();

				return (thisProcess.WorkingSet64/1024) + " KB";
			}
		}

		internal static string PhysicalMemory
		{
			get
			{
				if (memoryInfo == null)
				{
					PopulateMemoryInfo();
				}

				if (memoryInfo.ContainsKey("capacity"))
				{
					// The WMI capacity is in bytes, so 4294967296 gives "4194304 KB".
					return (Convert.ToInt64(memoryInfo["capacity"].ToString())/1024) + " KB";
				}
				else
				{
					return "";
				}
			}
		}

		internal static string DotNetVersion
		{
			get { return RuntimeEnvironment.GetSystemVersion(); }
		}

		internal static string OutlookVersion
		{
			get
			{
				// A missing registry key or value, or an unreadable file, ends up in the catch and
				// gives "".
				try
				{
					RegistryKey outlookRegistry = Registry.LocalMachine.OpenSubKey(
						"Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\OUTLOOK.EXE");
					string outlookPath = (string)outlookRegistry.GetValue("Path");
					outlookPath = outlookPath + "outllib.dll";
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(outlookPath);
					return versionInfo.FileVersion;
				}
				catch
				{
					return "";
				}
			}
		}

		internal static string NetworkAdapters
		{
			get
			{
				// One line per adapter: "MAC: <mac>, IP: <ip>, Description: <description>"
				try
				{	
					ArrayList macIP = Adapter.GetAdapterProperties();
					bool isFirst = true;
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					foreach (AdapterProperties adapterProperties in macIP)
					{
						// The separator is written before every adapter but the first, so the text
						// has no trailing line break, and no adapters gives "".
						if (!isFirst)
						{
							sb.Append("\r\n");
						}
						sb.Append("MAC: ");
						sb.Append(adapterProperties.Mac);
						sb.Append(", IP: ");
						sb.Append(adapterProperties.IP);
						sb.Append(", Description: ");
						sb.Append(adapterProperties.Description);
						isFirst = false;
					}
					return sb.ToString();
				}
				catch
				{
					return "";
				}
			}
		}

		#region Helper Methods
		private static void PopulateProcessorInfo()
		{
			// Assigned before the query, so a failing query still leaves a non-null, possibly
			// partial table, and the getters fall back to "".
			processorInfo = new Hashtable();
			try
			{	
				ManagementObjectSearcher processorSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
				ManagementObjectCollection searchCollection = processorSearcher.Get();
				int i = 0;
				foreach(ManagementObject processor in searchCollection)
				{
					// Each processor overwrites these keys, so the cache keeps the values of the
					// last processor listed.
					processorInfo["caption"] = processor["caption"].ToString();
					processorInfo["currentclockspeed"] = processor["currentclockspeed"].ToString();
					i++;
				}
				// Counts the processor objects WMI returned; with two, "num" is "2".
				processorInfo["num"] = i.ToString();
			}
			catch{}
		}

		private static void PopulateMemoryInfo()
		{
			memoryInfo = new Hashtable();
			try
			{	
				ManagementObjectSearcher processorSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
				ManagementObjectCollection searchCollection = processorSearcher.Get();
				foreach(ManagementObject processor in searchCollection)
				{
					// Each memory module overwrites the key, so only the last module's capacity is
					// kept, not a total.
					memoryInfo["capacity"] = processor["capacity"].ToString();
				}
			}
			catch{}
		}
		#endregion
	}
}
