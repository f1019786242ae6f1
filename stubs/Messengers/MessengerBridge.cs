// Stand-in for the COM classes of Office Communicator (CommunicatorAPI.MessengerClass and
// MessengerNativeClass) and Windows Live Messenger (MSNMessenger.MessengerClass). Mono cannot create
// them, so the build step MessengersRetarget.targets points the client's "new ...MessengerClass()" at
// Create, which answers the library's coclass interface with the messenger that stands in for the
// program: one MessengerAPI.MessengerClass per library, filled from the messengers data file (see
// stubs/MessengerAPI/MessengerClass.cs). Calls, results and events are carried between the library's
// interfaces and that messenger by member name: its contacts and services come back as the library's
// IMessengerContact(s) and IMessengerService(s), its status as the library's MISTATUS. The messenger
// classes' Marshal.ReleaseComObject calls come to ReleaseComObject.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using MessengerAPI;

namespace Stubs.Messengers
{
	public class MessengerBridge : ComBridge
	{
		private static readonly Hashtable programs = new Hashtable();

		private MessengerBridge(Type clientInterface, object target)
			: base(clientInterface, target)
		{
		}

		/// <summary>The messenger of the coclass interface's library (CommunicatorAPI or MSNMessenger).</summary>
		public static object Create(RuntimeTypeHandle coclassInterface)
		{
			Type type = Type.GetTypeFromHandle(coclassInterface);
			MessengerClass program;
			lock (programs)
			{
				program = (MessengerClass)programs[type.Namespace];
				if (program == null)
					programs[type.Namespace] = program = new MessengerClass(type.Namespace);
			}
			MessengerBridge bridge = new MessengerBridge(type, program);
			program.OnMyStatusChange += delegate(int hr, MISTATUS status) { bridge.Raise("OnMyStatusChange", hr, status); };
			program.OnContactStatusChange += delegate(object contact, MISTATUS status) { bridge.Raise("OnContactStatusChange", contact, status); };
			program.OnContactListAdd += delegate(int hr, object contact) { bridge.Raise("OnContactListAdd", hr, contact); };
			program.OnContactListRemove += delegate(int hr, object contact) { bridge.Raise("OnContactListRemove", hr, contact); };
			program.OnContactFriendlyNameChange += delegate(int hr, object contact, string previous) { bridge.Raise("OnContactFriendlyNameChange", hr, contact, previous); };
			return bridge.GetTransparentProxy();
		}

		/// <summary>Marshal.ReleaseComObject for the messenger classes: a stand-in holds no COM object to release.</summary>
		public static int ReleaseComObject(object o)
		{
			return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
		}

		/// <summary>
		/// A value in the type the other side expects: enums by number, the messenger's objects as
		/// the library's interface of the same name (and back), enumerators item by item.
		/// </summary>
		protected override object Convert(object value, Type type)
		{
			if (value == null)
				return null;
			if (type.IsEnum)
				return Enum.ToObject(type, System.Convert.ToInt32(value));
			if (RemotingServices.IsTransparentProxy(value) && RemotingServices.GetRealProxy(value) is MessengerBridge)
				return ((MessengerBridge)RemotingServices.GetRealProxy(value)).target;
			if (value is IEnumerator)
			{
				ArrayList items = new ArrayList();
				for (IEnumerator e = (IEnumerator)value; e.MoveNext(); )
					items.Add(this.Convert(e.Current, typeof(object)));
				return items.GetEnumerator();
			}
			if (value.GetType().Namespace == "MessengerAPI")
			{
				Type library = this.clientInterface.Assembly.GetType(this.clientInterface.Namespace + "." + value.GetType().Name, true);
				return new MessengerBridge(library, value).GetTransparentProxy();
			}
			return value;
		}
	}
}
