// Stand-in for the WiredRed ESDK control (COM class ESDK.ESDKXClass, CLSID 2F2EBBF8-...), the presence
// and chat client of the WiredRed server. Mono has no COM to create the control, and no WiredRed server
// can be had here, so the client's "new ESDKXClass()" is pointed at Create (see ESDKRetarget.targets),
// and the control is the client of the server stand-in stubs/PresenceServer (PresenceServer.exe).
// Connect reaches the server at IP and Port and logs on as UID and Identity; the status set on the
// control (its own, or a UID's) goes out with SetStatus / SetStatusUID, status requests with
// GetStatusRequest*, a message built on the control with SetMessage. What the server sends back is kept
// for the Get calls and raised to the advised sinks on the control's reader thread, one event at a
// time in the order it came: OnClientConnected after the logon, OnStatus, OnMessage, OnClientError,
// and OnClientDisconnected when the connection ends (also after Disconnect).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs.ESDK
{
	public class ESDKControl : RealProxy, IRemotingTypeInfo
	{
		private static readonly Regex valueCall = new Regex("^(Set|Get)(Message|Status)(String|Integer|Boolean|DateTime)(UID)?$");
		private readonly Type controlInterface;
		private readonly Hashtable properties = new Hashtable();
		// Status set on the control, by UID ("" for the control's own), until it is sent.
		private readonly Hashtable ownStatus = new Hashtable();
		// Status the server sent, by UID.
		private readonly Hashtable statuses = new Hashtable();
		private readonly Hashtable messages = new Hashtable();
		private readonly ConnectionPoint events = new ConnectionPoint();
		private TcpClient server;
		private TextWriter writer;
		private bool blockRouting;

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
			Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
			object result = null;
			if (name == "FindConnectionPoint")
				return new ReturnMessage(null, new object[] { args[0], this.events }, 2, call.LogicalCallContext, call);
			lock (this)
			{
				if (name.StartsWith("get_"))
					result = this.properties[name.Substring(4)];
				else if (name.StartsWith("set_"))
					this.properties[name.Substring(4)] = args[0];
				else if (name == "Connect")
					result = this.Connect();
				else if (name == "Disconnect" && this.server != null)
					this.server.Client.Shutdown(SocketShutdown.Both);
				else if (name == "CreateID")
					result = Guid.NewGuid().ToString("B").ToUpper();
				else if (name == "CreateMessage")
				{
					result = Guid.NewGuid().ToString("B").ToUpper();
					this.messages[result] = new Message();
				}
				else if (name == "SetStatusBlockRouting")
				{
					this.blockRouting = (bool)args[0];
					this.Send("BLOCKROUTING", this.blockRouting ? "1" : "0");
				}
				else if (name == "SetStatus")
					result = this.SendStatus((string)this.properties["UID"], (string)this.properties["Identity"], (Hashtable)this.ownStatus[""]);
				else if (name == "SetStatusUID")
					result = this.SendStatus((string)args[0], (string)args[1], (Hashtable)this.ownStatus[args[0]]);
				else if (name == "GetStatusRequest")
					result = this.Send("REQUEST", args[0]);
				else if (name == "GetStatusRequestAll")
					result = this.Send("REQUESTALL");
				else if (name == "GetStatusRequestQuery")
					result = this.Send("QUERY", args[0]);
				else if (name == "SetMessage")
					result = this.SendMessage((string)args[0]);
				else if (name == "ClearMessage")
					this.messages.Remove(args[0]);
				else if (name.StartsWith("SetMessage") || name.StartsWith("GetMessage"))
					result = this.MessageCall(name, args, returnType);
				else
					result = this.StatusCall(name, args, returnType);
			}
			if (result == null && returnType == typeof(string))
				result = string.Empty;
			else if (result == null && returnType.IsValueType && returnType != typeof(void))
				result = Activator.CreateInstance(returnType);
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}

		/// <summary>Set/GetStatus{String,Integer,Boolean,DateTime}[UID]; values are kept as invariant text.</summary>
		private object StatusCall(string name, object[] args, Type returnType)
		{
			Match match = valueCall.Match(name);
			if (!match.Success || match.Groups[2].Value != "Status")
				return null;
			if (match.Groups[1].Value == "Get")
			{
				Hashtable status = (Hashtable)this.statuses[args[0]];
				return status == null ? null : Value((string)status[Convert.ToString(args[1], CultureInfo.InvariantCulture)], returnType);
			}
			// Own status has no UID argument.
			string uid = match.Groups[4].Success ? (string)args[0] : string.Empty;
			if (this.ownStatus[uid] == null)
				this.ownStatus[uid] = new Hashtable();
			((Hashtable)this.ownStatus[uid])[Text(args[args.Length - 2])] = Text(args[args.Length - 1]);
			return null;
		}

		private object MessageCall(string name, object[] args, Type returnType)
		{
			Message message = (Message)this.messages[args[0]];
			if (message == null)
				return null;
			Match match = valueCall.Match(name);
			if (match.Success && match.Groups[1].Value == "Set")
				message.Properties[Text(args[1])] = Text(args[2]);
			else if (match.Success)
				return Value((string)message.Properties[Text(args[1])], returnType);
			else if (name == "SetMessageBodyAsText" || name == "SetMessageBodyAsRTF")
				message.Body = (string)args[1];
			else if (name == "GetMessageBodyAsText" || name == "GetMessageBodyAsRTF")
				return message.Body;
			else if (name == "SetMessageRecipient")
				message.Recipients.Add(new string[] { (string)args[1], (string)args[2] });
			else if (name == "GetMessageRecipientCount")
				return message.Recipients.Count;
			else if (name == "GetMessageRecipientName")
				return ((string[])message.Recipients[(int)args[1]])[0];
			else if (name == "GetMessageRecipientUserCount")
				return 1;
			else if (name == "GetMessageRecipientUser")
				return ((string[])message.Recipients[(int)args[1]])[1];
			else if (name == "SetMessageAttachmentAsFile")
			{
				if (!File.Exists((string)args[1]))
					return false;
				message.Attachments.Add(new object[] { Path.GetFileName((string)args[1]), File.ReadAllBytes((string)args[1]) });
				return true;
			}
			else if (name == "GetMessageAttachmentCount")
				return message.Attachments.Count;
			else if (name == "GetMessageAttachmentName")
				return ((object[])message.Attachments[(int)args[1]])[0];
			else if (name == "GetMessageAttachmentAsFile")
			{
				File.WriteAllBytes((string)args[2], (byte[])((object[])message.Attachments[(int)args[1]])[1]);
				return true;
			}
			return null;
		}

		private static string Text(object value)
		{
			return value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static object Value(string text, Type type)
		{
			return text == null ? null : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		#region Server connection
		/// <summary>Opens the connection and logs on; false when the server cannot be reached.</summary>
		private bool Connect()
		{
			if (this.server != null)
				return false;
			try
			{
				this.server = new TcpClient((string)this.properties["IP"], (int)this.properties["Port"]);
			}
			catch (SocketException)
			{
				this.server = null;
				return false;
			}
			this.writer = new StreamWriter(this.server.GetStream(), new UTF8Encoding(false));
			Thread reader = new Thread(this.Read);
			reader.IsBackground = true;
			reader.Start(new StreamReader(this.server.GetStream(), Encoding.UTF8));
			this.Send("LOGON", this.properties["UID"], this.properties["Identity"]);
			if (this.blockRouting)
				this.Send("BLOCKROUTING", "1");
			return true;
		}

		private bool Send(params object[] fields)
		{
			if (this.writer == null)
				return false;
			try
			{
				PresenceLine.Write(this.writer, fields);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		private bool SendStatus(string uid, string identity, Hashtable status)
		{
			if (!(bool)this.properties["Connected"])
				return false;
			ArrayList line = new ArrayList(new object[] { "STATUS", uid, identity });
			if (status != null)
			{
				foreach (DictionaryEntry prop in status)
				{
					line.Add(prop.Key);
					line.Add(prop.Value);
				}
			}
			return this.Send(line.ToArray());
		}

		/// <summary>
		/// MESSAGE, the recipients' UIDs, then the message: ID, body, properties, recipients and
		/// attachments (base64), each list after its count.
		/// </summary>
		private bool SendMessage(string mid)
		{
			Message message = (Message)this.messages[mid];
			if (message == null || !(bool)this.properties["Connected"])
				return false;
			ArrayList line = new ArrayList(new object[] { "MESSAGE", message.Recipients.Count });
			foreach (string[] recipient in message.Recipients)
				line.Add(recipient[1]);
			line.Add(mid);
			line.Add(message.Body);
			line.Add(message.Properties.Count);
			foreach (DictionaryEntry prop in message.Properties)
			{
				line.Add(prop.Key);
				line.Add(prop.Value);
			}
			line.Add(message.Recipients.Count);
			foreach (string[] recipient in message.Recipients)
			{
				line.Add(recipient[0]);
				line.Add(recipient[1]);
			}
			line.Add(message.Attachments.Count);
			foreach (object[] attachment in message.Attachments)
			{
				line.Add(attachment[0]);
				line.Add(Convert.ToBase64String((byte[])attachment[1]));
			}
			return this.Send(line.ToArray());
		}

		/// <summary>The reader thread: keeps what the server sends and raises the events in order.</summary>
		private void Read(object stream)
		{
			try
			{
				string[] fields;
				while ((fields = PresenceLine.Read((TextReader)stream)) != null)
				{
					if (fields[0] == "CONNECTED")
					{
						lock (this)
							this.properties["Connected"] = true;
						this.Raise("OnClientConnected");
					}
					else if (fields[0] == "STATUS")
					{
						Hashtable status = new Hashtable();
						for (int i = 3; i + 1 < fields.Length; i += 2)
							status[fields[i]] = fields[i + 1];
						lock (this)
							this.statuses[fields[1]] = status;
						this.Raise("OnStatus", fields[1]);
					}
					else if (fields[0] == "MESSAGE")
					{
						string mid = this.ReadMessage(fields);
						this.Raise("OnMessage", mid, 0);
					}
					else if (fields[0] == "ERROR")
						this.Raise("OnClientError", fields[1]);
				}
			}
			catch (IOException ex)
			{
				this.Raise("OnClientError", ex.Message);
			}
			catch (ObjectDisposedException)
			{
			}
			lock (this)
			{
				this.properties["Connected"] = false;
				this.server.Close();
				this.server = null;
				this.writer = null;
			}
			this.Raise("OnClientDisconnected");
		}

		private string ReadMessage(string[] fields)
		{
			Message message = new Message();
			int i = 1;
			string mid = fields[i++];
			message.Body = fields[i++];
			for (int n = int.Parse(fields[i++]); n > 0; n--, i += 2)
				message.Properties[fields[i]] = fields[i + 1];
			for (int n = int.Parse(fields[i++]); n > 0; n--, i += 2)
				message.Recipients.Add(new string[] { fields[i], fields[i + 1] });
			for (int n = int.Parse(fields[i++]); n > 0; n--, i += 2)
				message.Attachments.Add(new object[] { fields[i], Convert.FromBase64String(fields[i + 1]) });
			lock (this)
				this.messages[mid] = message;
			return mid;
		}

		/// <summary>Calls the event's method on every advised sink.</summary>
		private void Raise(string name, params object[] args)
		{
			foreach (object sink in this.events.Sinks)
			{
				try
				{
					sink.GetType().GetMethod(name).Invoke(sink, args);
				}
				catch (TargetInvocationException ex)
				{
					Console.Error.WriteLine("ESDK stand-in: " + name + " handler failed: " + ex.InnerException);
				}
			}
		}
		#endregion

		private class Message
		{
			public readonly Hashtable Properties = new Hashtable();
			public readonly ArrayList Recipients = new ArrayList();
			public readonly ArrayList Attachments = new ArrayList();
			public string Body = string.Empty;
		}

		/// <summary>The control's event source: keeps the sinks the client advises.</summary>
		private class ConnectionPoint : IConnectionPoint
		{
			private readonly Hashtable sinks = new Hashtable();
			private int lastCookie;

			public ICollection Sinks
			{
				get { lock (this.sinks) return new ArrayList(this.sinks.Values); }
			}

			public void Advise(object sink, out int cookie)
			{
				lock (this.sinks)
				{
					cookie = ++this.lastCookie;
					this.sinks[cookie] = sink;
				}
			}

			public void Unadvise(int cookie)
			{
				lock (this.sinks)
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
