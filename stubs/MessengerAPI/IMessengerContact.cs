// Stand-in for MessengerAPI.IMessengerContact (Windows Messenger automation): one contact of the
// messenger's list. Changing Status or FriendlyName raises the messenger's events.
namespace MessengerAPI
{
	public class IMessengerContact
	{
		private MISTATUS status = MISTATUS.MISTATUS_OFFLINE;
		private string friendlyName;

		public IMessengerContact(string signinName, string friendlyName, string serviceId, string serviceName)
		{
			SigninName = signinName;
			this.friendlyName = friendlyName;
			ServiceId = serviceId;
			ServiceName = serviceName;
		}

		internal MessengerClass Owner { get; set; }

		public string SigninName { get; private set; }

		public string ServiceId { get; private set; }

		public string ServiceName { get; private set; }

		public bool Blocked { get; set; }

		public bool CanPage { get; set; }

		public bool IsSelf { get; set; }

		public string FriendlyName
		{
			get { return friendlyName; }
			set
			{
				string previous = friendlyName;
				friendlyName = value;
				if (Owner != null)
					Owner.ContactFriendlyNameChanged(this, previous);
			}
		}

		public MISTATUS Status
		{
			get { return status; }
			set
			{
				status = value;
				if (Owner != null)
					Owner.ContactStatusChanged(this);
			}
		}
	}
}
