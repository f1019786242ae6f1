namespace SyriFen.YA3.CommunicationWindow
{
	/// <summary>
	/// Features the communication window asks the feature table about that are not license
	/// features (YAFeature). The licensing manager stores only license features, so these read as
	/// neither available nor enabled.
	/// </summary>
	public enum FeatureType
	{
		DialToneDetection
	}
}
