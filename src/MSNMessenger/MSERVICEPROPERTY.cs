/*
 * Keys for the IMessengerService indexer; only -1, the invalid key, is named.
 */
namespace MSNMessenger
{
    public enum MSERVICEPROPERTY
    {
        MSERVICEPROP_INVALID_PROPERTY = -1
    }
}
