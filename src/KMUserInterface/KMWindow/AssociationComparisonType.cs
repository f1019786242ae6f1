namespace SyriFen.KMUserInterface.KMWindow
{
	/// <summary>
	/// The column and direction the knowledge management list is sorted by.
	/// </summary>
	public enum AssociationComparisonType
	{
		ByTypeAsc,
		ByTypeDesc,
		ByNameAsc,
		ByNameDesc,
		ByScoreAsc,
		ByScoreDesc,
		ByDateAsc,
		ByDateDesc
	}
}
