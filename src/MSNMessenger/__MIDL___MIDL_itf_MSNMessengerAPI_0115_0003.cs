/*
 * Repeats MISTATUS value for value, so casting between the two is lossless. As in MISTATUS, 768 is
 * 256 | 512 and 50 is 2 | 16 | 32, so a test on a single bit can match several statuses.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0115_0003
    {
        MISTATUS_UNKNOWN = 0,
        MISTATUS_OFFLINE = 1,
        MISTATUS_ONLINE = 2,
        MISTATUS_INVISIBLE = 6,
        MISTATUS_BUSY = 10,
        MISTATUS_BE_RIGHT_BACK = 14,
        MISTATUS_IDLE = 18,
        MISTATUS_AWAY = 34,
        MISTATUS_ON_THE_PHONE = 50,
        MISTATUS_OUT_TO_LUNCH = 66,
        MISTATUS_LOCAL_FINDING_SERVER = 256,
        MISTATUS_LOCAL_CONNECTING_TO_SERVER = 512,
        MISTATUS_LOCAL_SYNCHRONIZING_WITH_SERVER = 768,
        MISTATUS_LOCAL_DISCONNECTING_FROM_SERVER = 1024
    }
}
