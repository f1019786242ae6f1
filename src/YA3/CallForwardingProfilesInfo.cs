using System;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	/// <summary>
	/// This class holds all of the data about a user's
	/// call forwarding profiles and their ForwardingDestinations.
	/// </summary>
	[Serializable]
	public class CallForwardingProfilesInfo : ISerializable
	{
		private ForwardProfile activeProfile;
		private Destination defaultDestination;
		private ForwardProfileList forwardProfileList = new ForwardProfileList();
		private DestinationsList destinations = new DestinationsList();

		/// <summary>
		/// Default Constructor for the CallForwardingProfilesInfo class (marked internal for security)
		/// </summary>
		internal CallForwardingProfilesInfo(){}

		/// <summary>
		/// This implements ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// ActiveProfile and DefaultDestination may be null and are stored as null.
			info.AddValue("ActiveProfile", this.activeProfile);
			info.AddValue("DefaultDestination", this.defaultDestination);
			info.AddValue("ForwardProfileList", this.forwardProfileList);
			info.AddValue("DestinationsList", this.destinations);
		}

		/// <summary>
		/// This protected constructor implements ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected CallForwardingProfilesInfo(SerializationInfo info, StreamingContext context)
		{			
			// Each entry is read separately, so a stream missing one keeps the field default; for
			// the two lists that default is null, not the empty list from the initializers,
			// because this constructor does not run them.
			try{this.activeProfile		= info.GetValue("ActiveProfile", typeof(ForwardProfile)) as ForwardProfile;}catch (SerializationException){}
			try{this.defaultDestination = info.GetValue("DefaultDestination", typeof(Destination)) as Destination;}catch (SerializationException){}
			// A null entry gives a null list, so callers must check ForwardProfileList and
			// Destinations after loading.
			try{this.forwardProfileList = info.GetValue("ForwardProfileList", typeof(ForwardProfileList)) as ForwardProfileList;}catch (SerializationException){}
			try{this.destinations		= info.GetValue("DestinationsList", typeof(DestinationsList)) as DestinationsList;}catch (SerializationException){}
		}
	
		/// <summary>
		/// The ActiveProfile is the profile that would be used if ForwardingIsEnabled 
		/// is on.  In other words, the ActiveProfile indicates exactly how the user's 
		/// line has been forwarded. If no profile is active than null will be returned.
		/// </summary>
		public ForwardProfile ActiveProfile
		{
			get{return this.activeProfile;}
			set{this.activeProfile = value;}
		}

		/// <summary>
		/// The DefaultDestination is the destination that a user would like to use
		/// when enabling their first call forwarding profile.
		/// </summary>
		public Destination DefaultDestination
		{
			get{return this.defaultDestination;}
			set{this.defaultDestination = value;}
		}
		
		/// <summary>
		/// A ForwardProfile collection of all of the user's most recently edited
		/// ForwardProfiles.
		/// </summary>
		public ForwardProfileList ForwardProfileList
		{
			get{return this.forwardProfileList;}
			set{this.forwardProfileList = value;}
		}
		
		/// <summary>
		/// A collection of all of the possible ForwardingDestinations
		/// </summary>
		public DestinationsList Destinations
		{
			get{return this.destinations;}
			set{this.destinations = value;}
		}
	}
}
