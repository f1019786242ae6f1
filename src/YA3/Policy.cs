/*
 * Holds one forwarding rule: a name, a condition over a list of callers, a destination, an
 * immediacy flag and an ordinal that orders it among other policies. It serializes by named
 * entries. Its deserialization constructor accepts entries that are missing, and it also accepts a
 * condition stored as a localized string instead of a number. GetCopy, Equals and CompareTo serve
 * the list that holds policies: a copy gets its own caller list, equality compares every field,
 * and sorting uses only the ordinal.
 */
using System;
using SyriFen.Library;
using SyriFen.PolicyBasedForwarding;
using System.Resources;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for Policy.
	/// </summary>
	[Serializable]
	public class Policy : IComparable, ISerializable
	{
		private string				name;
		private PolicyConditionEnum	condition;
		private CallerList				callers;
		private bool				effectiveImmediately;
		private Destination			destination;
		private int					ordinal;

		public Policy()
		{
			this.name = string.Empty;
			this.condition = PolicyConditionEnum.None;
			this.callers = new CallerList();
			this.destination = new Destination(string.Empty, string.Empty);
			this.ordinal = 0;
		}
	
		/// <summary>
		/// This implements ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", this.name);
			info.AddValue("Condition", this.condition);
			info.AddValue("Callers", this.callers);
			info.AddValue("EffectiveImmediately", this.effectiveImmediately);
			info.AddValue("Destination", this.destination);
			info.AddValue("Ordinal", this.ordinal);
		}

		/// <summary>
		/// This protected constructor implements ISerializable.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected Policy(SerializationInfo info, StreamingContext context)
		{			
			// Defaults are set before reading, so any entry read later inside a try that is absent
			// leaves a usable empty value.
			this.name = string.Empty;
			this.callers = new CallerList();
			this.destination = new Destination(string.Empty, string.Empty);
			try{this.name = info.GetString("Name");}catch (SerializationException){}
			try
			{
				// The condition is normally stored as its enum number; a number that names no
				// PolicyConditionEnum member falls back to None.
				int conditionVal = info.GetInt32("Condition");
				if (Enum.IsDefined(typeof(PolicyConditionEnum), conditionVal))
					this.condition = (PolicyConditionEnum)conditionVal;
				else
					this.condition = PolicyConditionEnum.None;
			}
			catch
			{
				// This catch handles any exception, such as a condition stored as text. The text
				// is compared with the localized strings for the isoneof and isnotoneof tags, so
				// it only matches under the same resources; any other text gives None. If the
				// entry is absent, GetString throws here and construction fails.
				this.condition = PolicyConditionEnum.None;
				string condString = info.GetString("Condition");
				if (condString.Equals(LocalizationHelper.LoadString("isoneof", ResourceHelper.GetResourceManager())))
					this.condition = PolicyConditionEnum.IsOneOf;
				else if (condString.Equals(LocalizationHelper.LoadString("isnotoneof", ResourceHelper.GetResourceManager())))
					this.condition = PolicyConditionEnum.IsNotOneOf;
			}
			// A missing entry keeps the empty CallerList default set above, but a
			// stored null leaves the list null, and Equals then returns false.
			try{this.callers = info.GetValue("Callers", typeof(CallerList)) as CallerList;}catch (SerializationException){}
			try{this.effectiveImmediately = info.GetBoolean("EffectiveImmediately");}catch (SerializationException){}
			try{this.destination = info.GetValue("Destination", typeof(Destination)) as Destination;}catch (SerializationException){}
			try{this.ordinal = info.GetInt32("Ordinal");}catch (SerializationException){}
		}

		/// <summary>
		/// This method implements IComparable to support sorting policies by ordinal
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			// Orders by ordinal alone; a null argument or one that is not a Policy compares as
			// equal.
			Policy other = obj as Policy;
			if (other != null)
				return this.ordinal.CompareTo(other.Ordinal);
			return 0;
		}

		/// <summary>
		/// This returns a copy of the current Policy
		/// </summary>
		/// <returns></returns>
		public Policy GetCopy()
		{
			Policy copyPol = new Policy();
			copyPol.name = this.name;
			copyPol.condition = this.condition;
			// The copy gets its own copied caller list, but its Destination reference is shared
			// with the original.
			copyPol.callers = this.callers.Copy();
			copyPol.effectiveImmediately = this.effectiveImmediately;
			copyPol.destination = this.destination;
			copyPol.ordinal = this.ordinal;

			return copyPol;
		}

		public string Name
		{
			get{return this.name;}
			set{this.name = value;}
		}

		public SyriFen.PolicyBasedForwarding.PolicyConditionEnum Condition
		{
			get{return this.condition;}
			set{this.condition = value;}
		}

		public CallerList Callers
		{
			get{return this.callers;}
			set{this.callers = value;}
		}

		public bool EffectiveImmediately
		{
			get{return this.effectiveImmediately;}
			set{this.effectiveImmediately = value;}
		}

		public Destination Destination
		{
			get{return this.destination;}
			set{this.destination = value;}
		}

		public int Ordinal
		{
			get{return this.ordinal;}
			set{this.ordinal = value;}
		}

		public override bool Equals(object obj) 
		{
			if (obj == null)
				return false;

			if (!(obj is Policy))
				return false;

			Policy other = (Policy)obj;
			// A null Destination or Callers on either side makes the policies unequal, even when a
			// policy is compared with itself. Name is compared with string ==, which compares
			// values.
			if (
				this.Condition == other.Condition &&
				this.Destination != null && other.Destination != null &&
				this.Destination.Equals(other.Destination) &&
				this.EffectiveImmediately == other.EffectiveImmediately &&
				this.Name == other.Name &&
				this.Ordinal == other.Ordinal &&
				this.Callers != null && other.Callers != null && 
				this.Callers.CopyIsEqual(other.Callers)
				)
			{
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Uses only the name and the destination, both of which Equals also compares.
			return name.GetHashCode()^destination.GetHashCode();
		}
	}
}
