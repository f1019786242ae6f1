// Stand-in for the YA server: publishes over .NET Remoting at tcp://<this machine>:<port>/ the login
// service (RefusingLoginService, YAServer/YALoginService) and the services the client calls beside it,
// which hand out what the data file holds (port from the first argument, else 2114, the client's
// YAAccountInfo_ServerPort; data file from the second, else YAServer.data beside the program) until
// it is stopped; ErrorReportReceiver takes the error reports on the next port.
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace Stubs.YALoginServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 2114;
			Publish(port, args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "YAServer.data"));
			ErrorReportReceiver.Start(port + 1);
			Console.WriteLine("YA server stand-in listening on port " + port + "; every login is refused.");
			Thread.Sleep(Timeout.Infinite);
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
