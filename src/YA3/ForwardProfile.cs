using System;
using System.Resources;
using System.Runtime.Serialization;
using SyriFen.Library;
using SyriFen.Telephony;

namespace SyriFen.YA3
{
	/// <summary>
	/// A ForwardProfile is an object which contains all the FORWARD data which might be set as a group.
	/// </summary>
	[Serializable]
	public class ForwardProfile : IComparable, ISerializable
	{
		#region Fields

		private string stringResourceTag;
		private string name;
		private bool doNotDisturb;
		private bool autoAnswer;
		private Destination unconditionalDestination;
		private Destination naExternalDestination;
		private Destination naInternalDestination;
		private Destination busyExternalDestination;
		private Destination busyInternalDestination;
		private LineForwardInfo lineForwardInfo;
		private bool policiesActive;
		private PolicyList policies;

		static private readonly ResourceManager resourceManager;

		#endregion

		#region Properties

		/// <summary>
		/// The resource tag to be used in determing what it should be called on the client
		/// </summary>
		public string StringResourceTag
		{
			get { return this.stringResourceTag; }
			set
			{
				this.stringResourceTag = value;
				// Loads the localized text for the tag straight into the name field, so the Name
				// setter's rule of clearing the tag does not run here.
				this.name = LocalizationHelper.LoadString(this.stringResourceTag, resourceManager);
			}
		}

		/// <summary>
		/// The name of the forwarding set. This is set to Custom automatically if the tagset is changed.
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set 
			{
				// Throws NullReferenceException if the name is null, which can happen after
				// deserializing a stream that stored a null name.
				if (this.name.Equals(value))
					return;
				this.name = value;
				// Any change to a different name clears the tag, so TranslateName will no longer
				// overwrite a name the user typed.
				this.stringResourceTag = string.Empty;
			}
		}

		/// <summary>
		/// True if DND should be turned on when this is turned on.  (i.e. for Meetings, set DND = true)
		/// </summary>
		public bool DND
		{
			get { return this.doNotDisturb; }
			set { this.doNotDisturb = value; }
		}

		/// <summary>
		/// True if Auto Answer should be turned on when this profile is turned on.
		/// </summary>
		public bool AutoAnswer
		{
			get { return this.autoAnswer; }
			set { this.autoAnswer = value; }
		}

		/// <summary>
		/// The LineForwardInfo property indicates the forwarding status of the line
		/// this set contains. Setting this field will overwrite any other field which
		/// may have been set in the line forward group.
		/// </summary>
		public LineForwardInfo LineForwardInfo
		{
			get { return this.lineForwardInfo; }
			set { this.lineForwardInfo = value; }
		}

		/// <summary>
		/// The unconditional destinatio is the internal/local destination to use when
		/// the unconditional forwarding is enabled.
		/// </summary>
		public Destination UnconditionalDestination
		{
			get { return this.unconditionalDestination; }
			set { this.unconditionalDestination = value; }
		}

		/// <summary>
		/// The external destination to use when no answer is set.
		/// </summary>
		public Destination NaExternalDestination
		{
			get { return this.naExternalDestination; }
			set { this.naExternalDestination = value; }
		}

		/// <summary>
		/// The internal/local destination to use when no answer is set.
		/// </summary>
		public Destination NaInternalDestination
		{
			get { return this.naInternalDestination; }
			set { this.naInternalDestination = value; }
		}

		/// <summary>
		/// The external destination to use when busy or when DND is set.
		/// </summary>
		public Destination BusyExternalDestination
		{
			get { return this.busyExternalDestination; }
			set { this.busyExternalDestination = value; }
		}

		/// <summary>
		/// The internal/local destination to use when busy or when DND is set.
		/// </summary>
		public Destination BusyInternalDestination
		{
			get { return this.busyInternalDestination; }
			set { this.busyInternalDestination = value; }
		}

		/// <summary>
		/// Are any policies active?
		/// </summary>
		public bool PoliciesActive
		{
			get { return this.policiesActive; }
			set { this.policiesActive = value; }
		}

		/// <summary>
		/// The list of policies to use with this ForwardProfile.
		/// </summary>
		public PolicyList Policies
		{
			get { return this.policies; }
			set { this.policies = value; }
		}

		#endregion

		/// <summary>
		/// Resolves the resource manager once for all profiles, before any StringResourceTag or
		/// TranslateName call needs it.
		/// </summary>
		static ForwardProfile()
		{
			resourceManager = ResourceHelper.GetResourceManager();
		}
		/// <summary>
		/// Default Constructor for the ForwardProfile class.  Sets
		/// all values of the ForwardProfile object.
		/// </summary>
		public ForwardProfile()
		{
			// The defaults below leave no member null on a new profile, which Equals, GetHashCode
			// and RevertFrom depend on.
			this.lineForwardInfo = new LineForwardInfo(LineForwardState.Off);
					
			this.unconditionalDestination = new Destination(string.Empty, string.Empty);

			this.busyInternalDestination = new Destination(string.Empty, string.Empty);
			this.busyExternalDestination = new Destination(string.Empty, string.Empty);

			this.naInternalDestination = new Destination(string.Empty, string.Empty);
			this.naExternalDestination = new Destination(string.Empty, string.Empty);

			this.doNotDisturb = false;
			this.autoAnswer = false;

			this.policiesActive = false;
			this.policies = new PolicyList();
			this.name = string.Empty;			
			this.stringResourceTag = string.Empty;
		}

		/// <summary>
		/// This change the value of Name into a value which is suitable for the
		/// current locale if a valid stringresourcetag has been used to set the name.
		/// </summary>
		public void TranslateName()
		{
			// An empty or null tag means a custom name, so the stored name is kept as it is.
			if (this.stringResourceTag != null && this.stringResourceTag.Length > 0)
			{
				string str = LocalizationHelper.LoadString(this.stringResourceTag, resourceManager);
				this.name = str;
			}

			//translate the destinations also
			if (this.busyExternalDestination != null)
				this.busyExternalDestination.TranslateName();

			if (this.busyInternalDestination != null)
				this.busyInternalDestination.TranslateName();

			if (this.naExternalDestination != null)
				this.naExternalDestination.TranslateName();

			if (this.naInternalDestination != null)
				this.naInternalDestination.TranslateName();

			if (this.unconditionalDestination != null)
				this.unconditionalDestination.TranslateName();
		}

		/// <summary>
		/// This implements ISerializable 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("stringResourceTag", this.stringResourceTag);
			info.AddValue("name", this.name);			
			info.AddValue("dnd", this.doNotDisturb);
			info.AddValue("autoAnswer", this.autoAnswer);
			info.AddValue("lineForwardInfo", this.lineForwardInfo);
			info.AddValue("unconditionalDestination", this.unconditionalDestination);
			info.AddValue("naExternalDestination", this.naExternalDestination);
			info.AddValue("naInternalDestination", this.naInternalDestination);
			info.AddValue("busyExternalDestination", this.busyExternalDestination);
			info.AddValue("busyInternalDestination", this.busyInternalDestination);
			info.AddValue("policiesActive", this.policiesActive);
			info.AddValue("policies", this.policies);
		}

		/// <summary>
		/// This protected constructor implements ISerializable
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ForwardProfile(SerializationInfo info, StreamingContext context)
			: this()
		{
			// Every field is read on its own, so a stream missing an entry keeps the default set
			// by this() instead of failing the whole load.
			try{this.stringResourceTag = info.GetString("stringResourceTag");}
			catch (SerializationException){}

			try{this.name = info.GetString("name");}
			catch (SerializationException){}

			try{this.doNotDisturb = info.GetBoolean("dnd");}
			catch (SerializationException){}

			try{this.autoAnswer = info.GetBoolean("autoAnswer");}
			catch (SerializationException){}

			// The "as" cast stores null when the entry is present but holds null, which replaces
			// the non-null default from this().
			try{this.lineForwardInfo = info.GetValue("lineForwardInfo", typeof(LineForwardInfo)) as LineForwardInfo;}
			catch (SerializationException){}
			try{this.unconditionalDestination = info.GetValue("unconditionalDestination", typeof(Destination)) as Destination;}
			catch (SerializationException){}
			try{this.naExternalDestination = info.GetValue("naExternalDestination", typeof(Destination)) as Destination;}
			catch (SerializationException){}
			try{this.naInternalDestination = info.GetValue("naInternalDestination", typeof(Destination)) as Destination;}
			catch (SerializationException){}
			try{this.busyInternalDestination = info.GetValue("busyInternalDestination", typeof(Destination)) as Destination;}
			catch (SerializationException){}
			try{this.busyExternalDestination = info.GetValue("busyExternalDestination", typeof(Destination)) as Destination;}
			catch (SerializationException){}
			
			try{this.policiesActive = info.GetBoolean("policiesActive");}
			catch (SerializationException){}
			
			try{this.policies = info.GetValue("policies", typeof(PolicyList)) as PolicyList;}
			catch (SerializationException){}
		}

		/// <summary>
		/// This implements the ToString routine for displaying the profile name
		/// when being displayed in list boxes, and combo boxes
		/// </summary>
		/// <returns>The name of the profile</returns>
		public override string ToString()
		{
			return this.name;
		}


		/// <summary>
		/// This is used to copy the values from the object that is passed in, 
		/// into the called object.
		/// </summary>
		/// <param name="source"></param>
		public void RevertFrom(ForwardProfile source)
		{
			// Order matters: the StringResourceTag setter loads a localized name, then the Name
			// setter clears the tag unless the source name equals that loaded text.
			this.StringResourceTag = source.StringResourceTag;
			this.Name = source.Name;
			this.DND = source.DND;
			this.AutoAnswer = source.AutoAnswer; 
			// Destinations and the policy list are assigned by reference, so later edits to them
			// are shared with the source profile.
			this.BusyInternalDestination = source.BusyInternalDestination;
			this.BusyExternalDestination = source.BusyExternalDestination;
			this.NaInternalDestination = source.NaInternalDestination;
			this.NaExternalDestination = source.NaExternalDestination;
			this.UnconditionalDestination = source.UnconditionalDestination;
			// Only State and Rings are copied into the existing LineForwardInfo, so this profile
			// keeps its own instance; it must not be null.
			this.LineForwardInfo.State= source.LineForwardInfo.State;
			this.LineForwardInfo.Rings= source.LineForwardInfo.Rings;

			this.PoliciesActive = source.PoliciesActive;
			this.Policies = source.Policies;
		}

		/// <summary>
		/// Returns a copy of the current call forwarding profile object.
		/// </summary>
		/// <returns></returns>
		public ForwardProfile GetCopy()
		{
			ForwardProfile copyOfProfile = new ForwardProfile();
			// Same order as RevertFrom: setting the tag and then the name keeps the tag only when
			// the name equals its localized text.
			copyOfProfile.StringResourceTag = this.StringResourceTag;
			copyOfProfile.Name = this.Name;
			copyOfProfile.DND = this.DND;
			// Destinations are shared with this profile, while LineForwardInfo and the policy list
			// get new instances.
			copyOfProfile.BusyInternalDestination = this.BusyInternalDestination;
			copyOfProfile.BusyExternalDestination = this.BusyExternalDestination;
			copyOfProfile.NaInternalDestination = this.NaInternalDestination;
			copyOfProfile.NaExternalDestination = this.NaExternalDestination;
			copyOfProfile.UnconditionalDestination = this.UnconditionalDestination;
			copyOfProfile.LineForwardInfo = new LineForwardInfo();
			copyOfProfile.LineForwardInfo.State = this.LineForwardInfo.State;
			copyOfProfile.LineForwardInfo.Rings = this.LineForwardInfo.Rings;
			copyOfProfile.AutoAnswer = this.AutoAnswer;

			copyOfProfile.PoliciesActive = this.PoliciesActive;;
			copyOfProfile.Policies = this.Policies.Copy();

			return copyOfProfile;
		}

		/// <summary>
		/// Returns the hash for this profile.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Equal profiles must hash alike; name and lineForwardInfo are the inputs, so
			// LineForwardInfo's own hash has to agree with the State-only comparison in Equals.
			return name.GetHashCode()^lineForwardInfo.GetHashCode();
		}

		/// <summary>
		/// Returns a value indicationg whether the contained values for these are equal.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj) 
		{
			if (obj == null)
				return false;

			if (!(obj is ForwardProfile))
				return false;

			ForwardProfile other = (ForwardProfile)obj;
			// Rings are not compared, so two profiles that differ only in ring count count as
			// equal.
			if (
				this.StringResourceTag.Equals(other.StringResourceTag) &&
				this.Name.Equals(other.Name) &&
				this.BusyInternalDestination.Equals(other.BusyInternalDestination) &&
				this.BusyExternalDestination.Equals(other.BusyExternalDestination) &&
				this.NaInternalDestination.Equals(other.NaInternalDestination) &&
				this.NaExternalDestination.Equals(other.NaExternalDestination) &&
				this.UnconditionalDestination.Equals(other.UnconditionalDestination) &&
				this.LineForwardInfo.State == other.LineForwardInfo.State &&
				this.DND == other.DND &&
				this.AutoAnswer == other.AutoAnswer &&
				this.PoliciesActive == other.PoliciesActive &&
				this.Policies.CopyIsEqual(other.Policies))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Compares two ForwardProfile objects.  This is necessary because the
		/// ForwardProfileList interface requires it to be IComparable.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>Returns 0 if equal, &gt; 0 if greater than, &lt; 0 if less than</returns>
		public int CompareTo(object obj)
		{
			// Sorting is by Name with the current culture; any non-ForwardProfile argument throws
			// InvalidCastException from the cast.
			return this.Name.CompareTo(((ForwardProfile)obj).Name);
		}
	}
}
