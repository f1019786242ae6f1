/*
 * Fetches call-log entries from a server through .NET Remoting. The host and port come from
 * MainClass.YASettings and fall back to localhost and 2114 when the settings are absent or a value
 * is null or empty. The host is pinged first, and an unreachable host throws to the caller.
 * Remoting errors after that point are logged and turned into a null result. The TCP channel is
 * registered for each call, and UnregisterChannel runs in finally on every path after the ping.
 */
using System;
using System.Windows.Forms;
using SyriFen.YA3.Calllog;
using SyriFen.Library;

namespace SyriFen.YA3.Services.CallLogService
{
	/// <summary>
	/// Retrieves call log entries from the server.
	/// </summary>
	sealed internal class CallLogServerProxy
	{
		private CallLogServerProxy()
		{
		}

		public static ICallLogEntry2[] GetEntries(string userId, string callid, DateTime lastCallTime)
		{
            string stringServerIP = "localhost";
            string stringServerPort = "2114";

            if (MainClass.YASettings != null)
            {
                stringServerIP = MainClass.YASettings["YAAccountInfo_ServerIP"];
                stringServerPort = MainClass.YASettings["YAAccountInfo_ServerPort"];

                if (stringServerIP == null || stringServerIP.Length <= 0)
                {
                    stringServerIP = "localhost";
                }

                if (stringServerPort == null || stringServerPort.Length <= 0)
                {
                    stringServerPort = "2114";
                }
            }

            SyriFen.Application.Log.LogInfo("CallLog", "Attempting to connect to " + stringServerIP + " on port " + stringServerPort);

            if (!Win32Utility.PingHost(stringServerIP))
            {
                throw new Exception("YA cannot reach the server. This may be caused by a networking problem or an incorrect host address.");
            }

			try
            {
                RemotingTcpChannel.RegisterChannel();
                // Activator.GetObject only builds a proxy, so connection failures surface in the
                // GetEntries call and are caught below.
                IYACallLogServerService2 service = Activator.GetObject(typeof(IYACallLogServerService2), "tcp://" + stringServerIP + ":" + stringServerPort + "/YAServer/YACallLogServerService2") as IYACallLogServerService2;

				if(service!=null)
				{
					return service.GetEntries(userId, callid, lastCallTime);
				}
                // Returns null when the object obtained is not an IYACallLogServerService2.
                return null;
			}
			catch(Exception e)
			{
                SyriFen.Application.Log.LogException("CallLogServerProxy", e);
			}
            finally
            {
                RemotingTcpChannel.UnregisterChannel();
            }
			
			return null;
		}
    }
}
