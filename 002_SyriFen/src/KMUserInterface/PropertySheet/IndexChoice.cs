namespace SyriFen.KMUserInterface.PropertySheet
{
	/// <summary>
	/// Which sources an "index now" request indexes; the values follow the order of the items in
	/// the property sheet's index combo box.
	/// </summary>
	public enum IndexChoice
	{
		IndexAll = 0,
		IndexFiles = 1,
		IndexOutlook = 2
	}
}
