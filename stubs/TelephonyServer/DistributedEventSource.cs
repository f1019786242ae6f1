// Stand-in for the distributed event service of the telephony server (SyriFen.DistributedEventService's IDistributedEventSource):
// keeps the subscribed sinks by event name and hands each signalled event to the sinks of its name.
// A client process that subscribes again under the same sink name replaces its old sink (processes of
// one user, such as the client and the YA server, each keep theirs), and a sink that can no longer be
// reached is dropped.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using SyriFen.DistributedEventService;

namespace Stubs.TelephonyServer
{
	public class DistributedEventSource : MarshalByRefObject, IDistributedEventSource
	{
		private readonly Hashtable sinks = new Hashtable();	// event name -> Hashtable sink name -> sink

		public void Initialize()
		{
		}

		public void Uninitialize()
		{
			lock (sinks)
				sinks.Clear();
		}

		public bool IsAlive()
		{
			return true;
		}

		/// <summary>
		/// Runs on the caller's thread, so events signalled from one thread reach each sink in
		/// the order they were signalled.
		/// </summary>
		public void Signal(IDistributedEvent distributedEvent)
		{
			ArrayList targets;
			lock (sinks)
			{
				Hashtable named = sinks[distributedEvent.Name] as Hashtable;
				if (named == null)
					return;
				targets = new ArrayList(named);
			}
			foreach (DictionaryEntry entry in targets)
			{
				try
				{
					((IDistributedEventSink)entry.Value).Enqueue(distributedEvent);
				}
				catch (Exception e)
				{
					Console.WriteLine("Dropping sink " + entry.Key + " of " + distributedEvent.Name + ": " + e.Message);
					lock (sinks)
					{
						Hashtable named = sinks[distributedEvent.Name] as Hashtable;
						if (named != null && named[entry.Key] == entry.Value)
							named.Remove(entry.Key);
					}
				}
			}
		}

		public void Subscribe(string eventName, IDistributedEventSink eventSink)
		{
			string name = Key(eventSink);
			lock (sinks)
			{
				Hashtable named = sinks[eventName] as Hashtable;
				if (named == null)
					sinks[eventName] = named = new Hashtable();
				named[name] = eventSink;
			}
		}

		public void UnSubscribe(string eventName, IDistributedEventSink eventSink)
		{
			string name = Key(eventSink);
			lock (sinks)
			{
				Hashtable named = sinks[eventName] as Hashtable;
				if (named != null)
					named.Remove(name);
			}
		}

		/// <summary>The sink's name and the address of the process it lives in.</summary>
		private static string Key(IDistributedEventSink eventSink)
		{
			string process = "";
			if (RemotingServices.IsTransparentProxy(eventSink))
				foreach (object data in RemotingServices.GetObjRefForProxy((MarshalByRefObject)eventSink).ChannelInfo.ChannelData)
					if (data is ChannelDataStore && process.Length == 0)
						process = string.Join(" ", ((ChannelDataStore)data).ChannelUris);
			return (eventSink.Name ?? "") + " " + process;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
