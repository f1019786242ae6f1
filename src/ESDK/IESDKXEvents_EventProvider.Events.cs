namespace ESDK
{
    /// <summary>
    /// The events of IESDKXEvents_Event, each passing its handler to the add_ and remove_ method
    /// of the same name.
    /// </summary>
    internal sealed partial class IESDKXEvents_EventProvider
    {
        event IESDKXEvents_OnClientErrorEventHandler IESDKXEvents_Event.OnClientError
        {
            add { this.add_OnClientError(value); }
            remove { this.remove_OnClientError(value); }
        }
        event IESDKXEvents_OnClientConnectProgressEventHandler IESDKXEvents_Event.OnClientConnectProgress
        {
            add { this.add_OnClientConnectProgress(value); }
            remove { this.remove_OnClientConnectProgress(value); }
        }
        event IESDKXEvents_OnClientConnectedEventHandler IESDKXEvents_Event.OnClientConnected
        {
            add { this.add_OnClientConnected(value); }
            remove { this.remove_OnClientConnected(value); }
        }
        event IESDKXEvents_OnClientDisconnectedEventHandler IESDKXEvents_Event.OnClientDisconnected
        {
            add { this.add_OnClientDisconnected(value); }
            remove { this.remove_OnClientDisconnected(value); }
        }
        event IESDKXEvents_OnClientCertificateKeysEventHandler IESDKXEvents_Event.OnClientCertificateKeys
        {
            add { this.add_OnClientCertificateKeys(value); }
            remove { this.remove_OnClientCertificateKeys(value); }
        }
        event IESDKXEvents_OnClientUIDEventHandler IESDKXEvents_Event.OnClientUID
        {
            add { this.add_OnClientUID(value); }
            remove { this.remove_OnClientUID(value); }
        }
        event IESDKXEvents_OnClientLogonEventHandler IESDKXEvents_Event.OnClientLogon
        {
            add { this.add_OnClientLogon(value); }
            remove { this.remove_OnClientLogon(value); }
        }
        event IESDKXEvents_OnClientChangePasswordEventHandler IESDKXEvents_Event.OnClientChangePassword
        {
            add { this.add_OnClientChangePassword(value); }
            remove { this.remove_OnClientChangePassword(value); }
        }
        event IESDKXEvents_OnClientRegisterEventHandler IESDKXEvents_Event.OnClientRegister
        {
            add { this.add_OnClientRegister(value); }
            remove { this.remove_OnClientRegister(value); }
        }
        event IESDKXEvents_OnClientQueryEventHandler IESDKXEvents_Event.OnClientQuery
        {
            add { this.add_OnClientQuery(value); }
            remove { this.remove_OnClientQuery(value); }
        }
        event IESDKXEvents_OnServerMessageEventHandler IESDKXEvents_Event.OnServerMessage
        {
            add { this.add_OnServerMessage(value); }
            remove { this.remove_OnServerMessage(value); }
        }
        event IESDKXEvents_OnStatusEventHandler IESDKXEvents_Event.OnStatus
        {
            add { this.add_OnStatus(value); }
            remove { this.remove_OnStatus(value); }
        }
        event IESDKXEvents_OnMessageEventHandler IESDKXEvents_Event.OnMessage
        {
            add { this.add_OnMessage(value); }
            remove { this.remove_OnMessage(value); }
        }
        event IESDKXEvents_OnMessageDeliveredEventHandler IESDKXEvents_Event.OnMessageDelivered
        {
            add { this.add_OnMessageDelivered(value); }
            remove { this.remove_OnMessageDelivered(value); }
        }
        event IESDKXEvents_OnCommandEventHandler IESDKXEvents_Event.OnCommand
        {
            add { this.add_OnCommand(value); }
            remove { this.remove_OnCommand(value); }
        }
        event IESDKXEvents_OnChatUserEventHandler IESDKXEvents_Event.OnChatUser
        {
            add { this.add_OnChatUser(value); }
            remove { this.remove_OnChatUser(value); }
        }
        event IESDKXEvents_OnChatTextEventHandler IESDKXEvents_Event.OnChatText
        {
            add { this.add_OnChatText(value); }
            remove { this.remove_OnChatText(value); }
        }
        event IESDKXEvents_OnChatShowEventHandler IESDKXEvents_Event.OnChatShow
        {
            add { this.add_OnChatShow(value); }
            remove { this.remove_OnChatShow(value); }
        }
        event IESDKXEvents_OnChatRoomEventHandler IESDKXEvents_Event.OnChatRoom
        {
            add { this.add_OnChatRoom(value); }
            remove { this.remove_OnChatRoom(value); }
        }
    }
}
