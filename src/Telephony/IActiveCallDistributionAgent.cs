namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// ACD agent on a line: login, make busy, help, work timer and group monitoring.
    /// </summary>
    public interface IActiveCallDistributionAgent
    {
        bool ACDLogin(string agentCode);
        void ACDLogout();
        void ACDMakeBusy(int reason);
        void ACDCancelBusy();
        void ACDGetHelp(string sDN);
        string GetACDLogin();
        bool GetACDBusy();
        void CancelTimer();
        void StartMonitoringACDGroup(string acdGroupDN);
        void StopMonitoringACDGroup();
        int GroupMonitor { get; }
        System.Collections.Generic.Dictionary<string, string> LastRemotePathNameTable { get; }

        event EventHandler<AcdEventRoutingRequestedEventArgs> StartRoutingRequested;
        event EventHandler<AcdEventRoutingRequestedEventArgs> StopRoutingRequested;
        event EventHandler<FeatureEnabledStatusChangedEventArgs> ACDAgentLoginStatusChanged;
        event EventHandler<FeatureEnabledStatusChangedEventArgs> ACDAgentMakeBusyStatusChanged;
        event EventHandler ACDAgentWorkTimerExpired;
    }
}
