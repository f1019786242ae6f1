namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Line and device event types (MiTaiEvent.EventType). Values that MiTaiEvent names too are the same as there.
	/// </summary>
	public enum MitaiEventType
	{
		AttemptCompleted		= 3040,
		Device					= 3027,
		DeviceFNUpdate			= 3029,
		CallCompleted			= 3041,
		CallInformation			= 3042,
		Connected				= 3043,
		DigitsCleared			= 3044,
		ExclusiveCallStarted	= 3014,
		ExclusiveCallEnded		= 3045,
		InService				= 3015,
		MonitorSet				= 3016,
		MonitorError			= 3046,
		OutOfService			= 3017,
		OpenOk					= 3047,
		OpenFailed				= 3048,
		QueryConnectedDevice	= 3049
	}
}
