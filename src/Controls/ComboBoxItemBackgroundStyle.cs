namespace SyriFen.Controls
{
	/// <summary>
	/// Look of the items in a ComboBoxControl's drop-down list.
	/// </summary>
	public enum ComboBoxItemBackgroundStyle
	{
		MultiColor,
		Metallic
	}
}
