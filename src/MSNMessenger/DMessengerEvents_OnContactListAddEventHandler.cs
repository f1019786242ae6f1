using System.Runtime.InteropServices;

namespace MSNMessenger
{
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactListAddEventHandler([In] int hr, [In, MarshalAs(UnmanagedType.IDispatch)] object pMContact);
}
