using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace SyriFen.Library
{
	/// <summary>
	/// The one client tcp:// remoting channel of the process. Each RegisterChannel is paired with
	/// an UnregisterChannel; the channel is registered by the first and removed by the last.
	/// </summary>
	public sealed class RemotingTcpChannel
	{
		private static TcpChannel channel;
		private static int users;

		private RemotingTcpChannel()
		{
		}

		public static void RegisterChannel()
		{
			lock (typeof(RemotingTcpChannel))
			{
				if (users == 0)
				{
					channel = new TcpChannel();
					ChannelServices.RegisterChannel(channel, false);
				}
				users++;
			}
		}

		public static void UnregisterChannel()
		{
			lock (typeof(RemotingTcpChannel))
			{
				if (users == 0)
				{
					return;
				}
				users--;
				if (users == 0)
				{
					ChannelServices.UnregisterChannel(channel);
					channel = null;
				}
			}
		}
	}
}
