namespace SyriFen.MiSslTunnelLib
{
	/// <summary>
	/// The tunnel operation a tunnel event reports on; one per MiSslTunnel step.
	/// </summary>
	public enum TunnelOperation
	{
		InitTunnel,
		GenerateCertRequest,
		SendCertRequest,
		QueryCert,
		RetrieveCert,
		QueryTunnelStatus
	};
}
