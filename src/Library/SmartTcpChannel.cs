/*
 * Keeps one GenuineTcp remoting channel alive by reference count: the first RegisterChannel call
 * builds and registers it, later calls only add to the count, and the UnregisterChannel call that
 * brings the count to zero unregisters it.
 */
using System.Collections;

using Belikov.GenuineChannels.GenuineTcp;
using System.Runtime.Remoting.Channels;

namespace SyriFen.Library
{
	public class SmartTcpChannel
	{
		/// <summary>
		/// Registrations not yet matched by UnregisterChannel, guarded by lock(this).
		/// </summary>
		private int refs;
		private IChannel channel;
		private string name = string.Empty;

		public SmartTcpChannel(string name)
		{
			if (name != null) this.name = name;
		}

		public SmartTcpChannel()
		{
		}

		public void RegisterChannel()
		{
			lock(this)
			{
				if(refs <= 0)
				{
					IDictionary dict = new System.Collections.Hashtable();
					if (name.Length > 0) dict["name"] = name;
					channel = new GenuineTcpChannel(dict, null, null); // Create a new Cliemt channel
					ChannelServices.RegisterChannel(channel, false); // Register channel
					// Clears any negative count so this registration counts as one.
					refs = 0;
				}
				refs++;
			}
		}

		public void UnregisterChannel()
		{
			lock(this)
			{
				if (refs <= 0)
				{
					SyriFen.Application.Log.LogWarning("SmartTcpChannel", "UnregisterChannel called more times than RegisterChannel");
				}
				refs--;
				if (refs == 0)
				{
					ChannelServices.UnregisterChannel(channel);
					channel = null;
				}
			}
		}
	}
}
