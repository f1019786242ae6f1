namespace SyriFen.Telephony
{

    public delegate void SetForwardingErrorHandler(object sender, SetForwardingErrorEventArgs args);
}
