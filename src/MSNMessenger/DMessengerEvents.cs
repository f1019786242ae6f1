using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSNMessenger
{
    /// <summary>
    /// The client's event dispinterface, with the events the presence service handles. Calls
    /// arrive by DispId. Its id is not given by any file of this library; it takes the id of the
    /// Messenger API's DMessengerEvents.
    /// </summary>
    [ComImport, Guid("C9A6A6B6-9BC1-43A5-B06B-E58874EEBC96"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface DMessengerEvents
    {
        [DispId(1026), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnContactListAdd([In] int hr, [In, MarshalAs(UnmanagedType.IDispatch)] object pMContact);
        [DispId(1027), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnContactListRemove([In] int hr, [In, MarshalAs(UnmanagedType.IDispatch)] object pMContact);
        [DispId(1028), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnContactFriendlyNameChange([In] int hr, [In, MarshalAs(UnmanagedType.IDispatch)] object pMContact, [In, MarshalAs(UnmanagedType.BStr)] string bstrPrevFriendlyName);
        [DispId(1030), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnContactStatusChange([In, MarshalAs(UnmanagedType.IDispatch)] object pMContact, [In, ComAliasName("MSNMessenger.MISTATUS")] MISTATUS mStatus);
        [DispId(1031), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnMyStatusChange([In] int hr, [In, ComAliasName("MSNMessenger.MISTATUS")] MISTATUS mMyStatus);
    }
}
