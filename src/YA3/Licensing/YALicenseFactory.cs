using System;

using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Default licenses
	/// </summary>
	public class YALicenseFactory
	{
		/// <summary>
		/// Private constructor to thwart object creation.
		/// </summary>
		private YALicenseFactory()
		{
		}

		/// <summary>
		/// Returns the default YAClient license for the specified product.
		/// </summary>
		/// <returns></returns>
		public static ILicense CreateDefaultYAClientLicense() 
		{
			// The client license gets no machine identity and no expiry date, unlike the server
			// licenses below.
			return new License( LicenseIdentityFactory.CreateYAClientLicenseIdentity(), null );
		}
		/// <summary>
		/// Returns the default YAServer license for the specified product.
		/// </summary>
		/// <returns></returns>
		public static ILicense CreateDefaultYAServerLicense()
		{
			ILicense server = new License( LicenseIdentityFactory.CreateYAServerLicenseIdentity(), null );
			// This binds the default server license to this machine's MAC address, system volume
			// serial and CPU id.
			server.MachineIdentity = new MachineIdentity( MachineInfo.GetMACAddress(), MachineInfo.GetSystemVolumeSerial(), MachineInfo.GetCPUId() );
			// present but inacurate time
			server.ExpiryDate = DateTime.Now.AddDays( -1 );
			server.SetProperty( "LicenseServerID", "" );

			return server;
		}
		/// <summary>
		/// Returns the default YALicensingServer license for the specified product.
		/// </summary>
		/// <returns></returns>
		public static ILicense CreateDefaultYALicensingServerLicense()
		{
			ILicense server = new License( LicenseIdentityFactory.CreateYALicensingServerLicenseIdentity(), null );
			// The expiry is set to yesterday, so a default licensing server license is already
			// expired until a real one replaces it.
			server.ExpiryDate = DateTime.Now.AddDays( -1 );
			return server;
		}
	}
}
