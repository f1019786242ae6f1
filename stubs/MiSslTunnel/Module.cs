// Stand-in for the native teleworker tunnel library that MiSslTunnelLib's Module declares (C++/CLI bodies with no
// IL, which Mono cannot run). The build step MiSslTunnelRetarget.targets points the client's calls of
// Module at this class. It reads the tunnel.ini that SslTunnelService writes, keeps the certificate
// state in that file's [general] state line (the certificate authority is a sign-in service, answered
// here in turn: a request made and sent is granted), and while started forwards each configured local
// port ("listen") to its gateway address ("connect_to") as plain TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.MiSslTunnel
{
	public static unsafe class Module
	{
		// Results and states as MiSslTunnelLib's TunnelOperationResults and TunnelStatus number them.
		const int Success = 0, BadConfig = 1, BadState = 2, TunnelFail = 17;
		const int Uninitialized = 0, RequestNotCreated = 1, RequestNotSent = 2, AwaitingCertificate = 3, ReadyToGo = 4, TunnelsRunning = 5;

		static readonly object sync = new object();
		static string configFile;
		static int state = Uninitialized;
		static readonly List<KeyValuePair<IPEndPoint, IPEndPoint>> tunnels = new List<KeyValuePair<IPEndPoint, IPEndPoint>>();
		static readonly List<TcpListener> listeners = new List<TcpListener>();
		static readonly List<Socket> connections = new List<Socket>();

		public static int __crt_dll_initialize() { return 1; }

		public static int __crt_dll_terminate() { return 1; }

		public static int MiSslTunnelInit(sbyte* cfgFile)
		{
			lock (sync)
			{
				StopTunnels();
				state = Uninitialized;
				tunnels.Clear();
				configFile = new string(cfgFile);
				try
				{
					Dictionary<string, Dictionary<string, string>> ini = ReadIni(configFile);
					Dictionary<string, string> list = ini["tunnels"];
					int count = int.Parse(list["count"]);
					for (int i = 0; i < count; i++)
					{
						Dictionary<string, string> tunnel = ini[list["tunnel." + i]];
						tunnels.Add(new KeyValuePair<IPEndPoint, IPEndPoint>(ParseEndPoint(tunnel["listen"]), ParseEndPoint(tunnel["connect_to"])));
					}
					state = Math.Max(RequestNotCreated, Math.Min(ReadyToGo, int.Parse(ini["general"]["state"])));
					return Success;
				}
				catch (Exception e)
				{
					if (e is IOException || e is UnauthorizedAccessException || e is KeyNotFoundException || e is FormatException || e is SocketException)
						return BadConfig;
					throw;
				}
			}
		}

		public static int MiSslTunnelQueryStatus()
		{
			return state;
		}

		public static int MiSslTunnelGenerateCertRequest(sbyte* mac)
		{
			return Advance(RequestNotCreated, RequestNotSent);
		}

		public static int MiSslTunnelSendCertRequest()
		{
			return Advance(RequestNotSent, AwaitingCertificate);
		}

		public static int MiSslTunnelQueryCertificateStatus()
		{
			return state == AwaitingCertificate ? Success : BadState;
		}

		public static int MiSslTunnelRetrieveCertificate()
		{
			return Advance(AwaitingCertificate, ReadyToGo);
		}

		public static int MiSslTunnelStartTunnels()
		{
			lock (sync)
			{
				if (state != ReadyToGo)
					return BadState;
				try
				{
					foreach (KeyValuePair<IPEndPoint, IPEndPoint> tunnel in tunnels)
					{
						TcpListener listener = new TcpListener(tunnel.Key);
						listener.Start();
						listeners.Add(listener);
						IPEndPoint gateway = tunnel.Value;
						new Thread(() => Accept(listener, gateway)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException)
				{
					StopTunnels();
					return TunnelFail;
				}
				state = TunnelsRunning;
				return Success;
			}
		}

		public static void MiSslTunnelStopTunnels()
		{
			lock (sync)
				StopTunnels();
		}

		/// <summary>The virtual MAC of a directory number: 02-00 (a locally administered address) and
		/// the number's last eight digits, two to a byte. A number that is not all digits fails.</summary>
		public static int MSA_GetMacAddress(byte* info)
		{
			string dn = new string((sbyte*)info).Trim();
			if (dn.Length == 0 || dn.Length > 31 || !ulong.TryParse(dn, System.Globalization.NumberStyles.None, null, out ulong number))
				return 1;
			byte* mac = info + 32;
			mac[0] = 0x02;
			mac[1] = 0x00;
			for (int i = 5; i >= 2; i--, number /= 100)
				mac[i] = (byte)((number % 100 / 10) << 4 | number % 10);
			return 0;
		}

		public static sbyte* strncpy(sbyte* target, sbyte* source, uint count)
		{
			uint i = 0;
			for (; i < count && source[i] != 0; i++)
				target[i] = source[i];
			for (; i < count; i++)
				target[i] = 0;
			return target;
		}

		static int Advance(int from, int to)
		{
			lock (sync)
			{
				if (state != from)
					return BadState;
				state = to;
				string[] lines = File.ReadAllLines(configFile);
				for (int i = 0; i < lines.Length; i++)
					if (lines[i].Trim().StartsWith("state="))
						lines[i] = "state=" + to;
				File.WriteAllLines(configFile, lines);
				return Success;
			}
		}

		static void StopTunnels()
		{
			foreach (TcpListener listener in listeners)
				listener.Stop();
			listeners.Clear();
			lock (connections)
			{
				foreach (Socket connection in connections)
					connection.Close();
				connections.Clear();
			}
			if (state == TunnelsRunning)
				state = ReadyToGo;
		}

		static void Accept(TcpListener listener, IPEndPoint gateway)
		{
			try
			{
				while (true)
				{
					Socket local = listener.AcceptSocket();
					Socket remote = new Socket(gateway.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					try
					{
						// A gateway at one of the tunnel's own listeners is one it cannot reach: closed as when refused.
						if (tunnels.Exists(tunnel => tunnel.Key.Equals(gateway)))
							throw new SocketException((int)SocketError.ConnectionRefused);
						remote.Connect(gateway);
					}
					catch (SocketException)
					{
						local.Close();
						remote.Close();
						continue;
					}
					lock (connections)
						connections.AddRange(new[] { local, remote });
					new Thread(() => Pump(local, remote)) { IsBackground = true }.Start();
					new Thread(() => Pump(remote, local)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
				// The listener was stopped.
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
				// The listener was stopped before the next accept.
			}
		}

		static void Pump(Socket from, Socket to)
		{
			byte[] buffer = new byte[8192];
			try
			{
				int read;
				while ((read = from.Receive(buffer)) > 0)
					to.Send(buffer, read, SocketFlags.None);
				to.Shutdown(SocketShutdown.Send);
			}
			catch (SocketException)
			{
				to.Close();
			}
			catch (ObjectDisposedException)
			{
				to.Close();
			}
		}

		static IPEndPoint ParseEndPoint(string text)
		{
			int colon = text.LastIndexOf(':');
			string host = text.Substring(0, colon).Trim();
			IPAddress address;
			if (!IPAddress.TryParse(host, out address))
				address = Dns.GetHostAddresses(host)[0];
			return new IPEndPoint(address, int.Parse(text.Substring(colon + 1)));
		}

		static Dictionary<string, Dictionary<string, string>> ReadIni(string path)
		{
			Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
			Dictionary<string, string> section = null;
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
					sections[line.Substring(1, line.Length - 2)] = section = new Dictionary<string, string>();
				else if (section != null && line.IndexOf('=') > 0)
					section[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
			}
			return sections;
		}
	}
}
