namespace SyriFen.YA3
{
	/// <summary>
	/// The step of the SSL tunnel set-up that a TunnelEventArgs reports on.
	/// </summary>
	public enum TunnelOperation
	{
		InitTunnel,
		QueryTunnelStatus,
		GenerateCertRequest,
		SendCertRequest,
		QueryCert,
		RetrieveCert
	}
}
