namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Causes of line events (MiTaiEvent.EventCause).
	/// </summary>
	public enum MitaiEventReason : ushort
	{
		CallFailed				= 530,
		NeedToSwitchline		= 531,
		PlaceReconnect			= 532,
		RingBack				= 533,
		TransactionInProgress	= 534
	}
}
