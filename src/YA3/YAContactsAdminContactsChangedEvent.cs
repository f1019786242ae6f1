/*
 * Announces an admin change to contacts as a distributed event, naming the affected contacts
 * either as IContact objects or as integer ids. Each constructor fills only one of the two arrays
 * and leaves the other as an empty array, so a receiver checks which one has elements. The four
 * fields travel under the keys "changedContacts", "changed", "change" and
 * "peerSynchronizerUpdate", written by GetObjectData and read back one by one in the serialization
 * constructor.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	using SyriFen.Contacts;
	
	[Serializable()]
	public class YAContactsAdminContactsChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YAContactsAdminContactsChanged";
			}
		}
		#endregion

		#region Data Members
		IContact[]
			changedContacts = new IContact[0];
		int[]
			changed = new int[0];
		
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		/// <summary>
		/// False unless the three-argument constructor sets it, and also false after deserializing
		/// data that lacks the entry.
		/// </summary>
		bool peerSynchronizerUpdate;

		#region Constructors
		public YAContactsAdminContactsChangedEvent() : base()
		{
		}
		/// <summary>
		/// Passing null stores null, replacing the empty-array default.
		/// </summary>
		public YAContactsAdminContactsChangedEvent(Globals.AdminServiceChange change, IContact[] changedContacts)
		{
			this.change = change;
			this.changedContacts = changedContacts;
		}
		public YAContactsAdminContactsChangedEvent(Globals.AdminServiceChange change, int[] changedContactIds)
		{
			this.changed = changedContactIds;
			this.change = change;
		}
		public YAContactsAdminContactsChangedEvent(Globals.AdminServiceChange change, int[] changedContactIds, bool peerSynchronizerUpdate)
		{
			this.changed = changedContactIds;
			this.change = change;
			this.peerSynchronizerUpdate = peerSynchronizerUpdate;
		}
		#endregion

		#region Public Access Methods
		public IContact[] ChangedContacts
		{
			get
			{
				return changedContacts;
			}
		}
		public int[] ChangedContactIds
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

		public bool PeerSynchronizerUpdate
		{
			get
			{
				return this.peerSynchronizerUpdate;
			}
		}

		#region Serialization Constructors and Methods
		/// <summary>
		/// Each key is read in its own try block. Data lacking, say, "peerSynchronizerUpdate" still
		/// restores the ids, change and contacts, and the missing flag stays false.
		/// </summary>
		public YAContactsAdminContactsChangedEvent(SerializationInfo info, StreamingContext context)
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
				changedContacts = (IContact[])info.GetValue("changedContacts", typeof(IContact[]));
			}
			catch{}
			try 
			{
				this.peerSynchronizerUpdate = info.GetBoolean("peerSynchronizerUpdate");
			}
			catch{}
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("changedContacts", changedContacts);
			info.AddValue("changed", changed);
			info.AddValue("change", change);
			info.AddValue("peerSynchronizerUpdate", this.peerSynchronizerUpdate);

		}
		#endregion
	}
}
