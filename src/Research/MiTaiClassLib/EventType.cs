namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Event types (MiTaiEvent.EventType) of an ACD agent's line: its login state, the end of its
	/// work timer, and its make-busy state.
	/// </summary>
	public static class EventType
	{
		public const int StatusChanged		= MiTaiEvent.EventACDAgentFeature;
		public const int WorkTimerExpired	= MiTaiEvent.EventWorkTimerExpired;
		public const int BusyStatus			= MiTaiEvent.EventActivateFeature;
	}
}
