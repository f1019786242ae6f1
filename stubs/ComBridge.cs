// Base of the stand-ins for COM classes that Mono cannot create (stubs/Messengers,
// stubs/WAVEAndSoftphoneLib): a transparent proxy that answers the library's interface from a plain
// object by member name. The handlers the client adds to the interface's events are kept and called
// by Raise; values going either way are put in the type the other side expects by Convert.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Stubs
{
	public abstract class ComBridge : RealProxy, IRemotingTypeInfo
	{
		protected readonly Type clientInterface;
		protected readonly object target;
		private readonly Hashtable handlers = new Hashtable();

		protected ComBridge(Type clientInterface, object target)
			: base(clientInterface)
		{
			this.clientInterface = clientInterface;
			this.target = target;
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
					throw new NotSupportedException("The stand-in " + this.target.GetType().FullName + " has no " + name + ".");
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = new object[parameters.Length];
				for (int i = 0; i < args.Length; i++)
					args[i] = this.Convert(call.Args[i], parameters[i].ParameterType);
				result = this.Convert(method.Invoke(this.target, args), returnType);
			}
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}

		/// <summary>Calls the client's handlers of the event with the arguments in the library's types.</summary>
		protected void Raise(string ev, params object[] args)
		{
			Delegate handler;
			lock (this.handlers)
				handler = (Delegate)this.handlers[ev];
			if (handler == null)
				return;
			ParameterInfo[] parameters = handler.Method.GetParameters();
			for (int i = 0; i < args.Length; i++)
				args[i] = this.Convert(args[i], parameters[i].ParameterType);
			handler.DynamicInvoke(args);
		}

		/// <summary>The value in the type the other side expects.</summary>
		protected abstract object Convert(object value, Type type);
	}
}
