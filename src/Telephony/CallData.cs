/*
 * Holds one call's state: its ID, time, origin, original destination, status and detail, its
 * parties, and its start and end times. From the start and end times it works out how long the
 * call has lasted. The copy constructor gives a snapshot with its own party list, which subclasses
 * build on.
 */
using System;
using System.Collections.Generic;

namespace SyriFen.Telephony
{
	public class CallData
	{
		string callID = "";
		DateTime timeOfCall = new DateTime(0);
		Origin origin = Origin.Unknown;
		string originalDest = "";
		readonly List<Party> parties = new List<Party>();
		LineStatus status = LineStatus.Idle;
		LineStatusDetail statusDetail;
		TimeSpan callEndTime = TimeSpan.Zero;
		TimeSpan callStartTime = TimeSpan.Zero;
		
		public CallData()
		{
		}
		
		/// <summary>
		/// The copy gets a new party list, so adding or removing parties on either object does not
		/// change the other.
		/// </summary>
		public CallData(CallData callData)
		{
			callID = (string)callData.callID.Clone();
			timeOfCall = new DateTime(callData.timeOfCall.Ticks);
			origin = callData.origin;
			originalDest = callData.originalDest;
			parties.AddRange(callData.parties);
			status = callData.status;
			statusDetail = callData.statusDetail;
			callStartTime = callData.callStartTime;
			callEndTime = callData.callEndTime;
		}
		
		internal TimeSpan StartTime
		{
			get
			{
				return callStartTime;
			}
			set
			{
				callStartTime = value;
			}
		}
		
		internal TimeSpan EndTime
		{
			set
			{
				callEndTime = value;
			}
		}

		/// <summary>
		/// Returns the live list for internal edits. Parties returns an array snapshot instead.
		/// </summary>
		internal List<Party> PartiesMap
		{
			get
			{
				return parties;
			}
		}

		public Party[] Parties
		{
			get
			{
				return parties.ToArray();
			}
		}
		
		public string CallID
		{
			get
			{
				return callID;
			}
			set
			{
				callID = value;
			}
		}
		
		public DateTime TimeOfCall
		{
			get
			{
				return timeOfCall;
			}
			set
			{
				timeOfCall = value;
			}
		}
		
		public double Duration
		{
			get
			{
				TimeSpan result;
				// Until EndTime is set, the duration runs up to the timer service's current time.
				// With a start at 60 s and an end at 210 s, the result is 150 seconds.
				if (callEndTime != TimeSpan.Zero)
				{
					result = callEndTime.Subtract(callStartTime);
				}
				else
				{
					result = TimerService.Instance.CurrentTime.Subtract(callStartTime);
				}
				return result.TotalSeconds;
			}
		}
		
		public LineStatusDetail StatusDetail
		{
			get
			{
				return statusDetail;
			}
			set
			{
				statusDetail = value;
			}
		}
		
		public Origin Origin
		{
			get
			{
				return origin;
			}
			set
			{
				origin = value;
			}
		}

		public LineStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}

		public string OriginalDestination
		{
			get
			{
				return originalDest;
			}
			set
			{
				originalDest = value;
			}
		}
		
		/// <summary>
		/// Each FindParty overload returns the first match in list order, or the default value when
		/// nothing matches.
		/// </summary>
		public Party FindParty(string number)
		{
			return PartiesMap.Find(delegate(Party p) { return p.Number == number; });
		}

		public Party FindParty(LineStatus status)
		{
			return PartiesMap.Find(delegate(Party p) { return p.Status == status; });
		}

		public Party FindParty(string extension, LineStatus status)
		{
			return PartiesMap.Find(delegate(Party p) { return p.Number == extension && p.Status == status; });
		}
	}
}
