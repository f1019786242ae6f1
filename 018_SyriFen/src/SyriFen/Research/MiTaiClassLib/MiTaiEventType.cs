namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Device event types (MiTaiEvent.EventType).
	/// </summary>
	public enum MiTaiEventType : short
	{
		Device			= 3027,
		DeviceFNUpdate	= 3029
	}
}
