/*
 * Carries an admin change to a USB HID device as a distributed event: the change kind, the device
 * information and its button dictionary. There is no parameterless constructor, so instances come
 * from the three-argument constructor or from the serializer. The serializer reads "device",
 * "dictionary" and "change" as written by GetObjectData.
 */
namespace SyriFen.YA3
{
	using System;
	using System.Runtime.Serialization;
	using SyriFen.HidService;
	
	[Serializable()]
	public class YAUSBDeviceAdminChangedEvent : SyriFen.DistributedEventService.DistributedEvent, ISerializable
	{
		#region Properties
        public static string EventName
		{
			get
			{
				return "SyriFen.YA.Admin.YAUSBDeviceAdminChanged";
			}
		}

		public Globals.AdminServiceChange Change
		{
			get
			{
				return change;
			}
		}
		public IHidDeviceInformation Device
		{
			get
			{
				return this.device;
			}
		}
		public HidButtonsDictionary Dictionary
		{
			get
			{
				return this.dictionary;
			}
		}
		#endregion
		
		#region Data Members
		Globals.AdminServiceChange
			change = Globals.AdminServiceChange.None;
		/// <summary>
		/// device and dictionary have no initializers and stay null when their entries cannot be
		/// read.
		/// </summary>
		IHidDeviceInformation
			device;
		HidButtonsDictionary
			dictionary;
		#endregion
		
		#region Constructors
		public YAUSBDeviceAdminChangedEvent(Globals.AdminServiceChange change, IHidDeviceInformation device, HidButtonsDictionary dictionary)
		{
			this.change = change;
			this.device = device;
			this.dictionary = dictionary;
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
		/// Does not chain to another constructor. Each key is read in a separate try block, so one
		/// unreadable entry leaves only that field at its default: null, or None for change.
		/// </summary>
		public YAUSBDeviceAdminChangedEvent(SerializationInfo info, StreamingContext context)
		{
			try 
			{
				device = (IHidDeviceInformation)info.GetValue("device", typeof(IHidDeviceInformation));
			}
			catch{}
			try 
			{
				dictionary = (HidButtonsDictionary)info.GetValue("dictionary", typeof(HidButtonsDictionary));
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
			info.AddValue("device", device);
			info.AddValue("dictionary", dictionary);
			info.AddValue("change", change);
		}
		#endregion
	}
}
