/*
 * Implements the ESDK SDK's IESDKXEvents callback interface and hands most callbacks to the owning
 * WiredRedService's handler methods, passing ref arguments through so the service can change them.
 * Server messages are only logged, and the chat, certificate-key, query and delivery callbacks do
 * nothing.
 */
namespace SyriFen.Presence.WiredRedService
{
	internal class WREventSinks : ESDK.IESDKXEvents
	{
		/// <summary>
		/// Set once by the constructor; every forwarding callback calls through it.
		/// </summary>
		private readonly WiredRedService m_wrs;

		internal WREventSinks(WiredRedService wrs)
		{
			m_wrs = wrs;
		}

		public void OnChatText(string HID, string UID, string Identity, string Text, double Logged)
		{
		}

		public void OnChatRoom(string HID)
		{
		}

		public void OnChatShow(string HID)
		{
		}

		public void OnCommand(string RID)
		{
			m_wrs.m_eventSinks_OnCommandEvent(RID);
		}

		public void OnClientUID(string UID)
		{
			m_wrs.m_eventSinks_OnClientUIDEvent(UID);
		}

		public void OnClientRegister(string Account, bool Registered)
		{
			m_wrs.m_eventSinks_OnClientRegisterEvent(Account, Registered);
		}

		/// <summary>
		/// Left empty, so CreateKeys, PublicKey and PrivateKey go back to the SDK unchanged.
		/// </summary>
		public void OnClientCertificateKeys(ref bool CreateKeys, ref string PublicKey, ref string PrivateKey)
		{
		}

		/// <summary>
		/// Passed by ref so the service's handler can supply credentials or set Abort, and the SDK
		/// sees those values.
		/// </summary>
		public void OnClientLogon(ref string Account, ref string Password, ref bool Abort)
		{
			m_wrs.m_eventSinks_OnClientLogonEvent(ref Account, ref Password, ref Abort);
		}

		public void OnChatUser(string HID, string UID)
		{
		}

		/// <summary>
		/// Whatever the service writes to Delivered is what the SDK gets back.
		/// </summary>
		public void OnMessage(string MID, ref int Delivered)
		{
			m_wrs.m_eventSinks_OnMessage(MID, ref Delivered);
		}

		public void OnServerMessage(string Msg)
		{
			SyriFen.Application.Log.LogMsg("WiredRedService", "Server Message: " + Msg);
		}

		public void OnClientChangePassword(string Password)
		{
			m_wrs.m_eventSinks_OnClientChangePasswordEvent(Password);
		}

		public void OnClientDisconnected()
		{
			m_wrs.m_eventSinks_OnClientDisconnectedEvent();
		}

		public void OnClientConnected()
		{
			m_wrs.m_eventSinks_OnClientConnectedEvent();
		}

		public void OnStatus(string UID)
		{
			m_wrs.m_eventSinks_OnStatusEvent(UID);
		}

		public void OnClientConnectProgress(string Msg)
		{
			m_wrs.m_eventSinks_OnClientConnectProgressEvent(Msg);
		}

		public void OnClientQuery(int Count)
		{
		}

		public void OnClientError(string Msg)
		{
			m_wrs.m_eventSinks_OnClientErrorEvent(Msg);
		}

		public void OnMessageDelivered(string MID, string UID, string Identity, int Delivered, double Received)
		{
		}
	}
}
