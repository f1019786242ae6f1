namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Device states a line event reports (MiTaiEvent.State). Values that MiTaiEvent names too are the same as there.
	/// </summary>
	public enum MitaiDeviceState
	{
		HeldState		= 5,
		InvisibleState	= 14,
		BlockedState	= 20,
		BusyState		= 21,
		DiscardedState	= 22,
		HoldingState	= 23,
		MessageWaiting	= 24,
		ReorderState	= 25,
		WrapupState		= 26
	}
}
