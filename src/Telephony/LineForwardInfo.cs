namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Call forwarding of a device: its state and the target of each forward.
    /// </summary>
    [Serializable]
    public class LineForwardInfo
    {
        private LineForwardState state;
        private string unconditional;
        private string busyExternal;
        private string busyInternal;
        private string naExternal;
        private string naInternal;
        private int rings;

        public LineForwardInfo()
        {
        }

        public LineForwardInfo(LineForwardState state)
        {
            this.state = state;
        }

        public LineForwardState State
        {
            get { return state; }
            set { state = value; }
        }

        public string Unconditional
        {
            get { return unconditional; }
            set { unconditional = value; }
        }

        public string BusyExternal
        {
            get { return busyExternal; }
            set { busyExternal = value; }
        }

        public string BusyInternal
        {
            get { return busyInternal; }
            set { busyInternal = value; }
        }

        public string NaExternal
        {
            get { return naExternal; }
            set { naExternal = value; }
        }

        public string NaInternal
        {
            get { return naInternal; }
            set { naInternal = value; }
        }

        /// <summary>
        /// How many times the phone rings before an unanswered call is forwarded.
        /// </summary>
        public int Rings
        {
            get { return rings; }
            set { rings = value; }
        }
    }
}
