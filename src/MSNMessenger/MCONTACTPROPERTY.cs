/*
 * Keys for contact property access; -1 marks an invalid property.
 */
namespace MSNMessenger
{
    public enum MCONTACTPROPERTY
    {
        MCONTACTPROP_INVALID_PROPERTY = -1,
        MCONTACTPROP_GROUPS_PROPERTY = 0,
        MCONTACTPROP_EMAIL = 1,
        MCONTACTPROP_USERTILE_PATH = 2
    }
}
