namespace SyriFen.Telephony
{

    public delegate void SwitchAvailabilityChangedHandler(object sender, SwitchAvailabilityChangedEventArgs e);
}
