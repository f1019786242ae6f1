/*
 * Logs a client in to the YA server over .NET Remoting. It reads the address and port from
 * MainClass.YASettings, defaulting to localhost and 2114, registers a TCP channel, pings the host
 * and calls Login on the remote service; the channel is unregistered in a finally block whether or
 * not the login succeeds.
 */
using System;
using SyriFen.Application;
using SyriFen.Library;
using SyriFen.YA3;

namespace SyriFen.YA3
{
	public class YALoginServiceProxy
    {
        private YALoginServiceProxy()
        {
        }

        public static IYAClientProfile2 Login(IYAClientID clientId)
        {
            string serverip = "localhost";
            string port = "2114";

            if (MainClass.YASettings != null)
            {
                serverip = MainClass.YASettings["YAAccountInfo_ServerIP"];
                port = MainClass.YASettings["YAAccountInfo_ServerPort"];
            }

            IYALoginService2 service = null;

            try
            {
                Log.LogInfo("Login", "Attempting to connect to " + serverip + " on port " + port);
                RemotingTcpChannel.RegisterChannel();

                // An unreachable host throws a plain Exception, which GetLicenseFromServer records
                // as NOT_CONNECTED.
                if (!Win32Utility.PingHost(serverip))
                    throw new Exception("YA cannot reach server: " + serverip + " on port: " + port + ". This may be caused by a networking problem or an incorrect host address.");

                service = Activator.GetObject(typeof(IYALoginService2),
                                            "tcp://" + serverip + ":" + port + "/YAServer/YALoginService") as IYALoginService2;

                // A null proxy returns null instead of throwing.
                return service != null ? service.Login(clientId) : null;
            }
            finally
            {
                RemotingTcpChannel.UnregisterChannel();
            }
        }
    }
}
