/*
 * Wraps telephony events in serializable IDistributedEvent objects for the distributed event
 * service. Two wrappers carry a MiTaiEvent or a MiTaiEvent2 as Data and reject any other type on
 * set. The logout event carries the login and computer names as separate properties and reports no
 * Data. Constructors set only the name and payload, so EventTime stays at its default until a
 * caller assigns it.
 */
using System;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.DistributedEventService;

namespace SyriFen.Telephony.MiTai
{
	#region MiTAi .NET Events via the DistributedEventService

	/// <summary>
	/// Serializable, so the MiTaiEvent it holds must itself be serializable for the whole object to
	/// serialize.
	/// </summary>
	[Serializable]
	public class MiTaiProxyEvent : IDistributedEvent
	{
		#region ivars

		private MiTaiEvent miTaiEvent;
		private string eventName;
		private DateTime eventTime;

		#endregion

		#region constructors

		/// <summary>
		/// eventTime is not set here, so EventTime reads DateTime.MinValue until it is assigned.
		/// </summary>
		public MiTaiProxyEvent( string name, MiTaiEvent miTaiEvent )
		{
			eventName = name;
			this.miTaiEvent = miTaiEvent;
		}

		#endregion

		#region IDistributedEvent Members

		public DateTime EventTime
		{
			get
			{
				return eventTime;
			}
			set
			{
				eventTime = value;
			}
		}

		public object Data
		{
			get
			{
				return miTaiEvent;
			}
			set
			{
				// The check runs before assignment, so a rejected value leaves the old payload in
				// place. Null also fails, because 'is' is false for null, which means Data can
				// become null only through the constructor.
				if( value is MiTaiEvent == false )
					throw new ArgumentException( "value is not of type MiTaiEvent" );

				miTaiEvent = value as MiTaiEvent;
			}
		}

		public string Name
		{
			get
			{
				return eventName;
			}
			set
			{
				eventName = value;
			}
		}

		#endregion
	}

	[Serializable]
	public class MiTaiProxyEvent2 : IDistributedEvent
	{
		#region ivars

		private MiTaiEvent2 miTaiEvent2;
		private string eventName;
		private DateTime eventTime;

		#endregion

		#region constructors

		public MiTaiProxyEvent2( string name, MiTaiEvent2 miTaiEvent2 )
		{
			eventName = name;
			this.miTaiEvent2 = miTaiEvent2;
		}

		#endregion

		#region IDistributedEvent Members

		public DateTime EventTime
		{
			get
			{
				return eventTime;
			}
			set
			{
				eventTime = value;
			}
		}

		public object Data
		{
			get
			{
				return miTaiEvent2;
			}
			set
			{
				// Same rule as MiTaiProxyEvent.Data: only a non-null MiTaiEvent2 is accepted.
				if( value is MiTaiEvent2 == false )
					throw new ArgumentException( "value is not of type MiTaiEvent2" );

				miTaiEvent2 = value as MiTaiEvent2;
			}
		}

		public string Name
		{
			get
			{
				return eventName;
			}
			set
			{
				eventName = value;
			}
		}

		#endregion
	}

	[Serializable]
	public class MiTaiLogoutEvent : IDistributedEvent
	{
		#region ivars

		string clientLoginName;
		string clientComputerName;
		string eventName;
		DateTime eventTime;

		#endregion

		#region constructors

		public MiTaiLogoutEvent( string name, string clientLoginName, string clientComputerName )
		{
			eventName = name;
			this.clientLoginName = clientLoginName;
			this.clientComputerName = clientComputerName;
		}

		#endregion

		#region IDistributedEvent Members

		public DateTime EventTime
		{
			get
			{
				return eventTime;
			}
			set
			{
				eventTime = value;
			}
		}

		/// <summary>
		/// Always returns null and discards whatever is assigned; the logout details live in
		/// ClientLoginName and ClientComputerName instead.
		/// </summary>
		public object Data
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public string Name
		{
			get
			{
				return eventName;
			}
			set
			{
				eventName = value;
			}
		}

		public string ClientLoginName
		{
			get
			{
				return clientLoginName;
			}
			set
			{
				clientLoginName = value;
			}
		}

		public string ClientComputerName
		{
            get
            {
                return clientComputerName;
            }
            set
            {
                clientComputerName = value;
            }
		}

		#endregion
	}

	#endregion
}
