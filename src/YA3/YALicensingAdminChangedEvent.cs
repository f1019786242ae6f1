/*
 * Carries licensing state after an admin change as a distributed event. The state is three
 * hashtables for licensed users, used seats and available seats, an array of licensed features,
 * and the change kind. Callers fill these collections through settable properties after
 * construction. GetObjectData writes every field, and the serialization constructor reads each
 * back under the same key in its own try block.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;
	using SyriFen.Licensing;

	[Serializable]
	public class YALicensingAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
		public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YALicensingAdminChanged";
			}
		}
		#endregion

		#region Data Members

		/// <summary>
		/// Each starts as an empty table, so a receiver can enumerate them even when the sender
		/// never assigned one. The setters replace the table reference rather than copying entries.
		/// </summary>
		Hashtable 
			licensedUsers = new Hashtable(),
			usedSeats = new Hashtable(),
			availableSeats = new Hashtable();
		IFeature[]
			licensedFeatures = new IFeature[0];
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion
		#region Constructors
		public YALicensingAdminChangedEvent(Globals.AdminServiceChange change) : base()
		{
			this.change = change;
		}
		/// <summary>
		/// Defaults change to Update, not None. The serialization constructor chains here, so data
		/// without a "change" entry deserializes as Update.
		/// </summary>
		public YALicensingAdminChangedEvent() : base()
		{
			change = Globals.AdminServiceChange.Update;
		}
		#endregion

		#region Public Access Methods

		public Hashtable LicensedUsers
		{
			get {return this.licensedUsers;}
			set {this.licensedUsers = value;}
		}

		public Hashtable UsedSeats
		{
			get {return this.usedSeats;}
			set {this.usedSeats = value;}
		}
		public Hashtable AvailableSeats
		{
			get {return this.availableSeats;}
			set {this.availableSeats = value;}
		}
		public IFeature[] LicensedFeatures
		{
			get {return this.licensedFeatures;}
			set {this.licensedFeatures = value;}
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
		public YALicensingAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				this.licensedUsers = (Hashtable)info.GetValue("licensedUsers", typeof(Hashtable));
			}
			catch{}
			try
			{
				this.usedSeats = (Hashtable)info.GetValue("usedSeats", typeof(Hashtable));
			}
			catch{}
			try
			{
				this.availableSeats = (Hashtable)info.GetValue("availableSeats", typeof(Hashtable));
			}
			catch{}
			try
			{
				// The features array stays empty if this entry is missing.
				this.licensedFeatures = (IFeature[])info.GetValue("licensedFeatures", typeof(IFeature[]));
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
			info.AddValue("licensedUsers", this.licensedUsers);
			info.AddValue("usedSeats", this.usedSeats);
			info.AddValue("availableSeats", this.availableSeats);
			info.AddValue("licensedFeatures", this.licensedFeatures);
			info.AddValue("change", change);
		}
		#endregion
	}
}
