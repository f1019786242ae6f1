namespace SyriFen.Telephony
{

    public delegate void DTMFDigitEventHandler(object sender, DTMFDigitEventArgs e);
}
