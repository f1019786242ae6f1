namespace SyriFen.Controls
{
	/// <summary>
	/// Look of the closed face of a ComboBoxControl.
	/// </summary>
	public enum ComboBoxControlStyle
	{
		Flat,
		Metallic,
		Mixed
	}
}
