// Stand-in for Belikov.GenuineChannels.GenuineTcp.GenuineTcpChannel (the Genuine Channels remoting
// library). The gtcp:// transport is handed on to System.Runtime.Remoting's TCP channel: gtcp:// URLs
// are turned into tcp:// ones on the way out and the channel publishes its own URLs as gtcp://, so
// objects published and fetched with gtcp://host:port/... cross processes.
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;

namespace Belikov.GenuineChannels.GenuineTcp
{
	public class GenuineTcpChannel : IChannelSender, IChannelReceiver
	{
		private const string GenuineScheme = "gtcp://";
		private const string TcpScheme = "tcp://";

		private readonly TcpChannel transport;
		private readonly string name = "gtcp";
		private readonly int priority = 1;

		/// <summary>
		/// Reads "name", "priority" and "port" (a channel without a port listens on a free one, so
		/// the server can call back into this process as Genuine Channels does over its connection);
		/// "InvocationTimeout" becomes the TCP channel's "timeout". "bindTo", "machineName",
		/// "useIpAddress" and "rejectRemoteRequests" are passed on as they are.
		/// </summary>
		public GenuineTcpChannel(IDictionary properties, IClientChannelSinkProvider clientSinkProvider, IServerChannelSinkProvider serverSinkProvider)
		{
			Hashtable tcpProperties = new Hashtable();
			if (properties != null)
			{
				foreach (DictionaryEntry entry in properties)
				{
					string key = Convert.ToString(entry.Key).ToLowerInvariant();
					switch (key)
					{
						case "name":
							name = Convert.ToString(entry.Value);
							break;
						case "priority":
							priority = Convert.ToInt32(entry.Value);
							break;
						case "port":
						case "bindto":
						case "machinename":
						case "useipaddress":
						case "rejectremoterequests":
							tcpProperties[key] = entry.Value;
							break;
						case "invocationtimeout":
							tcpProperties["timeout"] = entry.Value;
							break;
					}
				}
			}
			if (!tcpProperties.Contains("port"))
				tcpProperties["port"] = 0;
			tcpProperties["name"] = name + ".tcp";
			if (serverSinkProvider == null)
			{
				BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
				formatter.TypeFilterLevel = TypeFilterLevel.Full;
				serverSinkProvider = formatter;
			}
			transport = new TcpChannel(tcpProperties, clientSinkProvider, serverSinkProvider);
		}

		public string ChannelName
		{
			get { return name; }
		}

		public int ChannelPriority
		{
			get { return priority; }
		}

		public object ChannelData
		{
			get
			{
				ChannelDataStore store = transport.ChannelData as ChannelDataStore;
				if (store == null)
					return null;
				return new ChannelDataStore(ToGenuine(store.ChannelUris));
			}
		}

		public string Parse(string url, out string objectURI)
		{
			objectURI = null;
			if (!IsGenuine(url))
				return null;
			string channelUrl = transport.Parse(ToTcp(url), out objectURI);
			return channelUrl == null ? null : GenuineScheme + channelUrl.Substring(TcpScheme.Length);
		}

		public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
		{
			objectURI = null;
			if (url == null)
			{
				IChannelDataStore store = remoteChannelData as IChannelDataStore;
				if (store == null)
					return null;
				foreach (string uri in store.ChannelUris)
				{
					if (IsGenuine(uri))
					{
						url = uri;
						break;
					}
				}
			}
			if (!IsGenuine(url))
				return null;
			IMessageSink sink = transport.CreateMessageSink(ToTcp(url), null, out objectURI);
			return sink == null ? null : new TcpAddressingSink(sink);
		}

		public string[] GetUrlsForUri(string objectURI)
		{
			return ToGenuine(transport.GetUrlsForUri(objectURI));
		}

		public void StartListening(object data)
		{
			transport.StartListening(data);
		}

		public void StopListening(object data)
		{
			transport.StopListening(data);
		}

		/// <summary>
		/// The call messages carry the full gtcp:// URL of their object; the TCP channel on the other
		/// side reads that URL to find the object, so it is sent as the tcp:// URL it listens on.
		/// </summary>
		private class TcpAddressingSink : IMessageSink
		{
			private readonly IMessageSink next;

			public TcpAddressingSink(IMessageSink next)
			{
				this.next = next;
			}

			public IMessageSink NextSink
			{
				get { return next; }
			}

			public IMessage SyncProcessMessage(IMessage msg)
			{
				Readdress(msg);
				return next.SyncProcessMessage(msg);
			}

			public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
			{
				Readdress(msg);
				return next.AsyncProcessMessage(msg, replySink);
			}

			private static void Readdress(IMessage msg)
			{
				string uri = msg.Properties["__Uri"] as string;
				if (IsGenuine(uri))
					msg.Properties["__Uri"] = ToTcp(uri);
			}
		}

		private static bool IsGenuine(string url)
		{
			return url != null && url.StartsWith(GenuineScheme, StringComparison.OrdinalIgnoreCase);
		}

		private static string ToTcp(string url)
		{
			return TcpScheme + url.Substring(GenuineScheme.Length);
		}

		private static string[] ToGenuine(string[] urls)
		{
			if (urls == null)
				return null;
			string[] result = new string[urls.Length];
			for (int i = 0; i < urls.Length; i++)
			{
				string url = urls[i];
				result[i] = url != null && url.StartsWith(TcpScheme, StringComparison.OrdinalIgnoreCase)
					? GenuineScheme + url.Substring(TcpScheme.Length)
					: url;
			}
			return result;
		}
	}
}
