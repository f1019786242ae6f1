/*
 * Wraps an IACDSettings value in a distributed event so that an admin change to those settings can
 * be sent on. The event is built with the new settings, or the serializer rebuilds it from the
 * single "changed" entry that GetObjectData writes. Name always reports the fixed EventName
 * because its setter ignores the value.
 */
namespace SyriFen.YA3{

	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public class ACDSettingsAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Data Members

		/// <summary>
		/// A fresh ACDSettings by default, so the parameterless constructor or unreadable
		/// serialized data still leaves a non-null object.
		/// </summary>
		private SyriFen.YA3.ACD.IACDSettings changed = new SyriFen.YA3.ACD.ACDSettings() ;

		#endregion

		public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.ACDSettingsChangedEvent";
			}
		}

		public ACDSettingsAdminChangedEvent() : base()
		{
		}

		public ACDSettingsAdminChangedEvent(SyriFen.YA3.ACD.IACDSettings settings)
		{
			changed = settings ;
		}

		#region Properties

		public SyriFen.YA3.ACD.IACDSettings ChangedSettings
		{
			get
			{
				return changed ;
			}
		}

		#endregion

		#region Overides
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
		public ACDSettingsAdminChangedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				this.changed = (SyriFen.YA3.ACD.IACDSettings)info.GetValue("changed", typeof(SyriFen.YA3.ACD.IACDSettings));
			}
			catch{}

		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("changed", changed);

		}
		#endregion
	}
}
