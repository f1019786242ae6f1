/*
 * Matches MPHONE_TYPE member for member, including ALL as -1.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0115_0002
    {
        MPHONE_TYPE_ALL = -1,
        MPHONE_TYPE_HOME = 0,
        MPHONE_TYPE_WORK = 1,
        MPHONE_TYPE_MOBILE = 2,
        MPHONE_TYPE_CUSTOM = 3
    }
}
