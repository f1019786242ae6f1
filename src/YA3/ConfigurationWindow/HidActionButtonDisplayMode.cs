namespace SyriFen.YA3.ConfigurationWindow
{
	/// <summary>
	/// The frame a HidActionButton draws: none, red or green.
	/// </summary>
	public enum HidActionButtonDisplayMode
	{
		Standard,
		Red,
		Green
	}
}
