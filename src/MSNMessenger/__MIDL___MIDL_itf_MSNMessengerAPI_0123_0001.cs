/*
 * Matches MSERVICEPROPERTY, whose only member is -1.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0123_0001
    {
        MSERVICEPROP_INVALID_PROPERTY = -1
    }
}
