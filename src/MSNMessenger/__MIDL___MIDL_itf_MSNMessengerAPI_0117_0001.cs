/*
 * Matches MMESSENGERPROPERTY: version 0, PLCID 1.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0117_0001
    {
        MMESSENGERPROP_VERSION = 0,
        MMESSENGERPROP_PLCID = 1
    }
}
