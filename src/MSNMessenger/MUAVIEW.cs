/*
 * View choices: basic is 0, detailed is 1.
 */
namespace MSNMessenger
{
    public enum MUAVIEW
    {
        MUAVIEW_BASIC = 0,
        MUAVIEW_DETAILED = 1
    }
}
