namespace SyriFen.YA3
{
	/// <summary>
	/// Handles the events SslTunnelService fires while it sets up the tunnel.
	/// </summary>
	public delegate void TunnelEventHandler(object sender, TunnelEventArgs args);
}
