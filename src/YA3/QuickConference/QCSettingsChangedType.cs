namespace SyriFen.YA3.QuickConference
{
	/// <summary>
	/// What changed in the quick conference settings; Added means new meetings were saved.
	/// </summary>
	public enum QCSettingsChangedType
	{
		Unknown,
		Added
	}
}
