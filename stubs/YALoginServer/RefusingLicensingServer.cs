// Stand-in for the licensing server the YA server asks (SyriFen.YA3.Licensing's LicensingServerProxy) at
// gtcp://<LicenseServer_IP>:<LicenseServer_Port>/YALicensingServer/LicensingService and
// .../YALicensingServer/YALicensedFeaturesDirectory: a licence server that holds no licence, so it
// always refuses: it licenses no features, has no seats to give or count, and refuses every
// authorisation and every licence or seat change.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Belikov.GenuineChannels.GenuineTcp;
using SyriFen.Licensing;
using SyriFen.YA3.Licensing;

namespace Stubs.YALoginServer
{
	public class RefusingLicensingServer : MarshalByRefObject, ILicensingService, ILicensedFeaturesDirectory
	{
		/// <summary>
		/// Listens on the port over the gtcp channel, which also carries this process's own calls to it.
		/// </summary>
		public static void Start(int port)
		{
			Hashtable properties = new Hashtable();
			properties["name"] = "YALicensingServer";
			properties["port"] = port;
			ChannelServices.RegisterChannel(new GenuineTcpChannel(properties, null, null), false);
			RemotingServices.Marshal(new RefusingLicensingServer(), "YALicensingServer/LicensingService");
			RemotingServices.Marshal(new RefusingLicensingServer(), "YALicensingServer/YALicensedFeaturesDirectory");
		}

		private static Exception Refused(string what)
		{
			Console.WriteLine("Licensing server: " + what + " refused, no licence is held.");
			return new ApplicationException("The licensing server holds no licence: " + what + " refused.");
		}

		public IAuthorization Authorize(ILicense serverLicense, int userID, ILicense clientLicense)
		{
			throw Refused("authorisation of user " + userID);
		}

		public void UpdateLicense(string license)
		{
			throw Refused("licence update");
		}

		public IFeature[] GetLicensedFeatures()
		{
			return new IFeature[0];
		}

		public bool IsLicensed()
		{
			return false;
		}

		public ILicense GetServerLicense(ILicense serverLicense)
		{
			throw Refused("server licence");
		}

		public Hashtable GetAvailableSeatsCount()
		{
			return new Hashtable();
		}

		public Hashtable GetUsedSeatsCount()
		{
			return new Hashtable();
		}

		public Hashtable GetFeatureUsers()
		{
			return new Hashtable();
		}

		public Hashtable GetUserFeatures()
		{
			return new Hashtable();
		}

		public void SetFeatures(int[] userIDs, IFeature[] features)
		{
			throw Refused("seats");
		}

		public Hashtable GetLicensedUsers()
		{
			return new Hashtable();
		}

		public int UsedSeats(int featureId)
		{
			return 0;
		}

		public Hashtable GetUsedSeats()
		{
			return new Hashtable();
		}

		public void SetFeatures(int userID, IFeature[] feature)
		{
			throw Refused("seats");
		}

		public void SetFeatures(Hashtable userFeatures)
		{
			throw Refused("seats");
		}

		public ArrayList GetFeatures(int userId)
		{
			return new ArrayList();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
