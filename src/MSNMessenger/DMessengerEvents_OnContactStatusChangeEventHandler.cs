using System.Runtime.InteropServices;

namespace MSNMessenger
{
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactStatusChangeEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object pMContact, [In, ComAliasName("MSNMessenger.MISTATUS")] MISTATUS mStatus);
}
