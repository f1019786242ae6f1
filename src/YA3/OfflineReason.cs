namespace SyriFen.YA3
{
	/// <summary>
	/// Application states passed to OfflineService.SetOffline. 0 is online; 4 is the offline
	/// mode the user chose instead of a phone (line service changes are ignored in it).
	/// </summary>
	public enum OfflineReason
	{
		Online = 0,
		DeviceChoice = 4,
		MissingConfigurationOptions = 6
	}
}
