namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Record of one call as callers see it.
    /// </summary>
    public interface ICallData
    {
        LineStatus Status { get; }
        LineStatusDetail StatusDetail { get; }
        Party[] Parties { get; }
        string CallID { get; }
        DateTime TimeOfCall { get; }
        Origin Origin { get; }
        double Duration { get; }
        string OriginalDestination { get; }
        string AgentGroup { get; }
    }
}
