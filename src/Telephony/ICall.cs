namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// A call on a line, and the call control the line allows on it.
    /// </summary>
    public interface ICall : IDisposable
    {
        ICallData CallData { get; }
        IMitaiLine Line { get; }
        string Extension { get; }
        LineStatus LineStatus { get; }
        int Monitor { get; }
        bool QCOriented { get; }
        string QCModeratorURL { get; }

        bool CanTransfer { get; }
        bool CanMakeConsultationCall { get; }
        bool CanConference { get; }
        bool CanTrade { get; }
        bool CanTradeToCampedOn { get; }
        bool CanRedirect { get; }
        bool CanSetCallMeBack { get; }
        bool CanAnswer { get; }
        bool CanSplit { get; }
        bool CanHangup { get; }
        bool CanUnhold { get; }
        bool CanDial { get; }
        bool CanCancelConsultationCall { get; }
        bool CanHold { get; }
        bool IsHangingUp { get; }
        bool IsOutpulsingDigits { get; }

        void Answer();
        void Hold();
        void Unhold();
        void UnholdAndHangup();
        void Hangup();
        bool Dial(string number);
        bool Redirect(string number);
        bool TransConfInit(string dn);
        void CompleteTransfer();
        void CompleteConference();
        void Trade();
        void Split();
        void SetCallMeBack();
        void GenerateDigits(string digits, int duration);

        event StatusChangeEventHandler StatusChanged;
        event StatusChangeEventHandler Offering;
        event StatusChangeEventHandler Dialtone;
        event StatusChangeEventHandler Ringback;
        event StatusChangeEventHandler Connected;
        event StatusChangeEventHandler Holding;
        event StatusChangeEventHandler RemoteHolding;
        event StatusChangeEventHandler Conferenced;
        event StatusChangeEventHandler Disconnected;
        event StatusChangeEventHandler Failed;
        event StatusChangeEventHandler TransConfDialtone;
        event StatusChangeEventHandler TransConfRingback;
        event StatusChangeEventHandler TransConfConnected;
        event StatusChangeEventHandler TransConfDisconnected;
        event StatusChangeEventHandler TransConfFailed;
        event OutpulseDigitsEventHandler OutpulsingDigits;
    }
}
