namespace SyriFen.YACollabSettingsService {
	using System;
	using System.Windows.Forms;
	using System.Timers;

	using SyriFen.YA3;

	/// <summary>
	/// Notify all collab manager if serverinfos changes
	/// </summary>
	public delegate void CollabSettingsChangedEventHandler(object sender, CollabSettingsChangedEventArgs args);

	/// <summary>
	/// Keeps the collaboration server list and raises CollabSettingsChanged when it changes.
	/// </summary>
	public interface ICollaborationSettingsService{
		/// <summary>
		/// Raised after the server list changes so collaboration managers can refresh.
		/// </summary>
		event CollabSettingsChangedEventHandler CollabSettingsChanged;
		/// <summary>
		/// Looks up a server by its IP address, the key the remove and update methods also use.
		/// </summary>
		IYACollabServerInfos GetServerByIP(string serverIP);
		/// <summary>
		/// Looks up a server by its numeric identifier instead of its IP address.
		/// </summary>
		IYACollabServerInfos GetServerById(int serverId);

		/// <summary>
		/// update a single entry
		/// </summary>
		void SetCollabServer(IYACollabServerInfos entry);

		/// <summary>
		/// Add a single entry
		/// </summary>
		void AddCollabServer(IYACollabServerInfos entry);

		/// <summary>
		/// Remove an entry.
		/// </summary>
		void RemoveCollabServer(string serverIP);

		/// <summary>
		/// Remove an entry.
		/// </summary>
		void RemoveCollabServer(IYACollabServerInfos entry);

		/// <summary>
		/// Update an entry.
		/// IP address can be modified.
		/// </summary>
		void UpdateCollabServer(string originalServerIP, IYACollabServerInfos entry);

		/// <summary>
		/// Return all the servers in the collab server list as an array of objects.
		/// </summary>
		IYACollabServerInfos[] GetAllCollabServers();
	}

	

	/// <summary>
	/// Type of operation performed on a collabserver list.
	/// </summary>
	public enum Operation 	{
		/// <summary>
		/// New server appended to the list.
		/// </summary>
		Add,					//Add an entry.
		/// <summary>
		/// Existing entry changed; its IP address may differ from before.
		/// </summary>
		Update,					//Update an entry values,
		/// <summary>
		/// Single entry removed from the list.
		/// </summary>
		Remove,					//Remove an entry.
		/// <summary>
		/// Covers the whole list rather than one entry.
		/// </summary>
		Reset					//Remove all entries in the list
	}
}
