namespace SyriFen.Framework
{
	/// <summary>
	/// Raised by an IPropertySheet through its Changed event.
	/// </summary>
	public delegate void PropertySheetChangedEventHandler(object sender, PropertySheetChangedEventArgs e);
}
