namespace ESDK
{
	using System.Runtime.InteropServices;
	
	
	/// <summary>
	/// The control's events as .NET events. Subscribing through this interface goes to
	/// IESDKXEvents_EventProvider, which advises one sink helper per handler.
	/// </summary>
	[ComEventInterface(typeof(IESDKXEvents), typeof(IESDKXEvents_EventProvider))]
	[TypeLibType(((short)(16)))]
	[ComVisible(false)]
	public interface IESDKXEvents_Event
	{
		event IESDKXEvents_OnClientErrorEventHandler OnClientError;
		
		event IESDKXEvents_OnClientConnectProgressEventHandler OnClientConnectProgress;
		
		event IESDKXEvents_OnClientConnectedEventHandler OnClientConnected;
		
		event IESDKXEvents_OnClientDisconnectedEventHandler OnClientDisconnected;
		
		event IESDKXEvents_OnClientCertificateKeysEventHandler OnClientCertificateKeys;
		
		event IESDKXEvents_OnClientUIDEventHandler OnClientUID;
		
		event IESDKXEvents_OnClientLogonEventHandler OnClientLogon;
		
		event IESDKXEvents_OnClientChangePasswordEventHandler OnClientChangePassword;
		
		event IESDKXEvents_OnClientRegisterEventHandler OnClientRegister;
		
		event IESDKXEvents_OnClientQueryEventHandler OnClientQuery;
		
		event IESDKXEvents_OnServerMessageEventHandler OnServerMessage;
		
		event IESDKXEvents_OnStatusEventHandler OnStatus;
		
		event IESDKXEvents_OnMessageEventHandler OnMessage;
		
		event IESDKXEvents_OnMessageDeliveredEventHandler OnMessageDelivered;
		
		event IESDKXEvents_OnCommandEventHandler OnCommand;
		
		event IESDKXEvents_OnChatUserEventHandler OnChatUser;
		
		event IESDKXEvents_OnChatTextEventHandler OnChatText;
		
		event IESDKXEvents_OnChatShowEventHandler OnChatShow;
		
		event IESDKXEvents_OnChatRoomEventHandler OnChatRoom;
	}
}
