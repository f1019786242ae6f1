/*
 * Packages an admin change kind together with the array of collab server infos it concerns, so the
 * change can travel as a distributed event. Senders use the two-argument constructor. Receivers
 * get an instance rebuilt from the "servers" and "change" entries written by GetObjectData, and
 * read it through ChangedServers and Change.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	
	[Serializable()]
	public class CollabSettingsAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.CollabSettingsAdminChanged";
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// An empty array by default, so a deserialized event that lacks the "servers" entry yields
		/// length 0 rather than null.
		/// </summary>
		IYACollabServerInfos[]
			servers = new IYACollabServerInfos[0];
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		#region Constructors
		public CollabSettingsAdminChangedEvent() : base()
		{
		}
		public CollabSettingsAdminChangedEvent(Globals.AdminServiceChange change, IYACollabServerInfos[] servers)
		{
			this.servers = servers;
			this.change = change;
		}
		#endregion

		#region Public Access Methods
		public IYACollabServerInfos[] ChangedServers
		{
			get
			{
				return (IYACollabServerInfos[])servers;
			}
		}

		public Globals.AdminServiceChange Change
		{
			get
			{
				return change;
			}
		}
		#endregion

		#region Override Methods
		public override string Name
		{
			get
			{
				return EventName;
			}
			set
			{
			}
		}
		#endregion

		#region Serialization Constructors and Methods
		public CollabSettingsAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			// Each entry is read in its own try block, so a missing "servers" entry does not stop
			// "change" from being restored. The keys must match those in GetObjectData.
			try
			{
				servers = (IYACollabServerInfos[])info.GetValue("servers", typeof(IYACollabServerInfos[]));
			}
			catch{}
			try
			{
				change = (Globals.AdminServiceChange)info.GetValue("change", typeof(Globals.AdminServiceChange));
			}
			catch{} 
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("servers", servers);
			info.AddValue("change", change);
		}
		#endregion
	}
}
