namespace SyriFen.Telephony
{
	using System;

	/// <summary>
	/// This factory class helps to create status change args for idle, offering and established call status.
	/// The difference between those status change args and other arg types is that for those
	/// 3 status change args, start and endtime of a call data is controlled by the factory.
	/// 
	/// Most client should use this factory class to create status change args instead of creating
	/// status change args directly.
	/// 
	/// Clients who create call data themselves such as making outgoing call,
	/// should leave start and end time to default of the call data themselves and the
	/// factory will change the start and end time on behalf of the call data. 
	/// </summary>
	internal static class StatusChangeEventArgsFactory
	{
		public static StatusChangeEventArgs MakeStatusChangeEventArgs(int line, LineStatus status, 
			MitaiCallData callData, bool isWorkTimerActive)
		{
            // Passes FeatureEnableStatus.None when the caller gives no feature status.
            return MakeStatusChangeEventArgs(line, status, callData, isWorkTimerActive, FeatureEnableStatus.None);
		}

        public static StatusChangeEventArgs MakeStatusChangeEventArgs(int line, LineStatus status,
            MitaiCallData callData, bool isWorkTimerActive, FeatureEnableStatus featureStatus)
        {
            // Only idle, offering and established states touch the call times. Every other status
            // passes the call data through unchanged.
            if (status == LineStatus.IdleLine || status == LineStatus.Offering || status == LineStatus.Established)
            {
                if (callData.StartTime == TimeSpan.Zero)
                {
                    // Only a call data whose start time is still zero is stamped, so a call that
                    // passes through several of these states keeps its first start time.
                    callData.StartTime = TimerService.Instance.CurrentTime; // start time is time here because it is used to calculate duration.
                    // End time is reset together with the start time, so a call that is stamped
                    // again never reports an end earlier than its new start.
                    callData.EndTime = TimeSpan.Zero; // end time is datetime at this time.
                }
            }

            return new StatusChangeEventArgs(line, MitaiCallData.Published(status), callData == null ? null : callData.Published(), isWorkTimerActive, featureStatus);
        }
	}
}
