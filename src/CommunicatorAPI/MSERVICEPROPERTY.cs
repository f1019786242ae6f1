namespace CommunicatorAPI
{
    public enum MSERVICEPROPERTY
    {
        MSERVICEPROP_INVALID_PROPERTY = -1
    }
}
