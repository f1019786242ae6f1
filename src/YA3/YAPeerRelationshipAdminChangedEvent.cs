/*
 * Sends an admin change to peer relationships as a distributed event holding the change kind and
 * the affected relationship infos. GetObjectData writes "peerRelationships" and "change". The
 * protected serialization constructor, which the runtime serializer calls despite its access
 * level, reads them back after chaining to the parameterless constructor.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	
	[Serializable()]
	public class YAPeerRelationshipAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YAPeerRelationshipAdminChangedEvent";
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// An empty array by default, so a receiver sees zero relationships rather than null when
		/// the entry is missing. The two-argument constructor stores whatever array it is given,
		/// null included.
		/// </summary>
		IYAPeerRelationshipInfo[]
			peerRelationships = new IYAPeerRelationshipInfo[0];
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		#region Constructors
		public YAPeerRelationshipAdminChangedEvent() : base()
		{
		}
		public YAPeerRelationshipAdminChangedEvent(Globals.AdminServiceChange change, IYAPeerRelationshipInfo[] peerRelationships)
		{
			this.change = change;
			this.peerRelationships = peerRelationships;
		}
		#endregion

		#region Public Access Methods
		public IYAPeerRelationshipInfo[] PeerRelationships
		{
			get
			{
				return peerRelationships;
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
			// Ignores the assigned value.
			set
			{
				
			}
		}
		#endregion

		#region Serialization Constructors and Methods

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("peerRelationships", peerRelationships);
			info.AddValue("change", change);
		}

		protected YAPeerRelationshipAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				peerRelationships = (IYAPeerRelationshipInfo[])info.GetValue("peerRelationships", typeof(IYAPeerRelationshipInfo[]));
			}
			catch{}
			try
			{
				change = (Globals.AdminServiceChange)info.GetValue("change", typeof(Globals.AdminServiceChange));
			}
			catch{} 
		}
		#endregion
	}
}
