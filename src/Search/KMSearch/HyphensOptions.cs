/*
 * Enumerates three hyphen-handling choices: remove, split or keep as is.
 */
namespace SyriFen.Search.KMSearch
{
	public enum HyphensOptions
	{
		Remove = 0,
		Split = 1,
		Asis = 2
	}
}
