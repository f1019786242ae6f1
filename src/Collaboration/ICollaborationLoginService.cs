namespace SyriFen.Collaboration
{
	/// <summary>
	/// Interface for getting user account information for a user trying to login to collaboration.
	/// </summary>
	public interface ICollaborationLoginService
	{
		/// <summary>
		/// Returns a profile naming the collaboration server and feature for the user.
		/// </summary>
		ICollaborationUserProfile Login(string username, string password);
	}
}
