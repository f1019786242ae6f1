/*
 * Matches MUASORT, with values 0 to 2.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0116_0001
    {
        MUASORT_GROUPS = 0,
        MUASORT_ONOFFLINE = 1,
        MUASORT_SPACESLASTMOD = 2
    }
}
