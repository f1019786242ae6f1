/*
 * Receives telephony notifications from a WMCOPYDATA channel and raises them again as COM events.
 * The constructor opens the channel and subscribes OnChannelMessageReceived. Each incoming message
 * id selects one of four events. For every event except disconnect, ExtractData first decodes the
 * payload into a name and a number. COM clients see the events through the __Listener source
 * interface, while the _Listener class interface carries only the object-safety methods.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TelephonyProxy
{
	[ComSourceInterfaces("TelephonyProxy.Listener+__Listener")]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("CE21C9EE-6671-4B1C-8B01-D7AA4C52CB6C")]
	[ComClass("CE21C9EE-6671-4B1C-8B01-D7AA4C52CB6C")]
	public class Listener : Listener._Listener, IObjectSafety
	{

		/// <summary>
		/// Returns 0 and keeps nothing, so the options that GetInterfaceSafetyOptions reports never
		/// change.
		/// </summary>
		public int SetInterfaceSafetyOptions(ref System.Guid iid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return 0;
		}

		int TelephonyProxy.Listener._Listener.SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return SetInterfaceSafetyOptions(ref iid, dwOptionSetMask, dwEnabledOptions);
		}

		int TelephonyProxy.IObjectSafety.SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return SetInterfaceSafetyOptions(ref iid, dwOptionSetMask, dwEnabledOptions);
		}

		public int GetInterfaceSafetyOptions(ref System.Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x1;
			const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x2;

			// Value 3 (1 | 2) is reported as both supported and enabled, whatever the iid.
			pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			return 0;
		}

		int TelephonyProxy.Listener._Listener.GetInterfaceSafetyOptions(ref Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			return GetInterfaceSafetyOptions(ref iid, ref pdwSupportedOptions, ref pdwEnabledOptions);
		}

		int TelephonyProxy.IObjectSafety.GetInterfaceSafetyOptions(ref Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			return GetInterfaceSafetyOptions(ref iid, ref pdwSupportedOptions, ref pdwEnabledOptions);
		}

		
		public delegate void ConnectEventHandler(string name, string number);
		
		public delegate void DisconnectEventHandler();
		
		public delegate void OfferingEventHandler(string name, string number);
		
		public delegate void RingbackEventHandler(string name, string number);
		/// <summary>
		/// Backing delegate for Connect. It stays null until a handler is attached, and FireConnect
		/// checks for that.
		/// </summary>
		private ConnectEventHandler ConnectEvent;
		
		/// <summary>
		/// COM hosts bind to these members by name and DispId. Each member must match an event on
		/// this class in name and signature, or that event is not delivered.
		/// </summary>
		[ComVisible(true)]
		[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
		public interface __Listener
		{
			
			[DispId(1)]
			void Connect(string name, string number);
			
			[DispId(2)]
			void Disconnect();
			
			[DispId(3)]
			void Ringback(string name, string number);
			
			[DispId(4)]
			void Offering(string name, string number);
		}
		public event ConnectEventHandler Connect
		{
			// Synchronized locks the instance for the duration of add and remove, so concurrent
			// subscriptions cannot lose a handler while the delegate is recombined.
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ConnectEvent = (ConnectEventHandler)System.Delegate.Combine(ConnectEvent, value);
			}
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ConnectEvent = (ConnectEventHandler)System.Delegate.Remove(ConnectEvent, value);
			}
		}
		private DisconnectEventHandler DisconnectEvent;
		public event DisconnectEventHandler Disconnect
		{
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				DisconnectEvent = (DisconnectEventHandler)System.Delegate.Combine(DisconnectEvent, value);
			}
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				DisconnectEvent = (DisconnectEventHandler)System.Delegate.Remove(DisconnectEvent, value);
			}
		}
		private RingbackEventHandler RingbackEvent;
		public event RingbackEventHandler Ringback
		{
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				RingbackEvent = (RingbackEventHandler)System.Delegate.Combine(RingbackEvent, value);
			}
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				RingbackEvent = (RingbackEventHandler)System.Delegate.Remove(RingbackEvent, value);
			}
		}
		private OfferingEventHandler OfferingEvent;
		public event OfferingEventHandler Offering
		{
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				OfferingEvent = (OfferingEventHandler)System.Delegate.Combine(OfferingEvent, value);
			}
			[DebuggerNonUserCode()]
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				OfferingEvent = (OfferingEventHandler)System.Delegate.Remove(OfferingEvent, value);
			}
		}

		/// <summary>
		/// Held in a field so that the channel and its MessageReceived subscription last as long as
		/// this listener.
		/// </summary>
		private WMCOPYDATA channel;
		private void FireConnect(string name, string number)
		{
			// The ?. reads the field once and skips the call when no handler is attached, instead
			// of throwing.
			ConnectEvent?.Invoke(name, number);
		}
		private void FireDisconnect()
		{
			DisconnectEvent?.Invoke();
		}
		private void FireOffering(string name, string number)
		{
			OfferingEvent?.Invoke(name, number);
		}
		private void FireRingback(string name, string number)
		{
			RingbackEvent?.Invoke(name, number);
		}
		/// <summary>
		/// Message ids expected from the channel. Any other id makes OnChannelMessageReceived
		/// throw.
		/// </summary>
		private const int CONNECTED = 0x0;
		private const int DISCONNECTED = 0x1;
		private const int OFFERRED = 0x2;
		private const int RUNGBACK = 0x3;
		/// <summary>
		/// Class interface for COM clients. Its DispIds 1 and 2 are separate from the DispIds of
		/// the __Listener events.
		/// </summary>
		[ComVisible(true)]
		public interface _Listener
		{
			
			[DispId(1)]
			int SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions);
			
			[DispId(2)]
			int GetInterfaceSafetyOptions(ref Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions);
		}

		public Listener()
		{
			channel = new WMCOPYDATA("YA Invisible Window");
			channel.Initialize(false);
			// Without this subscription no event is ever raised, because OnChannelMessageReceived
			// is the only caller of the Fire methods.
			channel.MessageReceived += OnChannelMessageReceived;
		}

		private void OnChannelMessageReceived(object sender, IPCMessageEventArgs e)
		{
			// MessageID is boxed, so it is converted back to int. For example, id 2 takes the
			// OFFERRED case and raises Offering.
			switch (Conversions.ToInteger(e.MessageID))
			{
				case CONNECTED:
				{
					string name = "";
					string number = "";
					ExtractData(e.MessageData, ref name, ref number);
					FireConnect(name, number);
					break;
				}
				case DISCONNECTED:
				{
					// A disconnect carries no useful payload, so MessageData is not read.
					FireDisconnect();
					break;
				}
				case OFFERRED:
				{
					string name = "";
					string number = "";
					ExtractData(e.MessageData, ref name, ref number);
					FireOffering(name, number);
					break;
				}
				case RUNGBACK:
				{
					string name = "";
					string number = "";
					ExtractData(e.MessageData, ref name, ref number);
					FireRingback(name, number);
					break;
				}
				default:
				{
					// An unknown id throws a plain Exception out of the channel's MessageReceived
					// handler, and no event is raised.
					throw new Exception();
				}
			}
		}

		/// <summary>
		/// Decodes the payload as ASCII text of the form name=number. For example, "Desk=5551234"
		/// yields name "Desk" and number "5551234". A null payload makes GetString throw.
		/// </summary>
		private static void ExtractData(byte[] data, ref string name, ref string number)
		{
			string buff = System.Text.Encoding.ASCII.GetString(data);
			string[] fields = buff.Split('=');
			// Exactly one '=' is required. "a=b=c" splits into three fields and "abc" into one,
			// and both cases give empty strings for name and number.
			if (fields.Length == 2)
			{
				name = fields[0];
				number = fields[1];
			}
			else
			{
				name = "";
				number = "";
			}
		}
	}
}
