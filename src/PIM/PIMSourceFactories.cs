/*
 * Sealed class with only a private constructor and no members, so it cannot be instantiated.
 */
namespace SyriFen.PIM
{
	public sealed class PIMSourceFactories
	{
        private PIMSourceFactories() {}
	}
}
