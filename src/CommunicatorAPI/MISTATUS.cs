namespace CommunicatorAPI
{
    /// <summary>
    /// Presence states of a contact or of the signed-in user. The values are not contiguous;
    /// the local connection states sit at 256 and above.
    /// </summary>
    public enum MISTATUS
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
        MISTATUS_IN_A_MEETING = 82,
        MISTATUS_OUT_OF_OFFICE = 98,
        MISTATUS_DO_NOT_DISTURB = 114,
        MISTATUS_IN_A_CONFERENCE = 130,
        MISTATUS_LOCAL_FINDING_SERVER = 256,
        MISTATUS_LOCAL_CONNECTING_TO_SERVER = 512,
        MISTATUS_LOCAL_SYNCHRONIZING_WITH_SERVER = 768,
        MISTATUS_LOCAL_DISCONNECTING_FROM_SERVER = 1024
    }
}
