namespace SyriFen.Telephony
{
    using System;
    using System.Collections.ObjectModel;


    /// <summary>
    /// A phone configured on a switch: its lines, dialling and its features.
    /// </summary>
    public interface IDevice
    {
        string Extension { get; }
        string SwitchIP { get; set; }
        PhoneModel ModelNumber { get; }
        bool IsActive { get; set; }
        bool CanDial { get; }
        bool AutoAnswer { get; set; }
        bool DND { get; set; }
        bool HasMessageWaiting { get; }
        LineForwardInfo ForwardingInfo { get; set; }
        IDevice InactiveDev { get; set; }
        IMitaiLine DialingLine { get; set; }
        IMitaiLine PrimeLine { get; }
        IActiveCallDistributionAgent AcdAgent { get; }

        bool Dial(string number, out ICall call);
        IMitaiLine GetLine(int line);
        ReadOnlyCollection<IMitaiLine> GetMitaiLines();
        void SetAccountCode(string code);

        event EventHandler DndChanged;
        event EventHandler ForwardingChanged;
        event EventHandler AutoAnswerChanged;
        event EventHandler MessageWaitingChanged;
        event EventHandler DialingLineChanged;
        event SetForwardingErrorHandler SetForwardingErrorOccurred;
    }
}
