namespace SyriFen.YA3.QuickConference
{
	public delegate void QCSettingsChangedHandler(QCSettingsChangedArgs args);
}
