// Stand-in for MessengerAPI.IMessengerService (Windows Messenger automation): one service (.NET
// Messenger Service, Exchange, SIP) and the local user's sign-in on it.
namespace MessengerAPI
{
	public class IMessengerService
	{
		public IMessengerService(string serviceId, string serviceName, string mySigninName, string myFriendlyName)
		{
			ServiceId = serviceId;
			ServiceName = serviceName;
			MySigninName = mySigninName;
			MyFriendlyName = myFriendlyName;
			MyStatus = MISTATUS.MISTATUS_OFFLINE;
		}

		public string ServiceId { get; private set; }

		public string ServiceName { get; private set; }

		public string MySigninName { get; private set; }

		public string MyFriendlyName { get; private set; }

		public MISTATUS MyStatus { get; set; }
	}
}
