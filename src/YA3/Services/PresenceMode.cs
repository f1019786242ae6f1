namespace SyriFen.YA3.Services
{
	/// <summary>
	/// How the presence service receives status: for every contact all the time, or only for the
	/// contacts subscribed to on demand.
	/// </summary>
	public enum PresenceMode
	{
		AlwaysOn,
		OnDemand
	}
}
