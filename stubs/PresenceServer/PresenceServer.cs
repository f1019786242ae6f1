// Stand-in for the WiredRed presence server: keeps the connected users (UID and identity) and the
// status properties published for each UID, sends a UID's status to every client that asked for it
// (by UID, by identity or for all) whenever it changes, and relays messages to the connected clients
// of their recipients. A client that leaves takes its status with it, so its watchers see it offline.
// It speaks PresenceLine lines: LOGON uid identity, STATUS uid identity (prop value)*, REQUEST uid,
// REQUESTALL, QUERY identity, BLOCKROUTING 1|0, MESSAGE count uid* fields*; it answers CONNECTED,
// STATUS, MESSAGE fields* and ERROR text.
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Stubs.ESDK;

namespace Stubs.PresenceServer
{
	public class PresenceServer
	{
		private readonly TcpListener listener;
		private readonly Hashtable users = new Hashtable();
		private readonly Hashtable identities = new Hashtable();
		private readonly Hashtable statuses = new Hashtable();
		private readonly Hashtable watchers = new Hashtable();
		private readonly ArrayList watchersOfAll = new ArrayList();

		public PresenceServer(TcpListener listener)
		{
			this.listener = listener;
		}

		/// <summary>Serves each client on a thread of its own until the listener is stopped.</summary>
		public void Run()
		{
			try
			{
				while (true)
				{
					Thread thread = new Thread(new Client(this, this.listener.AcceptTcpClient()).Serve);
					thread.IsBackground = true;
					thread.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Handle(Client client, string[] fields)
		{
			switch (fields[0])
			{
				case "LOGON":
					if (fields[1].Length == 0)
					{
						client.Send("ERROR", "Logon without a UID.");
						client.Close();
						return;
					}
					client.UID = fields[1];
					this.users[client.UID] = client;
					this.identities[client.UID] = fields[2];
					Console.WriteLine("Logon of " + fields[2] + " (" + client.UID + ")");
					client.Send("CONNECTED");
					break;
				case "STATUS":
					Hashtable status = (Hashtable)this.statuses[fields[1]];
					if (status == null)
						this.statuses[fields[1]] = status = new Hashtable();
					if (fields[2].Length > 0)
						this.identities[fields[1]] = fields[2];
					for (int i = 3; i + 1 < fields.Length; i += 2)
						status[fields[i]] = fields[i + 1];
					this.Publish(fields[1]);
					break;
				case "REQUEST":
					this.Watch(client, fields[1]);
					break;
				case "REQUESTALL":
					if (!this.watchersOfAll.Contains(client))
						this.watchersOfAll.Add(client);
					foreach (string uid in new ArrayList(this.statuses.Keys))
						client.Send(this.StatusLine(uid));
					break;
				case "QUERY":
					foreach (DictionaryEntry identity in new Hashtable(this.identities))
						if ((string)identity.Value == fields[1])
							this.Watch(client, (string)identity.Key);
					break;
				case "BLOCKROUTING":
					client.BlockRouting = fields[1] == "1";
					break;
				case "MESSAGE":
					int count = int.Parse(fields[1]);
					object[] message = new object[fields.Length - 1 - count];
					message[0] = "MESSAGE";
					Array.Copy(fields, 2 + count, message, 1, message.Length - 1);
					for (int i = 0; i < count; i++)
					{
						Client recipient = (Client)this.users[fields[2 + i]];
						if (recipient != null)
							recipient.Send(message);
					}
					break;
			}
		}

		private void Watch(Client client, string uid)
		{
			ArrayList list = (ArrayList)this.watchers[uid];
			if (list == null)
				this.watchers[uid] = list = new ArrayList();
			if (!list.Contains(client))
				list.Add(client);
			client.Send(this.StatusLine(uid));
		}

		/// <summary>Sends the UID's status to its watchers, but to none that block routing.</summary>
		private void Publish(string uid)
		{
			ArrayList recipients = new ArrayList(this.watchersOfAll);
			if (this.watchers[uid] != null)
				foreach (Client client in (ArrayList)this.watchers[uid])
					if (!recipients.Contains(client))
						recipients.Add(client);
			object[] line = this.StatusLine(uid);
			foreach (Client client in recipients)
				if (!client.BlockRouting)
					client.Send(line);
		}

		private object[] StatusLine(string uid)
		{
			ArrayList line = new ArrayList();
			line.Add("STATUS");
			line.Add(uid);
			line.Add(this.identities[uid] == null ? string.Empty : this.identities[uid]);
			Hashtable status = (Hashtable)this.statuses[uid];
			if (status != null)
			{
				foreach (DictionaryEntry prop in status)
				{
					line.Add(prop.Key);
					line.Add(prop.Value);
				}
			}
			return line.ToArray();
		}

		private void Leave(Client client)
		{
			this.watchersOfAll.Remove(client);
			foreach (ArrayList list in this.watchers.Values)
				list.Remove(client);
			if (client.UID == null || this.users[client.UID] != client)
				return;
			Console.WriteLine("Logoff of " + client.UID);
			this.users.Remove(client.UID);
			this.statuses.Remove(client.UID);
			this.Publish(client.UID);
		}

		/// <summary>One connected control.</summary>
		private class Client
		{
			private readonly PresenceServer server;
			private readonly TcpClient tcp;
			private readonly TextWriter writer;
			public string UID;
			public bool BlockRouting;

			public Client(PresenceServer server, TcpClient tcp)
			{
				this.server = server;
				this.tcp = tcp;
				this.writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false));
			}

			public void Serve()
			{
				try
				{
					TextReader reader = new StreamReader(this.tcp.GetStream(), Encoding.UTF8);
					string[] fields;
					while ((fields = PresenceLine.Read(reader)) != null)
						lock (this.server)
							this.server.Handle(this, fields);
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
				lock (this.server)
					this.server.Leave(this);
				this.tcp.Close();
			}

			public void Send(params object[] fields)
			{
				try
				{
					PresenceLine.Write(this.writer, fields);
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}

			public void Close()
			{
				this.tcp.Client.Shutdown(SocketShutdown.Both);
			}
		}
	}
}
