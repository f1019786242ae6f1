namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Features a device event reports (MiTaiEvent.EventFeature).
	/// </summary>
	public enum MiTaiEventFeature : short
	{
		AutoAnswer		= 1000,
		DoNotDisturb	= 1001,
		MessageWaiting	= 1002
	}
}
