using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Security;
using System.Collections;

namespace SyriFen.Networking
{
	/// <summary>
	///	The Dns class represents the Dns settings on a given Windows NT machine
	/// accessible through the GetAdaptersInfo() winAPI method.
	/// </summary>
	public sealed class Dns
	{
		/// <summary>
		/// Only static members are used; the class is never instantiated.
		/// </summary>
		private Dns()
		{
		}

		/// <summary>
		/// IP Helper entry points. Each is called first with an empty buffer to learn the size it
		/// needs.
		/// </summary>
		private class NativeMethods
		{
		    
			[DllImport("IphlpApi", CharSet = CharSet.Ansi, SetLastError = true), SuppressUnmanagedCodeSecurity]
			public static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutBufLen);

			[DllImport("IphlpApi", CharSet = CharSet.Ansi, SetLastError = true), SuppressUnmanagedCodeSecurity]
			public static extern int GetPerAdapterInfo(int ifIndex, IntPtr pPerAdapterInfo, ref int pOutBufLen);

			[DllImport("Iphlpapi.dll", CharSet = CharSet.Auto)]
			public static extern int GetNetworkParams(IntPtr PFixedInfoBuffer, ref int size);

			private NativeMethods()
			{
			}
		}

		/// <summary>
		/// Values mirror the IP Helper header constants, and the struct layouts below depend on
		/// them.
		/// </summary>
		private class IPConfigConst
		{
		    public const int MAX_ADAPTER_NAME = 128;
		    public const int MAX_HOSTNAME_LEN = 128;
		    public const int MAX_DOMAIN_NAME_LEN = 128;
		    public const int MAX_SCOPE_ID_LEN = 256;
		    public const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
		    public const int MAX_ADAPTER_NAME_LENGTH = 256;
		    public const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
		    public const int DEFAULT_MINIMUM_ENTITIES = 32;

		    /// <summary>
		    /// ERROR_BUFFER_OVERFLOW is the expected answer to a sizing call.
		    /// </summary>
		    public const int ERROR_BUFFER_OVERFLOW = 111;
		    public const int ERROR_INSUFFICIENT_BUFFER = 122;
		    public const int ERROR_SUCCESS = 0;
		}

		/// <summary>
		/// Field order and sizes must match the native list node. Next points to the following
		/// node, or is zero at the end.
		/// </summary>
		private struct IpAddressInfo
		{
		    internal IntPtr Next;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		    internal string IpAddress;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		    internal string IpMask;
		    internal int Context;

			public IpAddressInfo( IntPtr next, string ipAddress, string ipMask, int context )
			{
				this.Next = next;
				this.IpAddress = ipAddress;
				this.IpMask = ipMask;
				this.Context = context;
			}
		}
		
		/// <summary>
		/// Each value is a single bit, as reported by GetNetworkParams.
		/// </summary>
		public enum NodeType_T : int
		{
			Broadcast = 1,
			PeerToPeer = 2,
			Mixed = 4,
			Hybrid = 8
		}

		/// <summary>
		/// DnsServerList is the first list node stored inline; further servers follow through its
		/// Next pointer.
		/// </summary>
		private struct PerAdapterInfo
		{
            internal uint AutoConfigEnabled;
            internal uint AutoConfigActive;
            internal IntPtr CurrentDnsServer;
            internal IpAddressInfo DnsServerList;

			public PerAdapterInfo( uint autoConfigEnabled, uint autoConfigActive,
                IntPtr currentDnsServer, IpAddressInfo dnsServerList )
			{
                AutoConfigEnabled = autoConfigEnabled;
                AutoConfigActive = autoConfigActive;
                CurrentDnsServer = currentDnsServer;
                DnsServerList = dnsServerList;
			}
		}

		/// <summary>
		/// Must match the native adapter record exactly, because PtrToStructure reads it straight
		/// from the buffer. The +4 on string sizes matches the native array lengths.
		/// </summary>
		private struct AdapterInfo
		{
		    internal IntPtr Next;
		    internal int ComboIndex;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = IPConfigConst.MAX_ADAPTER_NAME_LENGTH + 4)]
		    internal string AdapterName;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = IPConfigConst.MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
		    internal string Description;
		    internal int AddressLength;
		    [MarshalAs(UnmanagedType.ByValArray, SizeConst = IPConfigConst.MAX_ADAPTER_ADDRESS_LENGTH)]
		    internal byte[] Address;
		    internal int Index;
		    internal uint Type;
		    internal int DhcpEnabled;
		    internal IntPtr CurrentIpAddress;
		    internal IpAddressInfo IpAddressList;
		    internal IpAddressInfo GatewayList;
		    internal IpAddressInfo DhcpServer;
		    internal bool HaveWins;
		    internal IpAddressInfo PrimaryWinsServer;
		    internal IpAddressInfo SecondaryWinsServer;
		    internal int LeaseObtained;
		    internal int LeaseExpires;
		}



		/// <summary>
		/// The same rule applies: this layout mirrors the record filled by GetNetworkParams.
		/// </summary>
		private struct FixedInfo
		{
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = IPConfigConst.MAX_HOSTNAME_LEN + 4)]
		    public string HostName;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = IPConfigConst.MAX_DOMAIN_NAME_LEN + 4)]
		    public string DomainName;
		    public IntPtr CurrentServerList;
		    public IpAddressInfo DnsServerList;
		    public NodeType_T NodeType;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = IPConfigConst.MAX_SCOPE_ID_LEN + 4)]
		    public string ScopeId;
		    public int EnableRouting;
		    public int EnableProxy;
		    public int EnableDns;
		}

		/// <summary>
		/// With the Unicode char set, wszName is 256 two-byte characters.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]

		private struct IfRow
		{

		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]

		    public string wszName;

		    public int dwIndex;

		    public int dwType;

		    public int dwMtu;

		    public int dwSpeed;

		    public int dwPhysAddrLen;

		    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]

		    public byte[] bPhysAddr;



		    public int dwAdminStatus;

		    public int dwOperStatus;

		    public int dwLastChange;

		    public int dwInOctets;

		    public int dwInUcastPkts;

		    public int dwInNUcastPkts;

		    public int dwInDiscards;

		    public int dwInErrors;

		    public int dwInUnknownProtos;



		    public int dwOutOctets;

		    public int dwOutUcastPkts;

		    public int dwOutNUcastPkts;

		    public int dwOutDiscards;

		    public int dwOutErrors;

		    public int dwOutQLen;



		    public int dwDescrLen;

		    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]

		    public byte[] bDescr;

		}

		/// <summary>
		/// Returns the matching adapter's Index, or -1 when the call fails or no adapter matches.
		/// </summary>
		public static int GetAdapterIndex(string ip)
		{
			/*
			 * Find the control ID (or name or whatever) for the Adapter whose
			 * IP address matches the ip passed as an argument. Since this is
			 * the adapter that will be selected when sending DNS queries, this
			 * is how we need to determine which DNS server is the right one.
			 */
			IntPtr pInfo = IntPtr.Zero;
			try
			{
			    // The sizing call's return code is ignored; only the size it writes back is used.
			    var size = 0;

				// invoke with zeros to get the buffer size only
				NativeMethods.GetAdaptersInfo(pInfo, ref size);
				pInfo = Marshal.AllocHGlobal(size);
				
				// invoke again with buffer to actually get the data
				var status = NativeMethods.GetAdaptersInfo(pInfo, ref size);
				if (status != IPConfigConst.ERROR_SUCCESS)
				{
					return -1;
				}

				// loop through available adaptors
				var info = (AdapterInfo)Marshal.PtrToStructure(pInfo, typeof(AdapterInfo));
				// Only the first address in each adapter's list is compared, as an exact string
				// match.
				if (ip == info.IpAddressList.IpAddress)
				{
					return info.Index;
				}
				while(info.Next != IntPtr.Zero)
				{
					info = (AdapterInfo)Marshal.PtrToStructure(info.Next, typeof(AdapterInfo));
					if (ip == info.IpAddressList.IpAddress)
					{
						return info.Index;
					}
				}

				return -1;
			}
			finally
			{
				// FreeHGlobal ignores IntPtr.Zero, so this also runs when no buffer was allocated.
				Marshal.FreeHGlobal(pInfo);
			}
		}

		/// <summary>
		/// Tell us the DNS server that corresponds to a given client IP.
		/// </summary>
		/// <param name="clientIP">The ip of the client we're asking about.</param>
		/// <param name="currentDnsIP">Prefer this IP.</param>
		/// <returns>The DNS server. If none is found, it returns an empty string.</returns>
		public static string GetDnsServerIPAddress(string clientIP, string currentDnsIP)
		{
			// A non-null result always has at least one entry, so index 0 below exists.
			string[] ipServerArray = Dns.GetDnsServerList(clientIP); // get the list

			if(ipServerArray != null)
			{
				// first, check to see if any of their server's match the current one (ie order is important)
				foreach(string val in ipServerArray)
				{
					// A match returns the preferred server, so a caller keeps its current server
					// while it is listed for the adapter.
					if(currentDnsIP == val)
					{
						return currentDnsIP;
					}
				}
				// otherwise, no match, return the first one
				return ipServerArray[0];
			}
			else
			{
                return string.Empty;
			}
		}

		/// <summary>
		/// Tell us the DNS server that corresponds to a given client IP.
		/// </summary>
		/// <param name="ip">The ip of the client we're asking about.</param>
		/// <returns>The DNS server. If none is found, it returns null.</returns>
		public static string[] GetDnsServerList(string ip)
		{
			/*
			 * A client machine may have multiple adapters. This finds the
			 * DNS for the one pertaining to the one that has the address indicated
			 * as the parameter ip.
			 */
			IntPtr pInfo = IntPtr.Zero;
			try
			{
				int dwOutBufLen = 0;
				int adapterIndex = Dns.GetAdapterIndex(ip);
				if (adapterIndex == -1)
				{
					return null;
				}

				int status = NativeMethods.GetPerAdapterInfo(adapterIndex, pInfo, ref dwOutBufLen);
				if (status != IPConfigConst.ERROR_SUCCESS)
				{
					// Success and buffer overflow both leave the needed size in dwOutBufLen.
					if (status != IPConfigConst.ERROR_BUFFER_OVERFLOW)
					{
						return null;
					}
				}

				pInfo = Marshal.AllocHGlobal(dwOutBufLen);
				status = NativeMethods.GetPerAdapterInfo(adapterIndex, pInfo, ref dwOutBufLen);
				if (status != IPConfigConst.ERROR_SUCCESS)
				{
					return null;
				}

				var adapterStruct = (PerAdapterInfo)Marshal.PtrToStructure(pInfo, typeof(PerAdapterInfo));
				var returnList = new ArrayList();
				var addressInfo = adapterStruct.DnsServerList;

				// The first node is inline in the struct, so it is added before any Next pointer
				// is followed.
				returnList.Add(addressInfo.IpAddress);
				while (addressInfo.Next != IntPtr.Zero)
				{
					addressInfo = (IpAddressInfo)Marshal.PtrToStructure(addressInfo.Next, typeof(IpAddressInfo));
					returnList.Add(addressInfo.IpAddress);
				}
				return (string[])returnList.ToArray(typeof(string));
			}
			finally
			{
				Marshal.FreeHGlobal(pInfo);
			}
		}

		/// <summary>
		/// Returns the list of DNS servers for the default network adapter.
		/// </summary>
		/// <returns></returns>
		public static string[] GetDefaultAdapterDnsServerList()
		{
			IntPtr pFixedInfo = IntPtr.Zero;

			try
			{
			    var OutBufLen = 0;

				int status = NativeMethods.GetNetworkParams(pFixedInfo, ref OutBufLen);
				// Both results leave the required size in OutBufLen, so both go on to allocate and
				// call again.
				switch (status)
				{
					case IPConfigConst.ERROR_SUCCESS:
					case IPConfigConst.ERROR_BUFFER_OVERFLOW:
						pFixedInfo = Marshal.AllocHGlobal(OutBufLen);
						status = NativeMethods.GetNetworkParams(pFixedInfo, ref OutBufLen);
						if (status != IPConfigConst.ERROR_SUCCESS)
							throw new Exception("Error invoking GetNetworkParams() " + status);
						var fixedInfo = (FixedInfo)Marshal.PtrToStructure(pFixedInfo, typeof(FixedInfo));
						var returnList = new ArrayList();
						var addressInfo = fixedInfo.DnsServerList;
						
						returnList.Add(addressInfo.IpAddress);
						while (addressInfo.Next != IntPtr.Zero)
						{
							addressInfo = (IpAddressInfo)Marshal.PtrToStructure(addressInfo.Next, typeof(IpAddressInfo));
							returnList.Add(addressInfo.IpAddress);
						}
						if (returnList.Count > 0)
						{
							return (string[])returnList.ToArray(typeof(string));
						}
						return null;
					default:
						throw new Exception("Error invoking GetNetworkParams() " + status);
				}
			} 
			finally
			{
				Marshal.FreeHGlobal(pFixedInfo);
			}
		}

		/// <summary>
		/// Resolves a host name into a string array of IP addresses
		/// </summary>
		/// <param name="hostName"></param>
		/// <returns></returns>
		public static string[] GetIPAddressesByName(string hostName)
		{
			// An unresolvable name raises an exception from the resolver rather than returning an
			// empty array.
			IPHostEntry hostEntry = System.Net.Dns.GetHostByName(hostName);
			IPAddress[] ipAddresses = hostEntry.AddressList;
            var  returnVal = new string[ipAddresses.Length];
			for (int i = 0; i < ipAddresses.Length; i++)
			{
				returnVal[i] = ipAddresses[i].ToString();
			}
			return returnVal;
		}

		/// <summary>
		/// Determines if two host names are the same. If any of the host A's IPs matches any of the
		/// host B's IPs, true is returned. Otherwise this method returns false.
		/// </summary>
		/// <param name="host1"></param>
		/// <param name="host2"></param>
		/// <returns></returns>
		public static bool IsSameHost( string host1, string host2 )
		{
			IPHostEntry host1Entry = System.Net.Dns.GetHostByName( host1 );
			IPHostEntry host2Entry = System.Net.Dns.GetHostByName( host2 );

			// The stored value is never read; the table only serves as a set of host1's address
			// strings.
			Hashtable ipTable = new Hashtable(); //only distinct IPs are put in the table

			IPAddress[] addrArray = host1Entry.AddressList;
			foreach( IPAddress addr in addrArray )
			{
				ipTable[ addr.ToString() ] = 1;
			}

			addrArray = host2Entry.AddressList;
			foreach ( IPAddress addr in addrArray )
			{
				// Returns on the first shared address. Hosts with no common address, or an empty
				// address list, give false.
				if ( ipTable.ContainsKey( addr.ToString() ) ) return true;
			}

			return false;
		}
	}
}
