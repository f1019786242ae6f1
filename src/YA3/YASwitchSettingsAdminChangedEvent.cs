/*
 * Packages the change kind and an array of changed switch settings as a distributed event.
 * GetObjectData writes "changed" and "change". The serialization constructor chains to the
 * parameterless one and then reads each key in its own try block, so an unreadable key leaves that
 * field at its default.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	
	[Serializable()]
	public class YASwitchSettingsAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YASwitchSettingsAdminChanged";
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// An empty array unless set, so receivers get zero switches rather than null after a
		/// deserialization that lacks this entry.
		/// </summary>
		IYASwitchSettings[]
			changed = new IYASwitchSettings[0];
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		#region Constructors
		public YASwitchSettingsAdminChangedEvent() : base()
		{
		}
		public YASwitchSettingsAdminChangedEvent(Globals.AdminServiceChange change, IYASwitchSettings[] changedSwitches)
		{
			this.changed = changedSwitches;
			this.change = change;
		}
		#endregion

		#region Public Access Methods
		public IYASwitchSettings[] ChangedSwitches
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
		/// <summary>
		/// Returns the static EventName, and the setter ignores its value, so every instance
		/// reports the same name.
		/// </summary>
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
		public YASwitchSettingsAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				changed = (IYASwitchSettings[])info.GetValue("changed", typeof(IYASwitchSettings[]));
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
			info.AddValue("changed", changed);
			info.AddValue("change", change);
		}
		#endregion
	}
}
