namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// A phone with lines, seen by its extension and the calls on its lines.
    /// </summary>
    public interface IPhone
    {
        string Extension { get; }
        bool HasFreeLine { get; }
        ICall[] GetActiveCalls();

        event EventHandler<PhoneRingingEventArgs> Ringing;
    }
}
