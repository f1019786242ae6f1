/*
 * Exposes a COM-creatable object whose two dispatch methods send requests over a WMCOPYDATA
 * channel that the constructor opens. Dial encodes the number as ASCII and sends it with message
 * id DIALNUMBER. GetLastEvent sends an empty buffer with id LASTEVENT. Both send to the same
 * DESTINATION string. The object-safety methods can be reached through both _Commander and
 * IObjectSafety, and each explicit implementation forwards to the public method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace TelephonyProxy
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("af339a77-b994-4da7-8259-d2b3585ad944")]
	[ComClass("af339a77-b994-4da7-8259-d2b3585ad944")]
	public class Commander : Commander._Commander, IObjectSafety
	{

		/// <summary>
		/// Created and initialized in the constructor; Dial and GetLastEvent send everything
		/// through it.
		/// </summary>
		private WMCOPYDATA channel;
		private const int DIALNUMBER = 0;
		private const int LASTEVENT = 1;

		private const string DESTINATION = "8629f55f-a454-443d-b4aa-b9e61dc31a8f";

		/// <summary>
		/// Returns 0 for any iid and mask and stores nothing, so later GetInterfaceSafetyOptions
		/// results never change.
		/// </summary>
		public int SetInterfaceSafetyOptions(ref System.Guid iid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return 0;
		}

		int TelephonyProxy.Commander._Commander.SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return SetInterfaceSafetyOptions(ref iid, dwOptionSetMask, dwEnabledOptions);
		}

		int TelephonyProxy.IObjectSafety.SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return SetInterfaceSafetyOptions(ref iid, dwOptionSetMask, dwEnabledOptions);
		}

		public int GetInterfaceSafetyOptions(ref System.Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
			const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;

			// Both bits together, value 3, are reported as supported and enabled for every iid.
			pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			return 0;
		}

		int TelephonyProxy.Commander._Commander.GetInterfaceSafetyOptions(ref Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			return GetInterfaceSafetyOptions(ref iid, ref pdwSupportedOptions, ref pdwEnabledOptions);
		}

		int TelephonyProxy.IObjectSafety.GetInterfaceSafetyOptions(ref Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			return GetInterfaceSafetyOptions(ref iid, ref pdwSupportedOptions, ref pdwEnabledOptions);
		}

		
		[DispId(1)]
		public void Dial(string number)
		{
			// ASCII encoding turns each character above 127 into '?', so "12é" is sent as "12?". A
			// null number makes GetBytes throw before anything is sent.
			byte[] buff = System.Text.Encoding.ASCII.GetBytes(number);
			channel.SendMessage(DIALNUMBER, ref buff, DESTINATION);
		}
		
		[DispId(2)]
		public void GetLastEvent()
		{
			// The request has no payload, so the message id alone tells the receiver what is
			// asked.
			byte[] buff = new byte[0];
			channel.SendMessage(LASTEVENT, ref buff, DESTINATION);
		}

		public Commander()
		{
			channel = new WMCOPYDATA("foo");
			channel.Initialize(false);
		}
		[ComVisible(true)]
		public interface _Commander
		{
			
			/// <summary>
			/// Dial and GetLastEvent keep DispIds 1 and 2 both here and on the public methods, so
			/// script calls bind to the same members.
			/// </summary>
			[DispId(3)]
			int SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions);
			
			[DispId(4)]
			int GetInterfaceSafetyOptions(ref Guid iid, ref int pdwSupportedOptions, ref int pdwEnabledOptions);
			
			[DispId(1)]
			void Dial(string number);
			
			[DispId(2)]
			void GetLastEvent();
		}
	}
}
