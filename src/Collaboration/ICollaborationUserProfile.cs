namespace SyriFen.Collaboration
{
	/// <summary>
	/// Interface for user account information for users login to collaboration.
	/// </summary>
	public interface ICollaborationUserProfile
	{
		/// <summary>
		/// Server address and port as strings, matching ICollaborationLicensingService.
		/// </summary>
		int FeatureID { get; }

		string ServerIP { get; }
		string ServerPort { get; }
	}
}
