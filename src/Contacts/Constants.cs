/*
 * Holds InvalidID, the -1 value that marks an unset id or account.
 */
namespace SyriFen.Contacts
{
	public sealed class Constants
	{
		public const int InvalidID = -1;
		public Constants() {}
	}
}
