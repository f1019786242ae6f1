// Stand-in for the library's softphone (SoftphoneClass, see WaveBridge): a set that registers as its
// number with the phone system at the switch's address, on the phone system's set port (SetPort; the
// telephony server stand-in stubs/TelephonyServer opens it for its phone system stubs/MiTai). One line
// a command: it sends "REGISTER <switch> <number>", "OFFHOOK", "ONHOOK" and "DTMF <digits>"; the phone
// system answers "STATE <n>" (1 registered, 0 refused) and tells "MEDIA OPEN" / "MEDIA CLOSE" as the
// number's voice path opens and closes. These come to the client as the events OnPhoneState,
// OnMediaRXOpen and OnMediaTxOpen, OnMediaRxClose and OnMediaTxClose; a set that cannot reach the phone
// system reports state 4 (timed out), one whose connection ends state 0.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.WAVEAndSoftphoneLib
{
	public class Softphone
	{
		public const int SetPort = 2117;
		private const int StateDisconnected = 0, StateTimedout = 4;
		private TcpClient phoneSystem;
		private TextWriter writer;

		public event Action<string, object[]> Raised;

		public void Register(string switchIPAddress, string adapterIPAddress, string number, string registrationAccessCode, string replacementAccessCode)
		{
			Thread thread = new Thread(delegate() { this.Run(switchIPAddress, number); });
			thread.IsBackground = true;
			thread.Name = "Softphone stand-in " + number;
			thread.Start();
		}

		private void Run(string switchIPAddress, string number)
		{
			TextReader reader;
			lock (this)
			{
				try
				{
					this.phoneSystem = new TcpClient(switchIPAddress, SetPort);
				}
				catch (SocketException)
				{
					this.Raise("OnPhoneState", StateTimedout);
					return;
				}
				NetworkStream stream = this.phoneSystem.GetStream();
				reader = new StreamReader(stream);
				this.writer = new StreamWriter(stream);
				this.Send("REGISTER " + switchIPAddress + " " + number);
			}
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.StartsWith("STATE "))
						this.Raise("OnPhoneState", int.Parse(line.Substring(6)));
					else if (line == "MEDIA OPEN")
					{
						this.Raise("OnMediaRXOpen");
						this.Raise("OnMediaTxOpen");
					}
					else if (line == "MEDIA CLOSE")
					{
						this.Raise("OnMediaRxClose");
						this.Raise("OnMediaTxClose");
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
			this.Raise("OnPhoneState", StateDisconnected);
		}

		public void Deregister()
		{
			lock (this)
				if (this.phoneSystem != null)
					this.phoneSystem.Close();
		}

		public void OffHook()
		{
			this.Send("OFFHOOK");
		}

		public void OnHook()
		{
			this.Send("ONHOOK");
		}

		public void SendDTMF(string dtmfDigits)
		{
			this.Send("DTMF " + dtmfDigits);
		}

		private void Send(string line)
		{
			lock (this)
			{
				if (this.writer == null)
					throw new InvalidOperationException("The softphone is not registered.");
				this.writer.WriteLine(line);
				this.writer.Flush();
			}
		}

		private void Raise(string ev, params object[] args)
		{
			Action<string, object[]> raised = this.Raised;
			if (raised != null)
				raised(ev, args);
		}
	}
}
