namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// A monitored line of a device.
    /// </summary>
    public interface IMitaiLine
    {
        ICall Call { get; }
        string Extension { get; }
        int LineNumber { get; }
        int Monitor { get; set; }
        MitaiLineState State { get; }
        LineStatus LineStatus { get; set; }
        ICallData CallData { get; }
        IDevice Device { get; }
        string SwitchIP { get; }
        string PrimeExtension { get; }
        bool IsInService { get; }
        bool IsIdle { get; }
        IActiveCallDistributionAgent AcdAgent { get; }

        event EventHandler InServiceChanged;
        event StatusChangeEventHandler ExtensionInUse;
        event EventHandler CallCreated;
    }
}
