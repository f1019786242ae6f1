using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SyriFen.MiSslTunnelLib;
using SyriFen.YA3;
using Xunit;

namespace YA.Tests
{
	public class TeleworkerTunnelTests
	{
		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		[Fact]
		public void ACertifiedTunnelForwardsItsLocalPortToTheGateway()
		{
			TcpListener gateway = new TcpListener(IPAddress.Loopback, 0);
			gateway.Start();
			int gatewayPort = ((IPEndPoint)gateway.LocalEndpoint).Port, localPort = FreePort();
			string ini = Path.GetTempFileName();
			// The layout SslTunnelService.GenerateConfigFile writes, with free ports.
			File.WriteAllLines(ini, new[] { "[general]", "version=0", "state=0", "[ca_settings]", "address=127.0.0.1", "[tunnels]", "count=1",
				"tunnel.0=" + gatewayPort, "[" + gatewayPort + "]", "listen=127.0.0.1:" + localPort, "connect_to=127.0.0.1:" + gatewayPort });
			MiSslTunnel tunnel = new MiSslTunnel();
			try
			{
				Assert.Equal(TunnelOperationResults.SUCCESS, tunnel.Initialize(ini));
				Assert.Equal(TunnelOperationResults.BAD_STATE, tunnel.StartTunnels());
				Assert.Equal(TunnelOperationResults.SUCCESS, tunnel.GenerateCertRequest(MiSslTunnel.CalculateVirtualMAC("1001")));
				Assert.Equal(TunnelOperationResults.SUCCESS, tunnel.SendCertRequest());
				Assert.Equal(TunnelOperationResults.SUCCESS, tunnel.QueryCertificateStatus());
				Assert.Equal(TunnelOperationResults.SUCCESS, tunnel.RetrieveCertificate());

				// The certificate is kept: a new start finds the tunnel ready.
				Assert.Equal(TunnelOperationResults.SUCCESS, new MiSslTunnel().Initialize(ini));
				Assert.Equal(TunnelStatus.READY_TO_GO, tunnel.QueryTunnelStatus());
				Assert.Equal(TunnelOperationResults.SUCCESS, tunnel.StartTunnels());
				Assert.Equal(TunnelStatus.TUNNELS_RUNNING, tunnel.QueryTunnelStatus());

				using (TcpClient client = new TcpClient("127.0.0.1", localPort))
				{
					client.GetStream().Write(new byte[] { 42 }, 0, 1);
					using (Socket atGateway = gateway.AcceptSocket())
					{
						byte[] received = new byte[1];
						Assert.Equal(1, atGateway.Receive(received));
						Assert.Equal(42, received[0]);
					}
				}
			}
			finally
			{
				tunnel.StopTunnels();
				gateway.Stop();
				File.Delete(ini);
			}
		}

		/// <summary>
		/// Asked for a certificate before any tunnel was made and with no tunnel.ini, the service
		/// reports the missing file.
		/// </summary>
		[Fact]
		public void ACertificateAskedForWithNoTunnelYetReportsTheMissingConfiguration()
		{
			SslTunnelService service = SslTunnelService.Instance;
			service.Settings = new TeleworkerSettings();
			string reported = null;
			ManualResetEvent failed = new ManualResetEvent(false);
			TunnelEventHandler handler = delegate(object sender, TunnelEventArgs args)
			{
				if (!args.Success)
				{
					reported = args.Message;
					failed.Set();
				}
			};
			service.OnTunnelEvent += handler;
			try
			{
				service.RetrieveCertificate();
				Assert.True(failed.WaitOne(10000));
				Assert.Equal("rs_sslmissingconfigfile", reported);
			}
			finally
			{
				service.OnTunnelEvent -= handler;
			}
		}
	}
}
