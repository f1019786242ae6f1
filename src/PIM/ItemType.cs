namespace SyriFen.PIM
{
    /// <summary>
    /// Specifies the type of an item in a PIM source.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Unknown is 0, so a default value means an unset type.
        /// </summary>
        Unknown = 0,
        AddressBookItem = 1,
        CalendarItem = 2,
        JournalItem = 3,
        MailboxItem = 4,
        NotepadItem = 5,
        ScheduleItem = 6
    }
}
