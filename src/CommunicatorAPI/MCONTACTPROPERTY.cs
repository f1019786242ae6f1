namespace CommunicatorAPI
{
    public enum MCONTACTPROPERTY
    {
        MCONTACTPROP_INVALID_PROPERTY = -1,
        MCONTACTPROP_GROUPS_PROPERTY = 0,
        MCONTACTPROP_EMAIL = 1
    }
}
