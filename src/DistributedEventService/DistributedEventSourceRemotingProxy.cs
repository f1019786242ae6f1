/*
 * Builds a remoting proxy to the event source from static address settings that the client fills
 * in.
 */
using System;

using SyriFen.DistributedEventService;

namespace SyriFen.DistributedEventService
{
	public class DistributedEventSourceRemotingProxy
	{
		public static IDistributedEventSource IDistributedEventSource
		{
			get
			{
				Type t = typeof (IDistributedEventSource);
				
				
				return 
					Activator.GetObject(t, 
					"gtcp://" + RemotingConfigurations.DistributedSeverIP + ":" +
					RemotingConfigurations.DistributedServerPort +
					"/SyriFen.DistributedEventService/IDistributedEventSource")
					as IDistributedEventSource;
			}
		}

		/// <summary>
		/// Static configuration settings for the connection to the distributed event server.
		/// </summary>
		public class RemotingConfigurations
		{
			private RemotingConfigurations(){}
			public static string DistributedSeverIP = "";
			public static string DistributedServerPort = "";
		}
	}
}
