namespace SyriFen.PIM
{
	/// <summary>
	/// Specifies the type of a folder in a PIM source.
	/// </summary>
	public enum FolderType
	{
		/// <summary>
		/// Explicit values; keep existing numbers when adding types.
		/// </summary>
		General = 0,
		Graveyard = 1,
		AddressBook = 2,
		Calendar = 3,
		Journal = 4,
		Mailbox = 5,
		Notepad = 6,
		Schedule = 7
	}
}
