namespace SyriFen.Telephony
{

    public delegate void OutpulseDigitsEventHandler(object sender, OutpulseDigitsEventArgs args);
}
