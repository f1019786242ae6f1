/*
 * Holds one forwarding rule, made up of a name, a caller condition, a caller list, an immediacy
 * flag, a destination, an ordinal and a user id. Policies sort by ordinal, compare by value and
 * copy with their own caller list. Each field is serialized under its own key and read back one
 * key at a time, so a missing key leaves only that field unset. A static helper sends a whole
 * PolicySet to a remote update service over a TCP remoting channel that is registered for the call
 * and unregistered afterwards.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;

using SyriFen.Application;
using SyriFen.Library;

namespace SyriFen.PolicyBasedForwarding
{
	[Serializable]
	public class Policy : IComparable, ISerializable
	{
		private string name;
		private PolicyConditionEnum condition;
		private ArrayList callers;
		private bool effectiveImmediately;
		private string destination;
		private int ordinal;
        private string userId;

        /// <summary>
        /// Failures are logged and never rethrown, so the caller cannot tell from the call whether
        /// the update happened. The set is passed by ref, so whatever the service assigns to it
        /// reaches the caller.
        /// </summary>
        public static void UpdatePolicy(string remoteServerIP, string remoteServerPort, string switchIP, string extension, ref PolicySet policySet, string userId)
        {
            try
            {
                RemotingTcpChannel.RegisterChannel();
                IPolicyBasedForwardingUpdateService policyBasedForwardingUpdate = Activator.GetObject(typeof(IPolicyBasedForwardingUpdateService), "tcp://" + remoteServerIP + ":" + remoteServerPort + "/YAServer/PolicyBasedForwardingUpdateService") as IPolicyBasedForwardingUpdateService;
                if (policyBasedForwardingUpdate != null)
                {
                    policyBasedForwardingUpdate.UpdatePolicy(switchIP, extension, ref policySet, userId);
                }
                else
                {
                    Log.LogError("PolicyBasedForwardingUpdateProxy", "Unable to connect to PolicyBasedForwardingUpdateService on the YA Server");
                }
            }
            catch (Exception e)
            {
                Log.LogException("PolicyBasedForwardingUpdateProxy", e);
            }
            finally
            {
                // Runs on every path, including when registration or the remote call threw, so the
                // channel never outlives the call.
                RemotingTcpChannel.UnregisterChannel();
            }
        }

		#region ISerializable Members

        /// <summary>
        /// The deserializing constructor does not run this, so fields it cannot read stay null,
        /// false or 0 rather than these empty values.
        /// </summary>
        public Policy()
		{
			name = "";
			condition = PolicyConditionEnum.None;
			callers = new ArrayList();
			destination = "";
			ordinal = 0;
            userId = "";
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", name);
			info.AddValue("Condition", condition);
			info.AddValue("Callers", callers);
			info.AddValue("EffectiveImmediately", effectiveImmediately);
			info.AddValue("Destination", destination);
			info.AddValue("Ordinal", ordinal);
            info.AddValue("UserId", userId);
		}

		protected Policy(SerializationInfo info, StreamingContext context)
		{
			try
			{
				name = info.GetString("Name");
			}
			catch (SerializationException)
			{
				//Use default
			}
			try
			{

				// An integer is kept only if it names a defined PolicyConditionEnum member, so an
				// unknown value such as 99 becomes None.
				int conditionValue = info.GetInt32("Condition");
				if (Enum.IsDefined(typeof(PolicyConditionEnum), conditionValue))
				{
					condition = (PolicyConditionEnum)conditionValue;
				}
				else
				{
					condition = PolicyConditionEnum.None;
				}
			}
			catch
			{
				// Any failure of the integer read lands here. The text "is one of" maps to
				// IsOneOf, "is not one of" maps to IsNotOneOf, and any other text or a second
				// failure leaves None.
				condition = PolicyConditionEnum.None;
				try
				{
					//previous versions, this field may be string
					string conditionString = info.GetString("Condition");
					if(conditionString.Equals("is one of"))
					{
						condition = PolicyConditionEnum.IsOneOf;
					}
					else if(conditionString.Equals("is not one of"))
					{
						condition = PolicyConditionEnum.IsNotOneOf;
					}
				}
				catch{}
			}
			try
			{
				callers = info.GetValue("Callers", typeof(ArrayList)) as ArrayList;
			}
			catch (SerializationException)
			{
				//Use default
			}
			try
			{
				effectiveImmediately = info.GetBoolean("EffectiveImmediately");
			}
			catch (SerializationException)
			{
				//Use default
			}
			try
			{
				destination = info.GetString("Destination");
			}
			catch (SerializationException)
			{
				//Use default
			}
			try
			{
				ordinal = info.GetInt32("Ordinal");
			}
			catch (SerializationException)
			{
				//Use default
			}
            try
            {
                userId = info.GetString("UserId");
            }
            catch (SerializationException)
            {
                //Use default
            }
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Sorts ascending by ordinal, so ordinals 3 and 5 give -1. A null or non-Policy argument
		/// gives 0 and counts as equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			int resultToReturn = 0;
			Policy policy = obj as Policy;
			if(policy != null)
			{
				resultToReturn = ordinal.CompareTo(policy.ordinal);
			}
			return resultToReturn;
		}

		#endregion

		/// <summary>
		/// Policies are equal when all their fields and caller ids are, as a copy is.
		/// </summary>
		public override bool Equals(object obj)
		{
			Policy other = obj as Policy;
			if (other == null || name != other.name || condition != other.condition ||
				effectiveImmediately != other.effectiveImmediately || destination != other.destination ||
				ordinal != other.ordinal || userId != other.userId)
			{
				return false;
			}
			// Two null lists are equal, but a null list never equals a non-null one, even an empty
			// one.
			if (callers == null || other.callers == null)
			{
				return callers == other.callers;
			}
			if (callers.Count != other.callers.Count)
			{
				return false;
			}
			// Order matters, so callers A,B and B,A make the policies unequal.
			for (int i = 0; i < callers.Count; i++)
			{
				if (!Object.Equals(callers[i], other.callers[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Equal policies always share an ordinal, so this stays consistent with Equals, though
		/// policies with the same ordinal all land in one bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return ordinal;
		}

		/// <summary>
		/// Builds a copy that Equals reports equal to this one, which PolicySet.CopyIsEqual relies
		/// on to notice later edits. The caller entries themselves are shared references.
		/// </summary>
		public Policy GetCopy()
		{
			Policy copy = new Policy();
			copy.name = this.name;
			copy.condition = this.condition;
			// The caller list is duplicated, so editing the copy's callers leaves the original's.
			copy.callers = (this.callers != null) ? new ArrayList(this.callers) : null;
			copy.effectiveImmediately = this.effectiveImmediately;
			copy.destination = this.destination;
			copy.ordinal = this.ordinal;
            copy.userId = this.userId;
			return copy;
		}

		#region Properties
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public PolicyConditionEnum Condition
		{
			get { return condition; }
			set { condition = value; }
		}
		/// <summary>
		/// The setter replaces the list reference itself, and null is accepted and handled by
		/// Equals.
		/// </summary>
		public ArrayList CallerIds
		{
			get { return callers; }
			set { callers = value; }
		}
		public bool EffectiveImmediately
		{
			get { return effectiveImmediately; }
			set { effectiveImmediately = value; }
		}
		public string Destination
		{
			get { return destination; }
			set { destination = value; }
		}
		public int Ordinal
		{
			get { return ordinal; }
			set { ordinal = value; }
		}
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
		#endregion
	}
}
