// Stand-in for the login and licence server: publishes RefusingLoginService over .NET Remoting at
// tcp://<this machine>:<port>/YAServer/YALoginService (port from the first argument, else 2114, the
// client's YAAccountInfo_ServerPort) until it is stopped; ErrorReportReceiver takes the error reports
// on the next port.
using System;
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
			ChannelServices.RegisterChannel(new TcpChannel(port), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(RefusingLoginService), "YAServer/YALoginService", WellKnownObjectMode.Singleton);
			Console.WriteLine("Login server stand-in listening on port " + port + "; every login is refused.");
			ErrorReportReceiver.Start(port + 1);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
