/*
 * Folder selector: inbox is 0, all other folders are 1.
 */
namespace MSNMessenger
{
    public enum MUAFOLDER
    {
        MUAFOLDER_INBOX = 0,
        MUAFOLDER_ALL_OTHER_FOLDERS = 1
    }
}
