/*
 * Matches MCONTACTPROPERTY, from -1 for invalid to 2 for the user tile path.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_msgrua_0000_0004
    {
        MCONTACTPROP_INVALID_PROPERTY = -1,
        MCONTACTPROP_GROUPS_PROPERTY = 0,
        MCONTACTPROP_EMAIL = 1,
        MCONTACTPROP_USERTILE_PATH = 2
    }
}
