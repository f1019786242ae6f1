/*
 * Serializable holder of three public line settings, with an empty constructor.
 */
using System;

namespace SyriFen.Telephony
{
    [Serializable]
    public class LineCreateParams
    {
        public string LINE_DN;
        public string LINE_SWITCHIP;
        public int LINE_MONITOR;

        public LineCreateParams()
        {
        }
    }
}
