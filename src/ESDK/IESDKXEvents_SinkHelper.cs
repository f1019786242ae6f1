namespace ESDK
{
    /// <summary>
    /// The Sink Helper exposes the connections (connection point callbacks).
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IESDKXEvents_SinkHelper : IESDKXEvents {
        /// <summary>
        /// Stores the connection point cookie.
        /// 
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Contains the delegate for the 'OnClientError' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientErrorEventHandler m_OnClientErrorDelegate;
        
        /// <summary>
        /// The 'OnClientError' event method.
        /// 
        /// </summary>
        public void OnClientError(string Msg) {
            // An unset delegate means the notification is dropped without any error. This check is
            // what lets a host subscribe to only the events it cares about.
            if ((this.m_OnClientErrorDelegate != null)) {
                // Whatever the handler throws is not caught here, so the exception travels back
                // through interop to the COM component that raised the event.
                this.m_OnClientErrorDelegate(Msg);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientConnectProgress' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientConnectProgressEventHandler m_OnClientConnectProgressDelegate;
        
        /// <summary>
        /// The 'OnClientConnectProgress' event method.
        /// 
        /// </summary>
        public void OnClientConnectProgress(string Msg) {
            if ((this.m_OnClientConnectProgressDelegate != null)) {
                this.m_OnClientConnectProgressDelegate(Msg);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientConnected' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientConnectedEventHandler m_OnClientConnectedDelegate;
        
        /// <summary>
        /// The 'OnClientConnected' event method.
        /// 
        /// </summary>
        public void OnClientConnected() {
            // This event carries no arguments. Attaching a handler is the only way for the host to
            // learn of it.
            if ((this.m_OnClientConnectedDelegate != null)) {
                this.m_OnClientConnectedDelegate();
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientDisconnected' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientDisconnectedEventHandler m_OnClientDisconnectedDelegate;
        
        /// <summary>
        /// The 'OnClientDisconnected' event method.
        /// 
        /// </summary>
        public void OnClientDisconnected() {
            if ((this.m_OnClientDisconnectedDelegate != null)) {
                this.m_OnClientDisconnectedDelegate();
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientCertificateKeys' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientCertificateKeysEventHandler m_OnClientCertificateKeysDelegate;
        
        /// <summary>
        /// The 'OnClientCertificateKeys' event method.
        /// 
        /// </summary>
        public void OnClientCertificateKeys(ref bool CreateKeys, ref string PublicKey, ref string PrivateKey) {
            // The three ref parameters are handed to the handler by reference, so any value it
            // writes replaces what the COM caller passed in. When no handler is attached,
            // CreateKeys, PublicKey and PrivateKey return to the caller exactly as they arrived.
            if ((this.m_OnClientCertificateKeysDelegate != null)) {
                // If this delegate holds several handlers, they run in order and each sees the
                // values left by the one before it. Only the values left by the last handler reach
                // the COM caller.
                this.m_OnClientCertificateKeysDelegate(ref CreateKeys, ref PublicKey, ref PrivateKey);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientUID' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientUIDEventHandler m_OnClientUIDDelegate;
        
        /// <summary>
        /// The 'OnClientUID' event method.
        /// 
        /// </summary>
        public void OnClientUID(string UID) {
            if ((this.m_OnClientUIDDelegate != null)) {
                this.m_OnClientUIDDelegate(UID);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientLogon' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientLogonEventHandler m_OnClientLogonDelegate;
        
        /// <summary>
        /// The 'OnClientLogon' event method.
        /// 
        /// </summary>
        public void OnClientLogon(ref string Account, ref string Password, ref bool Abort) {
            // The same by-reference rule applies here: Account, Password and Abort go back to the
            // COM caller carrying whatever the handler set. Without a handler they are returned
            // unchanged.
            if ((this.m_OnClientLogonDelegate != null)) {
                // The handler must assign any out-going value before it returns. Anything set
                // after this call completes is never seen by the COM caller.
                this.m_OnClientLogonDelegate(ref Account, ref Password, ref Abort);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientChangePassword' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientChangePasswordEventHandler m_OnClientChangePasswordDelegate;
        
        /// <summary>
        /// The 'OnClientChangePassword' event method.
        /// 
        /// </summary>
        public void OnClientChangePassword(string Password) {
            if ((this.m_OnClientChangePasswordDelegate != null)) {
                this.m_OnClientChangePasswordDelegate(Password);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientRegister' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientRegisterEventHandler m_OnClientRegisterDelegate;
        
        /// <summary>
        /// The 'OnClientRegister' event method.
        /// 
        /// </summary>
        public void OnClientRegister(string Account, bool Registered) {
            // Registered is passed by value, so the handler can read the flag but cannot send a changed
            // flag back.
            if ((this.m_OnClientRegisterDelegate != null)) {
                this.m_OnClientRegisterDelegate(Account, Registered);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnClientQuery' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnClientQueryEventHandler m_OnClientQueryDelegate;
        
        /// <summary>
        /// The 'OnClientQuery' event method.
        /// 
        /// </summary>
        public void OnClientQuery(int Count) {
            if ((this.m_OnClientQueryDelegate != null)) {
                this.m_OnClientQueryDelegate(Count);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnServerMessage' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnServerMessageEventHandler m_OnServerMessageDelegate;
        
        /// <summary>
        /// The 'OnServerMessage' event method.
        /// 
        /// </summary>
        public void OnServerMessage(string Msg) {
            if ((this.m_OnServerMessageDelegate != null)) {
                this.m_OnServerMessageDelegate(Msg);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnStatus' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnStatusEventHandler m_OnStatusDelegate;
        
        /// <summary>
        /// The 'OnStatus' event method.
        /// 
        /// </summary>
        public void OnStatus(string UID) {
            if ((this.m_OnStatusDelegate != null)) {
                this.m_OnStatusDelegate(UID);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnMessage' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnMessageEventHandler m_OnMessageDelegate;
        
        /// <summary>
        /// The 'OnMessage' event method.
        /// 
        /// </summary>
        public void OnMessage(string MID, ref int Delivered) {
            // Only Delivered is passed by reference, so only Delivered goes back to the COM caller.
            // Changes the handler makes to MID stay on the managed side.
            if ((this.m_OnMessageDelegate != null)) {
                // With no handler attached, Delivered returns holding the value the caller supplied.
                this.m_OnMessageDelegate(MID, ref Delivered);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnMessageDelivered' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnMessageDeliveredEventHandler m_OnMessageDeliveredDelegate;
        
        /// <summary>
        /// The 'OnMessageDelivered' event method.
        /// 
        /// </summary>
        public void OnMessageDelivered(string MID, string UID, string Identity, int Delivered, double Received) {
            // All five values are passed by value. Nothing the handler does to them is returned to
            // the COM caller.
            if ((this.m_OnMessageDeliveredDelegate != null)) {
                this.m_OnMessageDeliveredDelegate(MID, UID, Identity, Delivered, Received);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnCommand' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnCommandEventHandler m_OnCommandDelegate;
        
        /// <summary>
        /// The 'OnCommand' event method.
        /// 
        /// </summary>
        public void OnCommand(string RID) {
            if ((this.m_OnCommandDelegate != null)) {
                this.m_OnCommandDelegate(RID);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnChatUser' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnChatUserEventHandler m_OnChatUserDelegate;
        
        /// <summary>
        /// The 'OnChatUser' event method.
        /// 
        /// </summary>
        public void OnChatUser(string HID, string UID) {
            if ((this.m_OnChatUserDelegate != null)) {
                this.m_OnChatUserDelegate(HID, UID);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnChatText' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnChatTextEventHandler m_OnChatTextDelegate;
        
        /// <summary>
        /// The 'OnChatText' event method.
        /// 
        /// </summary>
        public void OnChatText(string HID, string UID, string Identity, string Text, double Logged) {
            // Every argument is passed by value, so this notification is one-way and the handler
            // cannot change anything on the caller's side.
            if ((this.m_OnChatTextDelegate != null)) {
                this.m_OnChatTextDelegate(HID, UID, Identity, Text, Logged);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnChatShow' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnChatShowEventHandler m_OnChatShowDelegate;
        
        /// <summary>
        /// The 'OnChatShow' event method.
        /// 
        /// </summary>
        public void OnChatShow(string HID) {
            if ((this.m_OnChatShowDelegate != null)) {
                this.m_OnChatShowDelegate(HID);
            }
            return;
        }
        /// <summary>
        /// Contains the delegate for the 'OnChatRoom' connection point event.
        /// 
        /// </summary>
        public ESDK.IESDKXEvents_OnChatRoomEventHandler m_OnChatRoomDelegate;
        
        /// <summary>
        /// The 'OnChatRoom' event method.
        /// 
        /// </summary>
        public void OnChatRoom(string HID) {
            if ((this.m_OnChatRoomDelegate != null)) {
                this.m_OnChatRoomDelegate(HID);
            }
            return;
        }
        /// <summary>
        /// Being internal, this constructor can only be called from within this assembly. Callers
        /// outside it get instances already built and then fill in the public delegate fields
        /// directly.
        /// </summary>
        internal IESDKXEvents_SinkHelper() {
            // A cookie of 0 marks a sink that has not yet been connected to a connection point.
            // The value stored here later is the cookie that connection returns.
            this.m_dwCookie = 0;
            // Every delegate starts out null, so each event is ignored until a handler is assigned
            // to its field.
            this.m_OnClientErrorDelegate = null;
            this.m_OnClientConnectProgressDelegate = null;
            this.m_OnClientConnectedDelegate = null;
            this.m_OnClientDisconnectedDelegate = null;
            this.m_OnClientCertificateKeysDelegate = null;
            this.m_OnClientUIDDelegate = null;
            this.m_OnClientLogonDelegate = null;
            this.m_OnClientChangePasswordDelegate = null;
            this.m_OnClientRegisterDelegate = null;
            this.m_OnClientQueryDelegate = null;
            this.m_OnServerMessageDelegate = null;
            this.m_OnStatusDelegate = null;
            this.m_OnMessageDelegate = null;
            this.m_OnMessageDeliveredDelegate = null;
            this.m_OnCommandDelegate = null;
            this.m_OnChatUserDelegate = null;
            this.m_OnChatTextDelegate = null;
            this.m_OnChatShowDelegate = null;
            this.m_OnChatRoomDelegate = null;
        }
    }
}
