/*
 * Announces an admin change to contact groups as a distributed event, carrying the change kind and
 * the affected groups either as IGroup objects or as integer ids. Whichever array the chosen
 * constructor does not set stays empty, not null. GetObjectData writes "changedGroups", "changed"
 * and "change", and the protected serialization constructor reads the same keys back.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	using SyriFen.Contacts;
	
	[Serializable]
	public class YAContactsAdminGroupsChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YAContactsAdminGroupsChanged";
			}
		}
		#endregion

		#region Data Members
		IGroup[]
			changedGroups = new IGroup[0];
		/// <summary>
		/// Group ids, as opposed to the group objects above; empty unless the id constructor or
		/// deserialization sets it.
		/// </summary>
		int[]
			changed = new int[0];
		
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		#region Constructors
		public YAContactsAdminGroupsChangedEvent() : base()
		{
		}
		public YAContactsAdminGroupsChangedEvent(Globals.AdminServiceChange change, IGroup[] changedGroups)
		{
			this.changedGroups = changedGroups;
			this.change = change;
		}
		public YAContactsAdminGroupsChangedEvent(Globals.AdminServiceChange change, int[] changedGroupIds)
		{
			this.changed = changedGroupIds;
			this.change = change;
		}
		#endregion

		#region Public Access Methods
		public IGroup[] ChangedGroups
		{
			get
			{
				return changedGroups;
			}
		}
		public int[] ChangedGroupIds
		{
			get
			{
				return changed;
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

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("changedGroups", changedGroups);
			info.AddValue("changed", changed);
			info.AddValue("change", change);
		}
		/// <summary>
		/// Protected, yet the runtime serializer still finds and calls it. It chains to the
		/// parameterless constructor and lets any unreadable entry keep its field's default.
		/// </summary>
		protected YAContactsAdminGroupsChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				this.changed = (int[])info.GetValue("changed", typeof(int[]));
			}
			catch{}
			try
			{
				change = (Globals.AdminServiceChange)info.GetValue("change", typeof(Globals.AdminServiceChange));
			}
			catch{}
			try
			{
				changedGroups = (IGroup[])info.GetValue("changedGroups", typeof(IGroup[]));
			}
			catch{}
		}
		#endregion
	}
}
