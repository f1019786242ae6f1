/*
 * Holds ACD configuration as plain data: ACDSettings keeps two reason arrays and a string-keyed
 * text table, AgentRange keeps a pair of integers, ACDGroup ties a group DN string and a switch IP
 * string to an array of agent ranges, and ACDSettings2 wraps one ACDSettings together with an
 * array of groups and forwards the reason and indexer members to it. Equality is by value
 * throughout, with arrays compared element by element in order. Each GetHashCode hashes only parts
 * that Equals also compares, so equal objects hash alike. Each type carries a Guid that is set at
 * construction and restored on deserialization when present, but it takes no part in equality or
 * hashing.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace SyriFen.YA3.ACD
{
	#region IACDSettings - the main structure

	[Serializable]
	public struct ACDSettings : IACDSettings
	{
		/// <summary>
		/// The parameter is never read; it only gives the struct a constructor that fills every
		/// field, since default(ACDSettings) leaves both arrays and the table null. Slot 0 gets
		/// Reason("0","No Reason") and slots 1 to 11 get their index as text with an empty second
		/// argument, e.g. slot 5 is Reason("5",""); there are no call reasons.
		/// </summary>
		public ACDSettings(bool foo)
		{
			busyReasons = new Reason[12];
			busyReasons[0] = new Reason("0","No Reason");
			for(int i = 1; i < 12; i++)	busyReasons[i] = new Reason(i.ToString(),"");
			callReasons = new Reason[0];
			this.table = new System.Collections.Hashtable();
			this.guid = Guid.NewGuid();
		}
        /// <summary>
        /// Stores the caller's arrays as given, so later changes to their elements show through
        /// BusyReasons and CallReasons.
        /// </summary>
        public ACDSettings(IReason[] busy, IReason[] call)
        {
            busyReasons = busy;
            callReasons = call;
            this.table = new System.Collections.Hashtable();
            this.guid = Guid.NewGuid();
        }
		private IReason[] busyReasons;
		public IReason[] BusyReasons
		{
			get { return busyReasons; }
			set { busyReasons = value; }
		}
		private IReason[] callReasons;
		public IReason[] CallReasons
		{
			get { return callReasons; }
			set { callReasons = value; }
		}
		/// <summary>
		/// Anything that is not an ACDSettings falls to ValueType.Equals, which returns false for
		/// null or a different type. Otherwise both lengths must match and the elements are
		/// compared pairwise in order with IReason.Equals, so the same reasons in another order are
		/// unequal. Both arrays must be non-null and this side's elements non-null, or Length or
		/// Equals throws.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(!(obj is ACDSettings))
			{
				return base.Equals (obj);
			}                
			ACDSettings adSettings = (ACDSettings)obj;

			if(adSettings.BusyReasons.Length != busyReasons.Length)
			{
				return false;
			}
			if(adSettings.CallReasons.Length != callReasons.Length)
			{
				return false;
			}
			
			for(int idx = 0; idx < busyReasons.Length; idx++)
			{
				IReason ir1 = busyReasons[idx] as IReason;
				IReason ir2 = adSettings.BusyReasons[idx] as IReason;
				if(!ir1.Equals(ir2))
				{
					return false;
				}
			}

			for(int idx = 0; idx < callReasons.Length; idx ++)
			{
				IReason ir1 = callReasons[idx] as IReason;
				IReason ir2 = adSettings.CallReasons[idx] as IReason;
				if(!ir1.Equals(ir2))
				{
					return false;
				}
			}
			return true;
		}
		#region

		/// <summary>
		/// Because it is a reference held in a struct, every copy of an ACDSettings shares this one
		/// Hashtable, so a value set through one copy is seen by all of them; it takes no part in
		/// Equals.
		/// </summary>
		private readonly System.Collections.Hashtable table;
		/// <summary>
		/// A missing key reads as string.Empty, and a stored non-string value reads as null through
		/// the as cast; setting stores or overwrites the entry. Throws on a default-constructed
		/// struct, whose table is null.
		/// </summary>
		public string this[string index]
		{
			get
			{
				if(table.Contains(index))
				{
					return table[index] as string;
				}
				return string.Empty;
			}
			set
			{
				table[index] = value;
			}
		}
		#endregion
		private Guid guid;
		/// <summary>
		/// Uses only the two array lengths, which Equals requires to match, so equal values hash
		/// alike; e.g. 12 busy and 0 call reasons give 12*397 ^ 0 = 4764.
		/// </summary>
		public override int GetHashCode()
		{
			return unchecked(((busyReasons == null ? 0 : busyReasons.Length) * 397) ^ (callReasons == null ? 0 : callReasons.Length));
		}
	}


	
	#endregion IACDSettings

	#region IAgentRange & IACDGroup
	
	#region AgentRange
	[Serializable]
	public class AgentRange : IAgentRange, System.Runtime.Serialization.ISerializable
	{
		public AgentRange()
		{
			firstValue = 0;
			lastValue = 0;
			guid = Guid.NewGuid();
		}
		public AgentRange(int firstValue, int lastValue)
		{
			this.firstValue = firstValue;
			this.lastValue = lastValue;
			this.guid = Guid.NewGuid();
		}
		/// <summary>
		/// Called by the formatter; a missing firstValue or lastValue throws, while a missing guid
		/// gets a fresh one so data without it still loads.
		/// </summary>
		public AgentRange(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context)
		{
			
			firstValue = info.GetInt32("firstValue");
			lastValue = info.GetInt32("lastValue");
			try
			{
				guid = (Guid)info.GetValue("guid",typeof(Guid));
			}
			catch(System.Runtime.Serialization.SerializationException)
			{
				guid = Guid.NewGuid();
			}
		}
		#region IAgentRange Members

		private int firstValue;
		public int FirstValue
		{
			get{ return firstValue; } set{ firstValue = value;}
		}
		private int lastValue;
		public int LastValue
		{
			get{ return lastValue; } set{ lastValue = value;}
		}

		#endregion
		#region ISerializable Members

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("firstValue", firstValue);
			info.AddValue("lastValue", lastValue);
			info.AddValue("guid",guid);
		}
		private Guid guid;
		/// <summary>
		/// Matches any IAgentRange with the same two bounds, not only an AgentRange; guid is
		/// ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(object.ReferenceEquals(obj,this))
			{
				return true;
			}
			IAgentRange ipair = obj as IAgentRange;
			if(ipair == null)
			{
				return false;
			}
			if(ipair.FirstValue != firstValue || ipair.LastValue != lastValue)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// E.g. bounds 100 and 105 give 39700 ^ 105 = 39805.
		/// </summary>
		public override int GetHashCode()
		{
			return unchecked((firstValue * 397) ^ lastValue);
		}

		#endregion
	}
	#endregion

	#region IACDGroup
	[Serializable]
	public class ACDGroup : IACDGroup
	{
		public ACDGroup()
		{
			acdGroupDN = string.Empty;
			switchIP = string.Empty;
			agents = new IAgentRange[0];
			guid = Guid.NewGuid();
		}
		public ACDGroup(string acdGroupDN, string switchIP, IAgentRange[] agents)
		{
			this.acdGroupDN = acdGroupDN;
			this.switchIP = switchIP;
			this.agents = agents;
			this.guid = Guid.NewGuid();
		}
		/// <summary>
		/// Called by the formatter; agents comes back as whatever array was stored under "agents",
		/// and only guid has a fallback.
		/// </summary>
		public ACDGroup(SerializationInfo info, StreamingContext context)
		{
			acdGroupDN = info.GetString("acdGroupDN");
			switchIP = info.GetString("switchIP");
			agents = (IAgentRange[])info.GetValue("agents",typeof(IAgentRange[]));
			try
			{
				guid = (Guid)info.GetValue("guid",typeof(Guid));
			}
			catch(System.Runtime.Serialization.SerializationException)
			{
				guid = Guid.NewGuid();
			}
		}
		#region IACDGroup Members

		private string acdGroupDN;
		public string ACDGroupDN
		{
			get{ return acdGroupDN;}
			set{ acdGroupDN = value;}
		}
		private string switchIP;
		public string SwitchIP
		{
			get{ return switchIP;}
			set{ switchIP = value;}
		}
		private IAgentRange [] agents;
		public IAgentRange [] Agents
		{
			get{ return agents;}
			set{ agents = value;}
		}
		#endregion
		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("acdGroupDN",acdGroupDN);
			info.AddValue("switchIP",switchIP);
			info.AddValue("agents",agents,typeof(IAgentRange[]));
			info.AddValue("guid",guid);
		}
		private Guid guid;
		/// <summary>
		/// The DN and switch strings compare by value, then the agent ranges pairwise in order
		/// through Object.Equals, which handles null entries; both Agents arrays must be non-null
		/// or Length throws.
		/// </summary>
		public override bool Equals(object obj)
		{
            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }
			IACDGroup igroup = obj as IACDGroup;
			if(igroup == null)
			{
				return false;
			}
			if(igroup.ACDGroupDN != acdGroupDN || igroup.SwitchIP != switchIP)
			{
				return false;
			}
			if(igroup.Agents.Length != agents.Length)
			{
				return false;
			}
			for(int idx = 0; idx < agents.Length; idx ++)
			{
				if(!Object.Equals(Agents[idx],igroup.Agents[idx]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the two strings and only the agent count, all of which Equals requires to match; a
		/// null string counts as 0.
		/// </summary>
		public override int GetHashCode()
		{
			return unchecked(((acdGroupDN == null ? 0 : acdGroupDN.GetHashCode()) * 397) ^ ((switchIP == null ? 0 : switchIP.GetHashCode()) * 31) ^ (agents == null ? 0 : agents.Length));
		}

		#endregion
	}
	#endregion
	
	
	#endregion

	#region IACDSettings2
	[Serializable]
	public struct ACDSettings2 : IACDSettings2, IACDSettings
	{
		/// <summary>
		/// foo is passed on to ACDSettings(bool), so this starts with its twelve busy reasons, no
		/// call reasons and no groups.
		/// </summary>
		public ACDSettings2(bool foo)
		{
			acdSettings = new ACDSettings(foo);
			acdGroups = new IACDGroup[0];
			guid = Guid.NewGuid();
		}

		/// <summary>
		/// acdSettings and acdGroups must be present or the call throws; only guid falls back to a
		/// new value.
		/// </summary>
		public ACDSettings2(SerializationInfo info, StreamingContext context)
		{
			acdSettings = (ACDSettings)info.GetValue("acdSettings",typeof(ACDSettings));
			acdGroups = (IACDGroup[])info.GetValue("acdGroups",typeof(IACDGroup[]));
			try
			{
				guid = (Guid)info.GetValue("guid",typeof(Guid));
			}
			catch(System.Runtime.Serialization.SerializationException)
			{
				guid = Guid.NewGuid();
			}
		}

		/// <summary>
		/// The inner settings compare through ACDSettings.Equals after boxing, then the groups
		/// pairwise in order through Object.Equals; acdGroups must be non-null on both sides.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(!(obj is ACDSettings2))
			{
				return false;
			}
			ACDSettings2 adSettings = (ACDSettings2)obj;
			if(!Object.Equals(this.acdSettings, adSettings.acdSettings))
			{
				return false;
			}
			if(adSettings.acdGroups.Length != this.acdGroups.Length)
			{
				return false;
			}	
			for(int idx = 0; idx < acdGroups.Length; idx ++)
			{
				if(!Object.Equals(this.acdGroups[idx],adSettings.acdGroups[idx]))
				{
					return false;
				}
			}
			return true;
		}

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("acdSettings",this.acdSettings,typeof(ACDSettings));
			info.AddValue("acdGroups", this.acdGroups, typeof(IACDGroup[]));
			info.AddValue("guid",this.guid,typeof(Guid));
		}
		private ACDSettings acdSettings;
		/// <summary>
		/// The getter returns a boxed copy whose arrays and table are shared with this field, so
		/// element or indexer writes through it still show here, but assigning a new array to its
		/// BusyReasons does not. The setter unboxes, so anything other than an ACDSettings,
		/// including an ACDSettings2, throws InvalidCastException, and null throws
		/// NullReferenceException.
		/// </summary>
		public IACDSettings ACDSettings
		{
			get{ return acdSettings;}
			set{ this.acdSettings = (ACDSettings)value;}
		}
		private IACDGroup[] acdGroups;
		public IACDGroup[] ACDGroups
		{
			get{ return acdGroups;}
			set{ acdGroups = value;}
		}

		#endregion
		/// <summary>
		/// Forwards to the field itself, so unlike writes made through the ACDSettings property,
		/// these setters change this value's own settings.
		/// </summary>
		public IReason[] BusyReasons
		{
			get{   return acdSettings.BusyReasons; }
			set{  acdSettings.BusyReasons = value; }
		}
		public IReason[] CallReasons
		{
			get{   return acdSettings.CallReasons; }
			set {     acdSettings.CallReasons = value; }
		}
		public string this[string idx]
		{
			get {  return acdSettings[idx]; }
			set { acdSettings[idx] = value; }
		}
		private Guid guid;
		public override int GetHashCode()
		{
			// Combines the inner hash with the group count; e.g. an inner hash of 4764 and 2
			// groups give 4764*397 ^ 2 = 1891308 ^ 2 = 1891310.
			return unchecked((acdSettings.GetHashCode() * 397) ^ (acdGroups == null ? 0 : acdGroups.Length));
		}
	}
	
	#endregion
}
