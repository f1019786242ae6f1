using System;
using System.Runtime.InteropServices;

namespace SyriFen.MiSslTunnelLib
{
	/// <summary>
	/// Provides methods for initialization and shutdown of thunk layer.
	/// </summary>
	public class ManagedCRTHelper
	{
		/// <summary>
		/// The constructor reads this flag, so a second MiSslTunnel does not run CRT initialization
		/// again; it is not synchronized, so two threads constructing at once can both initialize.
		/// </summary>
		private static bool s_isInit = false; // Static flag to indicate initialization status.
        /// <summary>
		/// Initializes the thunk layer.
		/// </summary>
        /// <returns>True if successful</returns>
		public static int minitialize()
		{
			int ret = 1;

			try
			{
			   // The native CRT must be up before any Module call that relies on it; the
			   // constructor calls this, so every MiSslTunnel method runs after it.
			   ret = Module.__crt_dll_initialize();
				s_isInit = true;
			}
			catch (System.Exception ex)
			{
                // A thrown exception is written to the console and reported as 0 instead of
                // propagating, so callers must check the return value.
                System.Console.WriteLine(ex.Message);
				// Failure is 0 here, so this method returns 1 or the native result, not
				// TunnelOperationResults codes.
				ret = 0;
			}
            
            return ret;
		}

        /// <summary>
		/// Shuts down the thunk layer to release allocated resources.
		/// </summary>
        /// <returns>True if successful</returns>
		public static int mterminate()
		{
			int ret = 1;
			try
			{
				// After this, isInitialized returns false and the next MiSslTunnel constructor
				// initializes the CRT again.
				ret = Module.__crt_dll_terminate();
				s_isInit = false;
			}
			catch (System.Exception ex)
			{
                System.Console.WriteLine(ex.Message);
				ret = 0;
			}
            return ret;
		}

        /// <summary>
		/// Determines if thunk layer is initialized.
		/// </summary>
        /// <returns>True if initialized.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
		public static bool isInitialized()
		{
			// This only reflects calls made through this class, not whether the native side was
			// initialized some other way.
			return s_isInit;
		}
	}

    /// <summary>
	/// Enumeration of status values returned from native calls.
	/// </summary>
    public enum TunnelOperationResults : int
    {
        /// <summary>
        /// These values must match the integers the native calls return, since results are cast
        /// straight to this enum; a native code outside 0 to 17 still casts, but to an unnamed
        /// value.
        /// </summary>
        SUCCESS = 0,
        BAD_CONFIG = 1,
        BAD_STATE = 2,
        NO_CA = 3,
        SOCK_ERROR = 4,
        NO_CONNECT = 5,
        BAD_RESPONSE = 6,
        RESULT_ERROR = 7,
        KEYGEN_ERROR = 8,
        X509_ERROR = 9,
        MISSL_INIT_ERROR = 10,
        STATUS_PENDINGREQUEST = 11,
        STATUS_QUEUED = 12,
        STATUS_REJECTED = 13,
        STATUS_UNKNOWN = 14,
        NO_CERT = 15,
        CERT_NO_MATCH = 16,
        TUNNEL_FAIL = 17
    };

	/// <summary>
	/// Enumeration of status values returned from native query status call.
	/// </summary>
	public enum TunnelStatus
	{
		/// <summary>
		/// Reported by QueryTunnelStatus and ordered by progress, from no configuration loaded up
		/// to tunnels running.
		/// </summary>
		UNINITIALIZED = 0,
		CERT_REQUEST_NOT_CREATED = 1,
		CERT_REQUEST_NOT_SENT = 2,
		AWAITING_CERTIFICATE = 3,
		READY_TO_GO = 4,
		TUNNELS_RUNNING = 5
	};

	/// <summary>
	/// Class encapsulating access to native MiSslTunnel code.
	/// </summary>
	public class MiSslTunnel
	{
		/// <summary>
		/// Constructor for MiSslTunnel
		/// </summary>
		public MiSslTunnel()
		{
			// The result of minitialize is ignored here, so a failed CRT start only shows up later
			// as failing native calls.
			if (!ManagedCRTHelper.isInitialized())
			{
				ManagedCRTHelper.minitialize();
			}
		}

		/// <summary>
		/// Initializes tunnel with specified configuration file.
		/// </summary>
		/// <param name="cfgFile">Path to configuration file.</param>
		/// <returns>Success or Failure as TunnelOperationResults.</returns>
		public TunnelOperationResults Initialize(string cfgFile)
		{
			// An empty or null path returns STATUS_UNKNOWN without touching native code, the same
			// value that also comes from native failures.
			if (cfgFile == null || cfgFile.Length == 0)
			{
				// Bad config file name - fail.
				return TunnelOperationResults.STATUS_UNKNOWN;
			}

			int status = (int)TunnelOperationResults.STATUS_UNKNOWN;
			IntPtr cfgFileUnmanagedString = IntPtr.Zero;
			try
			{
				// Translate string to native type.
				cfgFileUnmanagedString = Marshal.StringToHGlobalAnsi(cfgFile);

				// Call native initialize
				unsafe
				{
					// The native side gets a pointer into the HGlobal buffer, which is freed right
					// after the call, so it must not keep the pointer.
					status = Module.MiSslTunnelInit((sbyte*)cfgFileUnmanagedString.ToPointer());
				}
			}
			finally
			{
				// Free the allocated memory, since string was passed by value.
				Marshal.FreeHGlobal(cfgFileUnmanagedString);
			}

			return (TunnelOperationResults)status;
		}

		/// <summary>
		/// Queries the current status of the tunnel.
		/// </summary>
		/// <returns>TunnelStatus value with status.</returns>
		public TunnelStatus QueryTunnelStatus()
		{
			int status = Module.MiSslTunnelQueryStatus();
			// A native value outside 0 to 5 casts without error to an unnamed TunnelStatus.
			return (TunnelStatus)status;
		}

		/// <summary>
		/// Generates a certificate request.  Use QueryTunnelStatus to determine if request was created before sending.
		/// </summary>
		/// <param name="mac">Mac address string to insert in certificate request subject.</param>
		/// <returns>Success or failure (or appropriate error codes) with TunnelOperationResults enum.</returns>
		public TunnelOperationResults GenerateCertRequest(string mac)
		{
			// Rejects null or empty input only; the format of the address is not checked here.
			if (mac == null || mac.Length == 0)
			{
				// Bad MAC address - fail.
                return TunnelOperationResults.STATUS_UNKNOWN;
			}

			int status = (int)TunnelOperationResults.STATUS_UNKNOWN;
			IntPtr macUnmanagedString = IntPtr.Zero;
			try
			{
				// Translate string to native type.
				macUnmanagedString = Marshal.StringToHGlobalAnsi(mac);

				// Call native certificate request generation
				unsafe
				{
					// The buffer holds an ANSI copy, so characters outside the system code page
					// are altered before reaching native code.
					status = Module.MiSslTunnelGenerateCertRequest((sbyte*)macUnmanagedString.ToPointer());
				}
			}
			finally
			{
				// Free the allocated memory, since string was passed by value.
				Marshal.FreeHGlobal(macUnmanagedString);
			}

			return (TunnelOperationResults)status;
		}

		/// <summary>
		/// Sends the certificate request. Use QueryTunnelStatus to determine if request was created and is ready to send.
		/// </summary>
		/// <returns>Success or failure (or appropriate error codes) with TunnelOperationResults enum.</returns>
		public TunnelOperationResults SendCertRequest()
		{
			int status = Module.MiSslTunnelSendCertRequest();
			return (TunnelOperationResults)status;
		}

		/// <summary>
		/// Queries the current status of the certificate - should only be called after call to SendCertRequest.
		/// </summary>
		/// <returns>Success or failure (or appropriate error codes) with TunnelOperationResults enum. SUCCESS indicates certificate is ready to download.
		/// Uninitialized, Bad Config, Keygen Error, MISSL init error, Result Error, and NoConnect will require a call to GenerateCertRequest
		/// before calling SendCertRequest.  STATUS_REJECTED requires a call to Initialize.</returns>
		public TunnelOperationResults QueryCertificateStatus()
		{
			int status = Module.MiSslTunnelQueryCertificateStatus();
			return (TunnelOperationResults)status;
		}

		/// <summary>
		/// Retrieves signed certificate from Certificate Manager - should not be called until QueryCertificateStatus returns SUCCESS because
		/// certificate needs to be "available" before calling retrieve.
		/// </summary>
		/// <returns>Success or failure (or appropriate error codes) with TunnelOperationResults enum.
		/// Uninitialized, Bad Config, Sock error, NoConnect, Bad state, Bad response, No CA will require a call to GenerateCertRequest before calling 
		/// SendCertRequest.  STATUS_REJECTED requires a call to Initialize. STATUS_PENDINGREQUEST, STATUS_QUEUED, STATUS_REJECTED, STATUS_UNKNOWN values 
		/// require calling RetrieveCertificate again after a suitable wait time.</returns>
		public TunnelOperationResults RetrieveCertificate()
		{
			int status = Module.MiSslTunnelRetrieveCertificate();
			return (TunnelOperationResults)status;
		}

		/// <summary>
		/// Starts tunnel listening on ports specified in configuration with matching or adjacent MAC addresses.
		/// There is no guarantee the next or previous phone is running this tunnel code as well.  And both phones
		/// must have their MAC address in each others configuration files.
		/// </summary>
		/// <returns>Success or failure (or appropriate error codes) with TunnelOperationResults enum.</returns>
		public TunnelOperationResults StartTunnels()
		{
			int status = Module.MiSslTunnelStartTunnels();
			return (TunnelOperationResults)status;
		}

		/// <summary>
		/// Stops any running tunnels.
		/// </summary>
		public void StopTunnels()
		{
			Module.MiSslTunnelStopTunnels();
		}

		/// <summary>
		/// Calculates the virtual MAC address the native library derives from a directory number.
		/// </summary>
		/// <param name="dn">The directory number.</param>
		/// <returns>The MAC address as 12 hexadecimal digits, or an empty string if the native call fails.</returns>
		public static string CalculateVirtualMAC(string dn)
		{
			if (!ManagedCRTHelper.isInitialized())
			{
				ManagedCRTHelper.minitialize();
			}

			IntPtr dnUnmanagedString = IntPtr.Zero;
			try
			{
				// Translate string to native type.
				dnUnmanagedString = Marshal.StringToHGlobalAnsi(dn);

				unsafe
				{
					IPPHONEMACINFO info = new IPPHONEMACINFO();
					// One byte is kept back so the copied number always ends with a zero.
					Module.strncpy(info.dn, (sbyte*)dnUnmanagedString.ToPointer(), 31);
					if (Module.MSA_GetMacAddress(&info) != 0)
					{
						return string.Empty;
					}

					System.Text.StringBuilder mac = new System.Text.StringBuilder(12);
					for (int i = 0; i < 6; i++)
					{
						mac.Append(info.mac[i].ToString("X2"));
					}
					return mac.ToString();
				}
			}
			finally
			{
				// Free the allocated memory, since string was passed by value.
				Marshal.FreeHGlobal(dnUnmanagedString);
			}
		}
	}
}
