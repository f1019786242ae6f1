namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Result codes of MiTAI operations.
	/// </summary>
	public enum MitaiError
	{
		X_SUCCESS = 0
	}
}
