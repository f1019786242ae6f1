using System.Runtime.InteropServices;

namespace MSNMessenger
{
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactFriendlyNameChangeEventHandler([In] int hr, [In, MarshalAs(UnmanagedType.IDispatch)] object pMContact, [In, MarshalAs(UnmanagedType.BStr)] string bstrPrevFriendlyName);
}
