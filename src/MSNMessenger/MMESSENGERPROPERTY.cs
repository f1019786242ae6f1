/*
 * Keys for get_Property and set_Property on MessengerClass, numbered from 0.
 */
namespace MSNMessenger
{
    public enum MMESSENGERPROPERTY
    {
        MMESSENGERPROP_VERSION = 0,
        MMESSENGERPROP_PLCID = 1
    }
}
