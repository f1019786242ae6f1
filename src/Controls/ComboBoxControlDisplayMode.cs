namespace SyriFen.Controls
{
	/// <summary>
	/// Height of a ComboBoxControl: Tall is 22 pixels with 16-pixel items, Short is 19 pixels
	/// with 13-pixel items.
	/// </summary>
	public enum ComboBoxControlDisplayMode
	{
		Short,
		Tall
	}
}
