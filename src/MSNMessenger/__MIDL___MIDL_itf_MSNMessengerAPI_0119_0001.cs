/*
 * Matches MWINDOWPROPERTY, including -1 for an invalid property.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0119_0001
    {
        MWINDOWPROP_INVALID_PROPERTY = -1,
        MWINDOWPROP_VIEW_SIDEBAR = 0,
        MWINDOWPROP_VIEW_TOOLBAR = 1
    }
}
