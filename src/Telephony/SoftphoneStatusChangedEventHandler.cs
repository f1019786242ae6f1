namespace SyriFen.Telephony
{

    public delegate void SoftphoneStatusChangedEventHandler(object sender, SoftphoneStatusChangedEventArgs e);
}
