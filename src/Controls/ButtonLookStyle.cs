namespace SyriFen.Controls
{
	/// <summary>
	/// Look of a ButtonControl: Flat paints through ButtonFlatLook, Metallic through
	/// ButtonSurfaceLook.
	/// </summary>
	public enum ButtonLookStyle
	{
		Flat,
		Metallic
	}
}
