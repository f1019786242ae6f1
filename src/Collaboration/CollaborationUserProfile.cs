using System;

namespace SyriFen.Collaboration
{
	/// <summary>
	/// Stores the collaboration profile of the logged user
	/// </summary>
	[Serializable]
	public class CollaborationUserProfile: ICollaborationUserProfile
	{
		/// <summary>
		/// Collaboration FeatureId: just the one assigned to the user if there exist
		/// </summary>
		private int feature;

		/// <summary>
		/// PGI server IP Address
		/// </summary>
		private string collabServerIP;

		/// <summary>
		/// PGI server port (TCP)
		/// </summary>
		private string collabServerPort;

		/// <summary>
		/// Collaboration Profile feature constructor
		/// </summary>
		/// <param name="featureId">Feature ID</param>
		public CollaborationUserProfile(int featureId)
		{
			// Server address and port stay null with this constructor, so callers building a join
			// link must check them.
			this.feature = featureId;
		}

		/// <summary>
		/// Collaboration Profile feature constructor
		/// </summary>
		/// <param name="featureId">Feature ID</param>
		/// <param name="serverIP">Collab Server IP Address</param>
		/// <param name="serverPort">Collab Server port (TCP)</param>
		public CollaborationUserProfile(int featureId, string serverIP, string serverPort)
		{
			// The port is kept as a string, matching the string port BuildJoinCollabURL takes.
			this.feature = featureId;
			this.collabServerIP = serverIP;
			this.collabServerPort = serverPort;
			
		}

		#region ICollaborationUserProfile Members

		/// <summary>
		/// Gets the feature Id
		/// </summary>
		public int FeatureID
		{
			// The feature is fixed at construction; the profile exposes no setters.
			get
			{
				return this.feature;
			}
		}

		
		/// <summary>
		/// Gets the Collab. Server IP Address
		/// </summary>
		public string ServerIP
		{
			get
			{
				return this.collabServerIP;
			}
		}

		
		/// <summary>
		/// Gets the Collab. Server TCP Port
		/// </summary>
		public string ServerPort
		{
			get
			{
				return this.collabServerPort;
			}
		}

		#endregion

	}
}
