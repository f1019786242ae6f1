namespace SyriFen.SearchService
{
	/// <summary>
	/// The element type of saved index lists of the old search service; its stand-in
	/// IndexParameters implements it so such lists still load.
	/// </summary>
	internal interface IIndexParameters
	{
	}
}
