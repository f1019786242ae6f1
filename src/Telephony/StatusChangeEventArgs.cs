namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Status change of a call on a line.
    /// </summary>
    public class StatusChangeEventArgs : EventArgs
    {
        private readonly int line;
        private readonly LineStatus status;
        private readonly ICallData callData;
        private readonly bool isWorkTimerActive;
        private readonly FeatureEnableStatus featureStatus;

        public StatusChangeEventArgs(int line, LineStatus status, ICallData callData, bool isWorkTimerActive)
            : this(line, status, callData, isWorkTimerActive, FeatureEnableStatus.None)
        {
        }

        public StatusChangeEventArgs(int line, LineStatus status, ICallData callData, bool isWorkTimerActive, FeatureEnableStatus featureStatus)
        {
            this.line = line;
            this.status = status;
            this.callData = callData;
            this.isWorkTimerActive = isWorkTimerActive;
            this.featureStatus = featureStatus;
        }

        public int Line
        {
            get { return line; }
        }

        public LineStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// The detail of the call data; None when there is no call data.
        /// </summary>
        public LineStatusDetail StatusDetail
        {
            get { return callData != null ? callData.StatusDetail : LineStatusDetail.None; }
        }

        public ICallData CallData
        {
            get { return callData; }
        }

        public bool IsWorkTimerActive
        {
            get { return isWorkTimerActive; }
        }

        public FeatureEnableStatus FeatureStatus
        {
            get { return featureStatus; }
        }
    }
}
