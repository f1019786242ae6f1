/*
 * Carries the change kind and the affected licensing schemes as a distributed event. It has no
 * parameterless constructor, so it is built either with both values or by the serializer from the
 * "schemes" and "change" entries that GetObjectData writes.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	using SyriFen.Licensing;
	
	[Serializable()]
	public class YALicensingSchemeAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
		public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YALicensingSchemeAdminChanged";
			}
		}

		public Globals.AdminServiceChange Change
		{
			get
			{
				return change;
			}
		}

		public ILicensingScheme[] Schemes
		{
			get
			{
				return this.schemes;
			}
		}
		#endregion
		
		#region Data Members
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		/// <summary>
		/// Has no initializer, unlike change, so schemes is null if the constructor gets null or
		/// the serialized data lacks the entry.
		/// </summary>
		ILicensingScheme[] schemes;
		#endregion
		
		#region Constructors
		public YALicensingSchemeAdminChangedEvent(Globals.AdminServiceChange change, ILicensingScheme[] schemes)
		{
			this.change = change;
			this.schemes = schemes;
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
		/// <summary>
		/// Does not chain to another constructor. Field initializers still run, so change falls
		/// back to None when its entry cannot be read.
		/// </summary>
		public YALicensingSchemeAdminChangedEvent(SerializationInfo info, StreamingContext context)
		{
			try
			{
				this.schemes = (ILicensingScheme[])info.GetValue("schemes", typeof(ILicensingScheme[]));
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
			info.AddValue("schemes", this.schemes);
			info.AddValue("change", change);
		}
		#endregion
	}
}
