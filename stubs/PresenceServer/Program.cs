// Stand-in for the WiredRed presence server: listens on the port of the first argument (else 35000, the
// client's WiredRedServer_Port) on every address of this machine and serves the ESDK control stand-in
// (stubs/ESDK) until it is stopped.
using System;
using System.Net;
using System.Net.Sockets;

namespace Stubs.PresenceServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 35000;
			TcpListener listener = new TcpListener(IPAddress.Any, port);
			listener.Start();
			Console.WriteLine("Presence server stand-in listening on port " + port + ".");
			new PresenceServer(listener).Run();
		}
	}
}
