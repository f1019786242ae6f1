namespace ESDK
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	
	public partial class ESDKXClass
	{
		public virtual extern event IESDKXEvents_OnClientErrorEventHandler OnClientError;
		
		public virtual extern event IESDKXEvents_OnClientConnectProgressEventHandler OnClientConnectProgress;
		
		public virtual extern event IESDKXEvents_OnClientConnectedEventHandler OnClientConnected;
		
		public virtual extern event IESDKXEvents_OnClientDisconnectedEventHandler OnClientDisconnected;
		
		public virtual extern event IESDKXEvents_OnClientCertificateKeysEventHandler OnClientCertificateKeys;
		
		public virtual extern event IESDKXEvents_OnClientUIDEventHandler OnClientUID;
		
		public virtual extern event IESDKXEvents_OnClientLogonEventHandler OnClientLogon;
		
		public virtual extern event IESDKXEvents_OnClientChangePasswordEventHandler OnClientChangePassword;
		
		public virtual extern event IESDKXEvents_OnClientRegisterEventHandler OnClientRegister;
		
		public virtual extern event IESDKXEvents_OnClientQueryEventHandler OnClientQuery;
		
		public virtual extern event IESDKXEvents_OnServerMessageEventHandler OnServerMessage;
		
		public virtual extern event IESDKXEvents_OnStatusEventHandler OnStatus;
		
		public virtual extern event IESDKXEvents_OnMessageEventHandler OnMessage;
		
		public virtual extern event IESDKXEvents_OnMessageDeliveredEventHandler OnMessageDelivered;
		
		public virtual extern event IESDKXEvents_OnCommandEventHandler OnCommand;
		
		public virtual extern event IESDKXEvents_OnChatUserEventHandler OnChatUser;
		
		public virtual extern event IESDKXEvents_OnChatTextEventHandler OnChatText;
		
		public virtual extern event IESDKXEvents_OnChatShowEventHandler OnChatShow;
		
		public virtual extern event IESDKXEvents_OnChatRoomEventHandler OnChatRoom;
	}
}
