namespace SyriFen.Networking
{
    /// <summary>
    /// The state of a transfer job, eg. transferring, acknowledged, cancelled.
    /// </summary>
    public enum BitsTransferState
    {
        /// <summary>
        /// Members follow the BITS job states in the same order, so a cast from the native value
        /// maps directly.
        /// </summary>
        Queued , //Queued// BG_JOB_STATE_QUEUED Determines whether the job is queued to run. A job will be queued if it is saved to disk for transferring later on either by setting the BackgroundCopyJob::NotifyFlags flag to BG_NOTIFY_DISABLE or by setting the job priority to BG_JOB_PRIORITY_LOW.
        Connecting,// BG_JOB_STATE_CONNECTING Determines whether the job is queued to transfer but is retrying because it failed at least once because the source is not accessible or the destination lacks required access rights.
        Transferring,// BG_JOB_STATE_TRANSFERRING Determines whether the job is transferring files.
        Suspended, // BG_JOB_STATE_SUSPENDED Determines whether the job is suspended. This state occurs when either no network is available or BackgroundCopyManager::BG_JOB_DISABLE_BITS_TEMPORARILY_FOR_USER_LOGOFF is enabled (i.e. UI present or user not logged on) and the job size is above the throttling limit.
        /// <summary>
        /// Error is permanent for the job; TransientError may recover on retry.
        /// </summary>
        Error,// BG_JOB_STATE_ERROR Determines whether the job has encountered a non-recoverable error. Only per-file errors can be non-recoverable, other errors are temporary in nature. Once per-file error occurs, the job is placed into permanent error state.
        TransientError,// BG_JOB_STATE_TRANSIENT_ERROR Determines whether the job is suspended due to a transient error.
        Transferred,// BG_JOB_STATE_TRANSFERRED Determines whether the job has been successfully transferred; that is, all job files have been downloaded or uploaded.
        Acknowledged,// BG_JOB_STATE_ACKNOWLEDGED Determines whether the job notification command line has been run. This occurs automatically when the service calls the server and commits a job that has finished transferring.
        Cancelled// BG_JOB_STATE_CANCELLED
    }
}
