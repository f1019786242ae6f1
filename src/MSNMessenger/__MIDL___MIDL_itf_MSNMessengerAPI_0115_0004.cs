/*
 * Matches MUAFOLDER: inbox 0, all other folders 1.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0115_0004
    {
        MUAFOLDER_INBOX = 0,
        MUAFOLDER_ALL_OTHER_FOLDERS = 1
    }
}
