// The phone system's set port (stubs/WAVEAndSoftphoneLib/Softphone.cs, SetPort): a softphone registers
// here as its number with "REGISTER <switch> <number>", answered "STATE 1" when the phone system
// (stubs/MiTai) took it and "STATE 0" when not; then "OFFHOOK", "ONHOOK" and "DTMF <digits>" go to the
// phone system, which sends "MEDIA OPEN" / "MEDIA CLOSE" back as the number's voice path opens and
// closes. The set is deregistered when its connection ends.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.TelephonyServer
{
	public static class SetServer
	{
		public static void Start(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Any, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			Thread accepting = new Thread(delegate()
			{
				while (true)
				{
					TcpClient set = listener.AcceptTcpClient();
					Thread serving = new Thread(delegate() { Serve(set); });
					serving.IsBackground = true;
					serving.Start();
				}
			});
			accepting.IsBackground = true;
			accepting.Start();
		}

		private static void Serve(TcpClient set)
		{
			string pbx = null, number = null;
			using (set)
			{
				StreamReader reader = new StreamReader(set.GetStream());
				StreamWriter writer = new StreamWriter(set.GetStream());
				writer.AutoFlush = true;
				Action<string> tell = delegate(string line)
				{
					try
					{
						lock (writer)
							writer.WriteLine(line);
					}
					catch (IOException)
					{
					}
				};
				try
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] words = line.Split(new char[] { ' ' }, 3);
						if (words[0] == "REGISTER" && words.Length == 3)
						{
							bool registered = Module1.SXRegisterSet(words[1], words[2], tell) == 0;
							if (registered)
							{
								pbx = words[1];
								number = words[2];
							}
							tell(registered ? "STATE 1" : "STATE 0");
						}
						else if (number != null && (words[0] == "OFFHOOK" || words[0] == "ONHOOK"))
							Module1.SXSetHook(pbx, number, words[0] == "OFFHOOK");
						else if (number != null && words[0] == "DTMF" && words.Length == 2)
							Module1.SXSetDigits(pbx, number, words[1]);
					}
				}
				catch (IOException)
				{
				}
				if (number != null)
					Module1.SXRegisterSet(pbx, number, null);
			}
		}
	}
}
