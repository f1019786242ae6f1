namespace SyriFen.Collaboration
{
	/// <summary>
	/// Interface for getting license information about collaboration servers.
	/// </summary>
	public interface ICollaborationLicensingService
	{
		/// <summary>
		/// The port is passed as a string here, unlike the int ports in the server settings.
		/// </summary>
		int GetMaxNumberOfCollabConcurrentUsers(string serverIP, string serverPort);

		void SetMaxNumberOfCollabConcurrentUsers(string serverIP, string serverPort, int n);

		int GetCurrentNumberOfCollabConcurrentUsers(string serverIP, string serverPort);
	}
}
