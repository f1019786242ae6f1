namespace SyriFen.YA3.QuickConference
{
	/// <summary>
	/// Result of QCSettingsService.ValidateQCMeeting. Each name other than None, lower-cased after
	/// "rs_qc_", is the key of its warning text.
	/// </summary>
	public enum ErrorType
	{
		None,
		NullMeetingObject,
		EmptyQCName,
		DuplicatedQCName,
		NameTooLong,
		EmptyAccessNumber,
		InvalidAccessNumber,
		EmptyBridgeNumber,
		InvalidAccessPin,
		EmptyModeratorPin,
		InvalidModeratorPin,
		InvalidModeratorUrl
	}
}
