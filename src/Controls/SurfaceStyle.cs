namespace SyriFen.Controls
{
	/// <summary>
	/// The application's surface look, chosen in the appearance settings.
	/// </summary>
	public enum SurfaceStyle
	{
		SilverMetal,
		BlackGlass
	}
}
