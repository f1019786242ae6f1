/*
 * Forward walk over contacts; MoveBeforeFirst resets the position before calling MoveNext again.
 */
namespace SyriFen.Contacts
{
	public interface IContactsCursor
	{
		void MoveBeforeFirst();
		bool MoveNext(out IContact contact);
	}
}
