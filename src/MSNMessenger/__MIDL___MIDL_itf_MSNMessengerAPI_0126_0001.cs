/*
 * Matches MUAVIEW: basic 0, detailed 1.
 */
namespace MSNMessenger
{
    public enum __MIDL___MIDL_itf_MSNMessengerAPI_0126_0001
    {
        MUAVIEW_BASIC = 0,
        MUAVIEW_DETAILED = 1
    }
}
