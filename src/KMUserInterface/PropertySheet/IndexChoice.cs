namespace SyriFen.KMUserInterface.PropertySheet
{
	/// <summary>
	/// Which sources an "index now" request indexes; the values follow the order of the items in
	/// the property sheet's index combo box, whose default (position 2) indexes everything.
	/// </summary>
	public enum IndexChoice
	{
		IndexOutlook = 0,
		IndexFiles = 1,
		IndexAll = 2
	}
}
