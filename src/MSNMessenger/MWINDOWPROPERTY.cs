/*
 * Keys for the IMessengerWindow indexer; -1 marks an invalid property.
 */
namespace MSNMessenger
{
    public enum MWINDOWPROPERTY
    {
        MWINDOWPROP_INVALID_PROPERTY = -1,
        MWINDOWPROP_VIEW_SIDEBAR = 0,
        MWINDOWPROP_VIEW_TOOLBAR = 1
    }
}
