// Stand-in for the telephony server: registers the gtcp channel on the port of the first argument
// (else 2116, the client's TelephonyServerPort) and publishes, at the URIs the client fetches,
// the remoted phone-system object (TelephonyService/MiTAIdotNETRemoted), its configurator
// (TelephonyService/IMiTaiProxyConfigurator) and the event source the client subscribes to
// (SyriFen.DistributedEventService/IDistributedEventSource), until it is stopped; beside it the
// phone system's set port (SetServer) on the second argument (else 2117), where the softphone registers.
// Standard input stands in for the voice mail that leaves messages (see Main).
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using Belikov.GenuineChannels.GenuineTcp;

namespace Stubs.TelephonyServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 2116;
			Start(port);
			SetServer.Start(args.Length > 1 ? int.Parse(args[1]) : Stubs.WAVEAndSoftphoneLib.Softphone.SetPort);
			Console.WriteLine("Telephony server stand-in listening on port " + port + ".");
			// The phone system's voice mail, from standard input: "message <switch> <number> on|off"
			// leaves a message for the number or marks its messages heard.
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(' ');
				if (words.Length == 4 && words[0] == "message")
					Console.WriteLine(Module1.SXDepositMessage(words[1], words[2], words[3] == "on"));
			}
			Thread.Sleep(Timeout.Infinite);
		}

		public static MiTAIdotNETRemoted Start(int port)
		{
			Hashtable properties = new Hashtable();
			properties["name"] = "TelephonyServer";
			properties["port"] = port;
			ChannelServices.RegisterChannel(new GenuineTcpChannel(properties, null, null), false);
			DistributedEventSource events = new DistributedEventSource();
			MiTAIdotNETRemoted remoted = new MiTAIdotNETRemoted(events);
			RemotingServices.Marshal(remoted, "TelephonyService/MiTAIdotNETRemoted");
			RemotingServices.Marshal(new MiTaiProxyConfigurator(remoted, events), "TelephonyService/IMiTaiProxyConfigurator");
			RemotingServices.Marshal(events, "SyriFen.DistributedEventService/IDistributedEventSource");
			return remoted;
		}
	}
}
