/*
 * Reads Windows network adapter data through the IP Helper API and Winsock by P/Invoke, and turns
 * it into managed strings. GetAdaptersInfo fills an unmanaged buffer with a linked list of adapter
 * records. GetAdapterIPs and GetAdapterProperties walk that list through each record's Next
 * pointer, copying out the first IPv4 address and mask, the description, the gateway and a
 * six-byte MAC. GetBestInterfaceWrapper asks Windows which interface routes to a destination and
 * reads that interface's MAC. GetClientIPAddress and GetIPFromMac join the two by matching MAC
 * strings, which finds the local IP that reaches a host. All members are static, and every
 * unmanaged buffer is released in a finally block.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using SyriFen.Text;

namespace SyriFen.Networking
{
  public sealed class Adapter
  {
    /// <summary>
    /// inet_addr turns an ANSI dotted-quad string into a 32-bit address in network byte order,
    /// which is the form GetBestInterface takes.
    /// </summary>
    private class NativeMethods
    {
      [DllImport("IphlpApi", CharSet = CharSet.Ansi, SetLastError = true), SuppressUnmanagedCodeSecurity]
      public static extern int GetIfEntry(IntPtr pRow);

      [DllImport("IphlpApi", CharSet = CharSet.Ansi, SetLastError = true), SuppressUnmanagedCodeSecurity]
      public static extern int GetBestInterface(Int32 dwDestAddr, ref Int32 pdwBestIfIndex);

      [DllImport("IphlpApi", CharSet = CharSet.Ansi, SetLastError = true), SuppressUnmanagedCodeSecurity]
      public static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutBufLen);

      [DllImport("ws2_32.dll", CharSet = CharSet.Ansi, SetLastError = true), SuppressUnmanagedCodeSecurity]
      public static extern int inet_addr(string cp);

      private NativeMethods()
      {
      }
    }

    /// <summary>
    /// Field order and fixed sizes mirror the native IP_ADAPTER_INFO record, with its address
    /// records embedded by value. Any change shifts every later field that PtrToStructure reads.
    /// Default struct marshalling is sequential with ANSI strings, and bool marshals as a 4-byte
    /// Win32 BOOL.
    /// </summary>
    public struct AdapterInfo
    {
      internal IntPtr Next;

      internal int ComboIndex;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      internal string AdapterName;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
      internal string Description;

      internal int AddressLength;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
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

    public struct IpAddressInfo
    {
      internal IntPtr Next;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      internal string IpAddress;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      internal string IpMask;

      internal int Context;

      public IpAddressInfo(IntPtr next, string ipAddress, string ipMask, int context)
      {
        this.Next = next;
        this.IpAddress = ipAddress;
        this.IpMask = ipMask;
        this.Context = context;
      }
    }

    /// <summary>
    /// Mirrors MIB_IFROW. The Unicode char set makes wszName marshal as 256 UTF-16 characters. Only
    /// the first six bytes of bPhysAddr are used.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct IfRow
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
    /// The private constructor leaves only the static members.
    /// </summary>
    private Adapter()
    {
    }

    private static ArrayList GetAdapterIPs()
    {
      IntPtr macAddressPointer = IntPtr.Zero;
      int macAddressLength = 0;
      ArrayList ips = new ArrayList();
      AdapterInfo adapterInfo = new AdapterInfo();

      try
      {
        // With a zero-length buffer, the first call only reports the required size through
        // macAddressLength. Any failure of the second call yields null.
        int retVal = NativeMethods.GetAdaptersInfo(macAddressPointer, ref macAddressLength);
        macAddressPointer = Marshal.AllocHGlobal(macAddressLength);
        retVal = NativeMethods.GetAdaptersInfo(macAddressPointer, ref macAddressLength);
        if (retVal != 0)
          return null;

        // PtrToStructure copies each record, strings included, into managed memory, so nothing
        // kept here points into the buffer released below.
        adapterInfo = (AdapterInfo)Marshal.PtrToStructure(macAddressPointer, typeof(AdapterInfo));
        ips.Add(adapterInfo.IpAddressList);

        while (adapterInfo.Next != IntPtr.Zero)
        {
          adapterInfo = (AdapterInfo)Marshal.PtrToStructure(adapterInfo.Next, typeof(AdapterInfo));
          ips.Add(adapterInfo.IpAddressList);
        }

        return ips;
      }
      finally
      {
        // Runs on every exit, including the null return; FreeHGlobal ignores IntPtr.Zero.
        Marshal.FreeHGlobal(macAddressPointer);
      }
    }

    public static ArrayList GetAdapterProperties()
    {
      IntPtr macAddressPointer = IntPtr.Zero;
      int macAddressLength = 0;
      AdapterInfo adapterInfo = new AdapterInfo();
      ArrayList adapters = new ArrayList();

      try
      {
        int retVal = NativeMethods.GetAdaptersInfo(macAddressPointer, ref macAddressLength);
        // 111 is ERROR_BUFFER_OVERFLOW, the expected reply to the size request. Here an empty list
        // stands for both failure and no adapters.
        if (retVal != 0 && retVal != 111)
          return adapters;

        macAddressPointer = Marshal.AllocHGlobal(macAddressLength);
        retVal = NativeMethods.GetAdaptersInfo(macAddressPointer, ref macAddressLength);

        if (retVal != 0)
          return adapters;

        adapterInfo = (AdapterInfo)Marshal.PtrToStructure(macAddressPointer, typeof(AdapterInfo));
        AdapterProperties properties = new AdapterProperties();
        properties.IP = adapterInfo.IpAddressList.IpAddress;
        properties.Description = adapterInfo.Description;
        // Example: address bytes 0, 26, 43, 60, 77, 94 give "001a2b3c4d5e", two lowercase hex
        // digits each with no separators. AddressLength is not consulted. This form must match
        // GetBestInterfaceWrapper's output for GetIPFromMac to find a match.
        properties.Mac = string.Format(CultureInfo.InvariantCulture, "{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}", adapterInfo.Address[0], adapterInfo.Address[1], adapterInfo.Address[2], adapterInfo.Address[3], adapterInfo.Address[4], adapterInfo.Address[5]);
        properties.IPGateway = adapterInfo.GatewayList.IpAddress;
        adapters.Add(properties);

        // Each further node gets the same handling as the head.
        while (adapterInfo.Next != IntPtr.Zero)
        {
          adapterInfo = (AdapterInfo)Marshal.PtrToStructure(adapterInfo.Next, typeof(AdapterInfo));
          properties = new AdapterProperties();
          properties.IP = adapterInfo.IpAddressList.IpAddress;
          properties.Description = adapterInfo.Description;
          properties.Mac = string.Format(CultureInfo.InvariantCulture, "{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}", adapterInfo.Address[0], adapterInfo.Address[1], adapterInfo.Address[2], adapterInfo.Address[3], adapterInfo.Address[4], adapterInfo.Address[5]);
          properties.IPGateway = adapterInfo.GatewayList.IpAddress;
          adapters.Add(properties);
        }

        return adapters;
      }
      finally
      {
        Marshal.FreeHGlobal(macAddressPointer);
      }
    }

    /// <summary>
    /// Returns the MAC of the interface Windows would use to reach ip, in the same 12-digit form as
    /// AdapterProperties.Mac. Returns an empty string when either native call fails.
    /// </summary>
    public static string GetBestInterfaceWrapper(IPAddress ip)
    {
      if (ip == null)
        throw new ArgumentNullException("ip");

      int interfaceIndex = new int();

      Int32 destinationAddress = NativeMethods.inet_addr(ip.ToString());
      if (NativeMethods.GetBestInterface(destinationAddress, ref interfaceIndex) != 0)
        return "";

      //Declare and initialize an MIB_IFROW structure.
      IfRow infoStructure = new IfRow();

      //Set the dwIndex member to the value returned by the GetBestInterface function,
      //So that GetIfEntry can get info for corresponding interface.
      infoStructure.dwIndex = interfaceIndex;

      IntPtr pRow = IntPtr.Zero;

      try
      {
        //Retrieves most information for a single local interface.
        pRow = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IfRow)));
        // Copies the chosen dwIndex into the buffer, so GetIfEntry fills that interface's row in
        // place.
        Marshal.StructureToPtr(infoStructure, pRow, true);

        int result = NativeMethods.GetIfEntry(pRow);

        if (result != 0)
          return string.Empty;

        IfRow interfaceInfo = (IfRow)Marshal.PtrToStructure(pRow, typeof(IfRow));

        return string.Format(CultureInfo.InvariantCulture, "{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}", interfaceInfo.bPhysAddr[0], interfaceInfo.bPhysAddr[1], interfaceInfo.bPhysAddr[2], interfaceInfo.bPhysAddr[3], interfaceInfo.bPhysAddr[4], interfaceInfo.bPhysAddr[5]);
      }
      finally
      {
        Marshal.FreeHGlobal(pRow);
      }
    }

    /// <summary>
    /// Accepts a host name or a literal address; for a name, only the first resolved address is
    /// used. Any exception gives an empty string. A failed interface lookup yields an empty MAC,
    /// which matches no adapter's 12-character Mac, so null comes back instead.
    /// </summary>
    public static string GetClientIPAddress(string ip)
    {
      try
      {
        IPAddress remoteHost = null;

        if (AddressValidator.IsValidDomainName(ip))
        {
          IPHostEntry hostInfo = System.Net.Dns.Resolve(ip);
          remoteHost = hostInfo.AddressList[0];
        }
        else
        {
          remoteHost = IPAddress.Parse(ip);
        }

        string mac = GetBestInterfaceWrapper(remoteHost);
        return GetIPFromMac(mac);
      }
      catch
      {
        return string.Empty;
      }
    }

    public static string[] GetIPAddresses()
    {
      // GetAdapterIPs returns null on failure, which becomes an empty array here. Otherwise there
      // is one entry per adapter, holding its first address.
      ArrayList ipAddresses = Adapter.GetAdapterIPs();
      if (ipAddresses == null)
        return new string[0];

      string[] addresses = new string[ipAddresses.Count];

      for (int addressCounter = 0; addressCounter < ipAddresses.Count; addressCounter++)
      {
        IpAddressInfo ipAddress = (IpAddressInfo)ipAddresses[addressCounter];
        addresses[addressCounter] = ipAddress.IpAddress;
      }

      return addresses;
    }

    /// <summary>
    /// Exact, case-sensitive match; the first matching adapter wins, and null comes back when none
    /// matches.
    /// </summary>
    public static string GetIPFromMac(string macAddress)
    {
      ArrayList adapterList = Adapter.GetAdapterProperties();

      foreach (AdapterProperties adapterProperties in adapterList)
      {
        if (adapterProperties.Mac == macAddress)
          return adapterProperties.IP;
      }

      return null;
    }

    public static string GetIPOnSameSubnetAs(string ip)
    {
      if (false == AddressValidator.IsValidIP(ip))
        return string.Empty;

      // Null from GetAdapterIPs maps to an empty string before scoring.
      ArrayList adapterIps = Adapter.GetAdapterIPs();
      if (adapterIps == null)
        return string.Empty;
      return GetClosestIPFromSubnetOf(ip, adapterIps);
    }

    public static string GetClosestIPFromSubnetOf(string ip, ArrayList adapterIps)
    {
      if (false == AddressValidator.IsValidIP(ip))
        return string.Empty;

      IPAddress requestedAddress = IPAddress.Parse(ip);
      byte[] requestedArray = requestedAddress.GetAddressBytes();

      if (adapterIps.Count > 1)
      {
        string selectedAdapterIp = "";
        int closestSubnetScore = -1;
        int[] scoreSubnetByOctet = new int[4] { 8, 4, 2, 1 };
        for (int adapterIpCounter = 0; adapterIpCounter < adapterIps.Count; adapterIpCounter++)
        {
          IpAddressInfo adapterInfo = (IpAddressInfo)adapterIps[adapterIpCounter];
          if (adapterInfo.IpAddress == null || adapterInfo.IpAddress.Length == 0 || adapterInfo.IpAddress.CompareTo("0.0.0.0") == 0)
            continue;

          if (adapterInfo.IpMask == null || adapterInfo.IpMask.Length == 0 || adapterInfo.IpMask.CompareTo("0.0.0.0") == 0)
            continue;

          byte[] requstedSubnet = new byte[4];
          byte[] adapterIp = new byte[4];

          byte[] ipArray = IPAddress.Parse(adapterInfo.IpAddress).GetAddressBytes();
          byte[] maskArray = IPAddress.Parse(adapterInfo.IpMask).GetAddressBytes();
          // Only four-byte addresses and masks are scored.
          if (ipArray.Length == 4 && maskArray.Length == 4)
          {
            int subnetScore = 0;
            for (int octetCounter = 0; octetCounter < 4; octetCounter++)
            {
              requstedSubnet[octetCounter] = (byte)(requestedArray[octetCounter] & maskArray[octetCounter]);
              adapterIp[octetCounter] = (byte)(ipArray[octetCounter] & maskArray[octetCounter]);
              if (requstedSubnet[octetCounter] == adapterIp[octetCounter])
                subnetScore += scoreSubnetByOctet[octetCounter];
            }

            // The comparison is strict, so on a tie the earlier adapter stays selected.
            if (subnetScore > closestSubnetScore)
            {
              selectedAdapterIp = adapterInfo.IpAddress;
              closestSubnetScore = subnetScore;
            }
          }
        }

        return selectedAdapterIp;
      }

      // A single entry is returned as is, without the address and mask checks above. An empty list
      // gives string.Empty.
      if (adapterIps.Count == 1)
        return ((IpAddressInfo)adapterIps[0]).IpAddress;

      return string.Empty;
    }

    public static bool IsAdapterConnected(AdapterProperties adapter)
    {
      if (adapter == null)
        throw new ArgumentNullException("adapter");
      // Counts as connected only when both the address and the gateway are non-empty and not
      // 0.0.0.0.
      if (adapter.IP != null && adapter.IP != "0.0.0.0" && adapter.IP.Length > 0 && adapter.IPGateway != null && adapter.IPGateway != "0.0.0.0" && adapter.IPGateway.Length > 0)
        return true;

      return false;
    }
  }
}
