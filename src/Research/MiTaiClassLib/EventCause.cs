namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Causes of ACD group events (MiTaiEvent.EventCause).
	/// </summary>
	public static class EventCause
	{
		public const ushort ECRemotePathIdle = 527;
	}
}
