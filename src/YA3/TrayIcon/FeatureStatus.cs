namespace SyriFen.YA3.TrayIcon
{
	/// <summary>
	/// The phone features the tray icon shows a state for.
	/// </summary>
	public enum FeatureStatus
	{
		AutoAnswer,
		Dnd,
		Forwarding,
		MessageWaiting
	}
}
