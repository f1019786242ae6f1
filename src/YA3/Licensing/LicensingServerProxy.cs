using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;

using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for LicensingServer.
	/// </summary>
	public class LicensingServerProxy
	{
		/// <summary>
		///	Constructor 
		/// </summary>
		public LicensingServerProxy()
		{
		}
		/// <summary>
		///	Constructor 
		/// </summary>
		public LicensingServerProxy( string host, int port )
		{
			this.host = host;
			this.port = port;
		}

		/// <summary>
		/// Gets host configuration and port from app.config.
		/// </summary>
		public void GetLicensingServerSettings( out string theHost, out string thePort )
		{
			theHost = "localhost";
			thePort = "2114";

			// host is empty only when the parameterless constructor was used. The two-argument
			// constructor bypasses app.config entirely, and a null host passed there throws at
			// this line.
			if( host.Length > 0 )
			{
				// we've been initialized with host and port
				theHost = host;
				thePort = port.ToString();
				return;
			}

			// get the server IP and port from app.config
			NameValueCollection ret = ConfigurationManager.GetSection( "YAServerSettings" ) as NameValueCollection;
			if( ret != null )
			{
				theHost = ret["LicenseServer_IP"];
				thePort = ret["LicenseServer_Port"];
			}
			if( theHost == null || theHost.Length <= 0 )
				theHost = "localhost";
			if( thePort == null || thePort.Length <= 0 )
				thePort = "2115";
		}

		/// <summary>
		/// Gets the ILicensedFeaturesDirectory instance from the licensing server.
		/// </summary>
		public ILicensedFeaturesDirectory ILicensedFeaturesDirectory
		{
			get
			{
				string theHost, thePort;
				GetLicensingServerSettings( out theHost, out thePort );
				Type objType = typeof( ILicensedFeaturesDirectory );
				// Activator.GetObject only builds a proxy and does not contact the server, so an
				// unreachable server surfaces as an exception on the first method call.
				ILicensedFeaturesDirectory obj = Activator.GetObject( objType, "gtcp://" + theHost + ":" + thePort +"/YALicensingServer/YALicensedFeaturesDirectory" ) as ILicensedFeaturesDirectory;
				return obj;
			}
		}

		/// <summary>
		/// Gets the IYALicensing instance from the licensing server.
		/// </summary>
		private ILicensingService ILicensingService
		{
			get
			{
				string theHost, thePort;
				GetLicensingServerSettings( out theHost, out thePort );
				Type objType = typeof( ILicensingService );
				ILicensingService obj = Activator.GetObject( objType, "gtcp://" + theHost + ":" + thePort +"/YALicensingServer/LicensingService" ) as ILicensingService;
				return obj; 
			}
		}

		/// <summary>
		/// Authorize method
		/// </summary>
		/// <param name="serverLicense">License of server</param>
		/// <param name="userID">User ID</param>
		/// <param name="clientLicense">License of client</param>
		/// <returns></returns>
		public IAuthorization Authorize( SyriFen.Licensing.ILicense serverLicense, int userID, SyriFen.Licensing.ILicense clientLicense )
		{
			// Every call re-reads the settings and creates a new remote proxy, so a configuration
			// change takes effect on the next call.
			return ILicensingService.Authorize( serverLicense, userID, clientLicense );
		}

		/// <summary>
		/// UpdateLicense
		/// </summary>
		/// <param name="license"></param>
		public void UpdateLicense( string license )
		{
			ILicensingService.UpdateLicense( license );
		}

		/// <summary>
		/// Gets the currently licensed features.
		/// </summary>
		/// <returns></returns>
		public SyriFen.Licensing.IFeature[] GetLicensedFeatures()
		{
			return ILicensingService.GetLicensedFeatures();
		}

		/// <summary>
		/// Sets the current user's licensed feature consumption.
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="features"></param>
		public void SetFeatures( int userId, SyriFen.Licensing.IFeature[] features )
		{
			// This goes to the features directory object, while Authorize and the license calls go
			// to the licensing service object at a different URI.
			ILicensedFeaturesDirectory.SetFeatures( userId, features );
		}

		/// <summary>
		/// Returns the serverLicense on the server.
		/// </summary>
		/// <param name="serverLicense"></param>
		/// <returns></returns>
		public SyriFen.Licensing.ILicense GetServerLicense( SyriFen.Licensing.ILicense serverLicense )
		{
			return ILicensingService.GetServerLicense( serverLicense );
		}

		/// <summary>
		/// Returns the number of seats of consumption of the requested feature.
		/// </summary>
		/// <param name="featureId"></param>
		/// <returns></returns>
		public int UsedSeats( int featureId )
		{
			return ILicensedFeaturesDirectory.UsedSeats( featureId );
		}

		/// <summary>
		/// Used to provide a copy of the licensed features directory to the YA server for licensed features processing.
		/// Use with the GetUsedSeats method to provided a "more" current Used seats directory to YA server.
		/// </summary>
		/// <param name="users"></param>
		public void SetFeatures( Hashtable users )
		{
			ILicensedFeaturesDirectory.SetFeatures( users );
		}

		/// <summary>
		/// Gets the used seats directory from the licensing server.
		/// </summary>
		public Hashtable GetUsedSeats()
		{
			return ILicensedFeaturesDirectory.GetUsedSeats();
		}

		#region Private members
		private readonly string host = string.Empty;
		private readonly int port = int.MaxValue;
		#endregion
	}
}
