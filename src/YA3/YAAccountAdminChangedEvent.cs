/*
 * Signals an admin change to accounts as a distributed event that carries only the kind of change,
 * with no account data. GetObjectData writes that value under "change", and the serialization
 * constructor reads it back.
 */
namespace SyriFen.YA3{

	using System;
	using System.Runtime.Serialization;

	[Serializable()]
	public class YAAccountAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YAAccountAdminChanged";
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// None unless set, which is also the value after deserialization when "change" is absent
		/// or unreadable.
		/// </summary>
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		#region Constructors
		public YAAccountAdminChangedEvent() : base()
		{
		}
		public YAAccountAdminChangedEvent(Globals.AdminServiceChange change)
		{
			this.change = change;
		}
		#endregion

		#region Public Access Methods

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
			// Assignments are discarded; Name always returns EventName.
			set
			{
				
			}
		}
		#endregion

		#region Serialization Constructors and Methods
		public YAAccountAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				change = (Globals.AdminServiceChange)info.GetValue("change", typeof(Globals.AdminServiceChange));
			}
			catch{} 
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("change", change);
		}
		#endregion
	}
}
