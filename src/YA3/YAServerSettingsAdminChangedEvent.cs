/*
 * Carries a changed IYAServerSettings object and the change kind as a distributed event. The event
 * is created with both values, or the serializer rebuilds it through the protected constructor,
 * which reads the "changed" and "change" keys that GetObjectData writes.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	
	
	[Serializable()]
	public class YAServerSettingsAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YAServerSettingsAdminChanged";
			}
		}
		#endregion

		#region Data Members
		/// <summary>
		/// Starts as a new YAServerSettings, so the parameterless constructor and a deserialization
		/// that cannot read "changed" both leave a non-null settings object.
		/// </summary>
		IYAServerSettings
			changed = new YAServerSettings();
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		#endregion

		#region Constructors
		public YAServerSettingsAdminChangedEvent() : base()
		{
		}
		public YAServerSettingsAdminChangedEvent(Globals.AdminServiceChange change, IYAServerSettings changedSettings)
		{
			this.changed = changedSettings;
			this.change = change;
		}
		#endregion

		#region Public Access Methods
		public IYAServerSettings ChangedSettings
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
			info.AddValue("changed", changed);
			info.AddValue("change", change);
		}

		protected YAServerSettingsAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			// Separate try blocks let change be restored even when the settings entry fails to
			// deserialize.
			try
			{
				changed = (IYAServerSettings)info.GetValue("changed", typeof(IYAServerSettings));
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
