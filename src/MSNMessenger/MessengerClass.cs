/*
 * Binds C# to the COM messenger object. Creating a MessengerClass with new asks COM for the class
 * whose CLSID is the Guid below, and each method is an extern call forwarded to that object by
 * DispId. ComSourceInterfaces names DMessengerEvents as the event source, and its string ends with
 * the null characters that attribute's format uses. The methods act on a contact, sign in and out,
 * open dialogs, and read or write the user's phone numbers and properties. Several return a bare
 * IDispatch object. ClassInterfaceType.None means no extra class interface is produced, so members
 * are reached through this class or the interfaces it lists.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace MSNMessenger
{
    [ComImport, ComSourceInterfaces("MSNMessenger.DMessengerEvents\0\0"), Guid("F81CD990-910B-4BBF-9CB3-6A77F3D697B3"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FAppObject | TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FPreDeclId)]
    public partial class MessengerClass : IMessenger3, Messenger, DMessengerEvents_Event
    {
        /// <summary>
        /// vContact travels as a VARIANT, so any value that marshals to one can be passed. Which
        /// values are accepted is decided on the COM side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x505)]
        public virtual extern void ViewProfile([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        /// <summary>
        /// The result is typed only as object. Casting it to a COM interface performs a
        /// QueryInterface, which throws InvalidCastException if the object lacks that interface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x501), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object StartVoice([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        /// <summary>
        /// bstrAppID is passed as a BSTR alongside the VARIANT contact.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x50f), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object InviteApp([MarshalAs(UnmanagedType.Struct), In] object vContact, [MarshalAs(UnmanagedType.BStr), In] string bstrAppID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x512)]
        public virtual extern void SendMail([MarshalAs(UnmanagedType.Struct), In] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x50d)]
        public virtual extern void OpenInbox();
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x50c), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object SendFile([MarshalAs(UnmanagedType.Struct), In] object vContact, [MarshalAs(UnmanagedType.BStr), In] string bstrFileName);
        [DispId(0x50b), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Signout();
        /// <summary>
        /// hwndParent takes a window handle as a 32-bit int. The sign-in name and password cross as
        /// BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x511)]
        public virtual extern void Signin([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        /// <summary>
        /// Looks up a contact by two string keys, sign-in name and service id, and returns it as an
        /// IDispatch object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x506)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetContact([In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        /// <summary>
        /// The parameter has the same name as its enum type. Callers pass a member such as
        /// MOPTIONPAGE.MOPT_PRIVACY_PAGE, which crosses as the integer 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x507)]
        public virtual extern void OptionsPages([In] int hwndParent, [In, ComAliasName("MSNMessenger.MOPTIONPAGE")] MOPTIONPAGE MOPTIONPAGE);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x508)]
        public virtual extern void AddContact([In] int hwndParent, [MarshalAs(UnmanagedType.BStr), In] string bstrEMail);
        /// <summary>
        /// City, state and country are optional VARIANTs. When a C# caller omits one, the compiler
        /// passes Type.Missing, which reaches COM as an argument marked not supplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x509)]
        public virtual extern void FindContact([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrFirstName, [MarshalAs(UnmanagedType.BStr), In] string bstrLastName, [Optional, MarshalAs(UnmanagedType.Struct), In] object vbstrCity, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vbstrState, [Optional, MarshalAs(UnmanagedType.Struct), In] object vbstrCountry);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x50a)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object InstantMessage([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        /// <summary>
        /// ePhoneNumber selects the number kind, for example MPHONE_TYPE_MOBILE with value 2, while
        /// bstrNumber carries the number text itself.
        /// </summary>
        [DispId(0x514), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Phone([MarshalAs(UnmanagedType.Struct), In] object vContact, [ComAliasName("MSNMessenger.MPHONE_TYPE"), In] MPHONE_TYPE ePhoneNumber, [MarshalAs(UnmanagedType.BStr), In] string bstrNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x515)]
        public virtual extern void MediaWizard([In] int hwndParent);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x516)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Page([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x513)]
        public virtual extern void AutoSignin();
        /// <summary>
        /// C# cannot declare a named indexed property, so this SpecialName accessor is called as a
        /// plain method. For example, get_MyPhoneNumber(MPHONE_TYPE.MPHONE_TYPE_WORK) passes the
        /// key 1.
        /// </summary>
        [DispId(0x510), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_MyPhoneNumber([In, ComAliasName("MSNMessenger.MPHONE_TYPE")] MPHONE_TYPE PhoneType);
        /// <summary>
        /// This getter and set_MyProperty below share DispId 0x51a as the two accessors of one COM
        /// property keyed by MCONTACTPROPERTY. Values cross as VARIANTs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51a), SpecialName]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_MyProperty([In, ComAliasName("MSNMessenger.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51a), SpecialName]
        public virtual extern void set_MyProperty([In, ComAliasName("MSNMessenger.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [MarshalAs(UnmanagedType.Struct), In] object pvPropVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51e)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object StartVideo([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        /// <summary>
        /// vService is a VARIANT as well, and the result comes back as an IDispatch object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x520)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object CreateGroup([MarshalAs(UnmanagedType.BStr), In] string bstrName, [MarshalAs(UnmanagedType.Struct), In] object vService);
        /// <summary>
        /// Paired with set_Property through DispId 0x522 and keyed by MMESSENGERPROPERTY, for
        /// example MMESSENGERPROP_PLCID with value 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x522), SpecialName]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_Property([ComAliasName("MSNMessenger.MMESSENGERPROPERTY"), In] MMESSENGERPROPERTY ePropType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x522), SpecialName]
        public virtual extern void set_Property([ComAliasName("MSNMessenger.MMESSENGERPROPERTY"), In] MMESSENGERPROPERTY ePropType, [MarshalAs(UnmanagedType.Struct), In] object pvPropVal);
    }
}
