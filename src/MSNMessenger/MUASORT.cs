/*
 * Sort order choices, numbered 0 to 2 with no gaps.
 */
namespace MSNMessenger
{
    public enum MUASORT
    {
        MUASORT_GROUPS = 0,
        MUASORT_ONOFFLINE = 1,
        MUASORT_SPACESLASTMOD = 2
    }
}
