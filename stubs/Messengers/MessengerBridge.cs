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
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using MessengerAPI;

namespace Stubs.Messengers
{
	public class MessengerBridge : RealProxy, IRemotingTypeInfo
	{
		private static readonly Hashtable programs = new Hashtable();
		private readonly Type clientInterface;
		private readonly object target;
		private readonly Hashtable handlers = new Hashtable();

		private MessengerBridge(Type clientInterface, object target)
			: base(clientInterface)
		{
			this.clientInterface = clientInterface;
			this.target = target;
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

		public string TypeName
		{
			get { return this.clientInterface.FullName; }
			set { }
		}

		public bool CanCastTo(Type type, object o)
		{
			return type.IsAssignableFrom(this.clientInterface);
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			string name = call.MethodName;
			Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
			object result = null;
			if (name.StartsWith("add_") || name.StartsWith("remove_"))
			{
				string ev = name.Substring(name.IndexOf('_') + 1);
				lock (this.handlers)
					this.handlers[ev] = name.StartsWith("add_") ? Delegate.Combine((Delegate)this.handlers[ev], (Delegate)call.Args[0]) : Delegate.Remove((Delegate)this.handlers[ev], (Delegate)call.Args[0]);
			}
			else
			{
				PropertyInfo property = this.target.GetType().GetProperty(name.Substring(name.IndexOf('_') + 1));
				MethodInfo method = property != null && (name.StartsWith("get_") || name.StartsWith("set_")) ? (name.StartsWith("get_") ? property.GetGetMethod() : property.GetSetMethod()) : this.target.GetType().GetMethod(name);
				if (method == null)
					throw new NotSupportedException("The messenger stand-in has no " + name + ".");
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = new object[parameters.Length];
				for (int i = 0; i < args.Length; i++)
					args[i] = Convert(call.Args[i], parameters[i].ParameterType, this.clientInterface);
				result = Convert(method.Invoke(this.target, args), returnType, this.clientInterface);
			}
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}

		/// <summary>Calls the client's handlers of the event with the arguments in the library's types.</summary>
		private void Raise(string ev, params object[] args)
		{
			Delegate handler;
			lock (this.handlers)
				handler = (Delegate)this.handlers[ev];
			if (handler == null)
				return;
			ParameterInfo[] parameters = handler.Method.GetParameters();
			for (int i = 0; i < args.Length; i++)
				args[i] = Convert(args[i], parameters[i].ParameterType, this.clientInterface);
			handler.DynamicInvoke(args);
		}

		/// <summary>
		/// A value in the type the other side expects: enums by number, the messenger's objects as
		/// the library's interface of the same name (and back), enumerators item by item.
		/// </summary>
		private static object Convert(object value, Type type, Type clientInterface)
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
					items.Add(Convert(e.Current, typeof(object), clientInterface));
				return items.GetEnumerator();
			}
			if (value.GetType().Namespace == "MessengerAPI")
			{
				Type library = clientInterface.Assembly.GetType(clientInterface.Namespace + "." + value.GetType().Name, true);
				return new MessengerBridge(library, value).GetTransparentProxy();
			}
			return value;
		}
	}
}
