using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSNMessenger
{
    /// <summary>
    /// The client's main dual interface: the members of MessengerClass, then the signed-in user's
    /// contact list, status and services. No file of this library gives its id or the DispIds of
    /// those three properties; it takes the id of the Messenger API's IMessenger3, and the
    /// properties take free ids after Page.
    /// </summary>
    [ComImport, Guid("D50C3386-0F89-48F8-B204-3604629DEE10"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMessenger3
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x505)]
        void ViewProfile([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x501), MethodImpl(MethodImplOptions.InternalCall)]
        object StartVoice([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x50f), MethodImpl(MethodImplOptions.InternalCall)]
        object InviteApp([MarshalAs(UnmanagedType.Struct), In] object vContact, [MarshalAs(UnmanagedType.BStr), In] string bstrAppID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x512)]
        void SendMail([MarshalAs(UnmanagedType.Struct), In] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x50d)]
        void OpenInbox();
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x50c), MethodImpl(MethodImplOptions.InternalCall)]
        object SendFile([MarshalAs(UnmanagedType.Struct), In] object vContact, [MarshalAs(UnmanagedType.BStr), In] string bstrFileName);
        [DispId(0x50b), MethodImpl(MethodImplOptions.InternalCall)]
        void Signout();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x511)]
        void Signin([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x506)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetContact([In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x507)]
        void OptionsPages([In] int hwndParent, [In, ComAliasName("MSNMessenger.MOPTIONPAGE")] MOPTIONPAGE MOPTIONPAGE);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x508)]
        void AddContact([In] int hwndParent, [MarshalAs(UnmanagedType.BStr), In] string bstrEMail);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x509)]
        void FindContact([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrFirstName, [MarshalAs(UnmanagedType.BStr), In] string bstrLastName, [Optional, MarshalAs(UnmanagedType.Struct), In] object vbstrCity, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vbstrState, [Optional, MarshalAs(UnmanagedType.Struct), In] object vbstrCountry);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x50a)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InstantMessage([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(0x514), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Phone([MarshalAs(UnmanagedType.Struct), In] object vContact, [ComAliasName("MSNMessenger.MPHONE_TYPE"), In] MPHONE_TYPE ePhoneNumber, [MarshalAs(UnmanagedType.BStr), In] string bstrNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x515)]
        void MediaWizard([In] int hwndParent);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x516)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Page([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x513)]
        void AutoSignin();
        [DispId(0x510), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_MyPhoneNumber([In, ComAliasName("MSNMessenger.MPHONE_TYPE")] MPHONE_TYPE PhoneType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51a), SpecialName]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_MyProperty([In, ComAliasName("MSNMessenger.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51a), SpecialName]
        void set_MyProperty([In, ComAliasName("MSNMessenger.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [MarshalAs(UnmanagedType.Struct), In] object pvPropVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51e)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object StartVideo([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x520)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateGroup([MarshalAs(UnmanagedType.BStr), In] string bstrName, [MarshalAs(UnmanagedType.Struct), In] object vService);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x522), SpecialName]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Property([ComAliasName("MSNMessenger.MMESSENGERPROPERTY"), In] MMESSENGERPROPERTY ePropType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x522), SpecialName]
        void set_Property([ComAliasName("MSNMessenger.MMESSENGERPROPERTY"), In] MMESSENGERPROPERTY ePropType, [MarshalAs(UnmanagedType.Struct), In] object pvPropVal);
        [DispId(0x517)]
        object MyContacts
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x517)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        [DispId(0x518), ComAliasName("MSNMessenger.MISTATUS")]
        MISTATUS MyStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x518)]
            [return: ComAliasName("MSNMessenger.MISTATUS")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x518)]
            [param: In, ComAliasName("MSNMessenger.MISTATUS")]
            set;
        }
        [DispId(0x519)]
        object Services
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x519)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
