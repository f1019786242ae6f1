/*
 * Lists the two orders in which a person's name parts can be shown.
 */
namespace SyriFen.Search
{
	public enum NameDisplayFormat
	{
		FirstMiddleLast = 0,
		LastFirstMiddle = 1
	}
}
