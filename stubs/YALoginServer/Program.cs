// Stand-in for the YA server: publishes over .NET Remoting at tcp://<this machine>:<port>/ the login
// service (RefusingLoginService, YAServer/YALoginService) and the services the client calls beside it,
// which hand out what the data file holds (port from the first argument, else 2114, the client's
// YAAccountInfo_ServerPort; data file from the second, else YAServer.data beside the program) until
// it is stopped; ErrorReportReceiver takes the error reports on the next port. As the YA server, it
// also boots its presence agent and asks its licensing server for the licensed features (see RunOwnServices).
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Licensing;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Licensing;

namespace Stubs.YALoginServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 2114;
			Publish(port, args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "YAServer.data"));
			ErrorReportReceiver.Start(port + 1);
			RunOwnServices();
			Console.WriteLine("YA server stand-in listening on port " + port + "; every login is refused.");
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// The YA server's own services, at the addresses of its YAServerSettings: the presence agent (SyriFen.Presence.WiredRedService
		/// WiredRedServerService, after the store that keeps its UID), which logs in to the presence server and
		/// stays logged in; and the licensed features, asked through SyriFen.YA3.Licensing's LicensingServerProxy of the
		/// licensing server, whose stand-in (RefusingLicensingServer) listens on the port the section names.
		/// </summary>
		private static void RunOwnServices()
		{
			((IBootable)StoreService.Instance).Initialize();
			WiredRedServerService.Instance.Initialize();
			LicensingServerProxy licensing = new LicensingServerProxy();
			string host, port;
			licensing.GetLicensingServerSettings(out host, out port);
			RefusingLicensingServer.Start(int.Parse(port));
			IFeature[] features = licensing.GetLicensedFeatures();
			Console.WriteLine("The licensing server at " + host + ":" + port + " licenses " + features.Length + " features.");
		}

		/// <summary>
		/// The channel has its own name, so a client channel ("tcp") can be registered in the same process.
		/// </summary>
		public static void Publish(int port, string dataFile)
		{
			YAServerData data = new YAServerData(dataFile);
			Hashtable properties = new Hashtable();
			properties["name"] = "YAServer";
			properties["port"] = port;
			ChannelServices.RegisterChannel(new TcpChannel(properties, null, null), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(RefusingLoginService), "YAServer/YALoginService", WellKnownObjectMode.Singleton);
			RemotingServices.Marshal(new USBDeviceAdminService(data), "SyriFen.YA.Admin/IYAUSBDeviceAdminService");
			RemotingServices.Marshal(new PolicyBasedForwardingUpdateService(), "YAServer/PolicyBasedForwardingUpdateService");
			RemotingServices.Marshal(new CallLogServerService(data), "YAServer/YACallLogServerService2");
			RemotingServices.Marshal(new CorporateDirectoryService(data), "YAServer/CorporateDirectoryService");
			RemotingServices.Marshal(new CollaborationService(), "YAServer/CollaborationService");
			RemotingServices.Marshal(new ACDSettingsAdminService(data), "SyriFen.YA.Admin/IACDSettings2AdminService");
		}
	}
}
