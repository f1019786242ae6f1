// Stand-in for the WiredRed ESDK control (COM class ESDK.ESDKXClass, CLSID 2F2EBBF8-...), the presence
// and chat client of the WiredRed server. Mono has no COM to create the control, and no WiredRed server
// can be had here, so the client's "new ESDKXClass()" is pointed at Create (see ESDKRetarget.targets).
// The object answers every call of the control's interface: it keeps the properties, messages, status
// and commands set on it and gives them back, and hands out its event connection point. Connect
// answers false and Connected stays false: there is no presence server to reach.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;

namespace Stubs.ESDK
{
	public class ESDKControl : RealProxy, IRemotingTypeInfo
	{
		private static readonly Regex valueCall = new Regex("^(Set|Get)(Message|Status)(String|Integer|Boolean|DateTime)(UID)?$");
		private readonly Type controlInterface;
		private readonly Hashtable properties = new Hashtable();
		private readonly Hashtable values = new Hashtable();
		private readonly ConnectionPoint events = new ConnectionPoint();

		private ESDKControl(Type controlInterface)
			: base(controlInterface)
		{
			this.controlInterface = controlInterface;
			this.properties["Connected"] = false;
		}

		/// <summary>Makes a control; the caller's assembly holds the control's interface ESDK.IESDKX.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Create()
		{
			Type controlInterface = Assembly.GetCallingAssembly().GetType("ESDK.IESDKX", true);
			return new ESDKControl(controlInterface).GetTransparentProxy();
		}

		public string TypeName
		{
			get { return this.controlInterface.FullName; }
			set { }
		}

		public bool CanCastTo(Type type, object o)
		{
			return type.IsAssignableFrom(this.controlInterface) || type == typeof(IConnectionPointContainer);
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			object[] args = call.Args;
			string name = call.MethodName;
			object result = null;
			if (name == "FindConnectionPoint")
				return new ReturnMessage(null, new object[] { args[0], this.events }, 2, call.LogicalCallContext, call);
			if (name.StartsWith("get_"))
				result = this.properties[name.Substring(4)];
			else if (name.StartsWith("set_"))
				this.properties[name.Substring(4)] = args[0];
			else if (name.StartsWith("Create") && ((MethodInfo)call.MethodBase).ReturnType == typeof(string))
				result = Guid.NewGuid().ToString("B").ToUpper();
			else if (name == "ClearMessage")
				this.ClearMessage((string)args[0]);
			else
			{
				Match match = valueCall.Match(name);
				if (match.Success)
				{
					// Own status has no UID argument: it is kept under the control's UID.
					bool ownStatus = match.Groups[2].Value == "Status" && !match.Groups[4].Success && match.Groups[1].Value == "Set";
					string key = ownStatus ? (string)this.properties["UID"] : (string)args[0];
					int prop = Convert.ToInt32(args[ownStatus ? 0 : 1]);
					string slot = match.Groups[2].Value + "\n" + key + "\n" + prop;
					if (match.Groups[1].Value == "Set")
						this.values[slot] = args[args.Length - 1];
					else
						result = this.values[slot];
				}
			}
			Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
			if (result == null && returnType == typeof(string))
				result = string.Empty;
			else if (result == null && returnType.IsValueType && returnType != typeof(void))
				result = Activator.CreateInstance(returnType);
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}

		private void ClearMessage(string messageId)
		{
			foreach (string slot in new ArrayList(this.values.Keys))
				if (slot.StartsWith("Message\n" + messageId + "\n"))
					this.values.Remove(slot);
		}

		/// <summary>The control's event source: keeps the sinks the client advises.</summary>
		private class ConnectionPoint : IConnectionPoint
		{
			private readonly Hashtable sinks = new Hashtable();
			private int lastCookie;

			public void Advise(object sink, out int cookie)
			{
				cookie = ++this.lastCookie;
				this.sinks[cookie] = sink;
			}

			public void Unadvise(int cookie)
			{
				this.sinks.Remove(cookie);
			}

			public void GetConnectionInterface(out Guid iid)
			{
				throw new NotSupportedException();
			}

			public void GetConnectionPointContainer(out IConnectionPointContainer container)
			{
				throw new NotSupportedException();
			}

			public void EnumConnections(out IEnumConnections connections)
			{
				throw new NotSupportedException();
			}
		}
	}
}
