namespace SyriFen.Controls
{
	/// <summary>
	/// An item of a ComboBoxControl that can be shown disabled; the drop-down paints a disabled
	/// item in the disabled text colour without a selection fill.
	/// </summary>
	public interface ComboBoxItem
	{
		bool Enabled { get; set; }
	}
}
