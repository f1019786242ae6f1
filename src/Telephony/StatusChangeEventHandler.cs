namespace SyriFen.Telephony
{

    public delegate void StatusChangeEventHandler(object sender, StatusChangeEventArgs e);
}
