namespace CommunicatorAPI
{
    public enum MMESSENGERPROPERTY
    {
        MMESSENGERPROP_VERSION = 0,
        MMESSENGERPROP_PLCID = 1
    }
}
