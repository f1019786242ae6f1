using System.Runtime.InteropServices;

namespace MSNMessenger
{
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnMyStatusChangeEventHandler([In] int hr, [In, ComAliasName("MSNMessenger.MISTATUS")] MISTATUS mMyStatus);
}
