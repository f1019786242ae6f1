/*
 * Declares managed views of two COM interfaces so that .NET code can call an unmanaged messenger
 * object. Each method becomes a COM call whose arguments are marshaled as VARIANT, BSTR or plain
 * integers, and whose object results come back as IDispatch wrappers. IMessenger2 extends
 * IMessenger and first repeats every inherited member in the same order, so its leading vtable
 * slots match IMessenger before its own two members follow. Neither interface has a managed
 * implementation, so an instance has to come from a COM object cast to one of these types.
 */
namespace CommunicatorAPI
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// 4160 is TypeLibTypeFlags.FDispatchable (4096) plus FDual (64), which marks a dual interface.
    /// ComImport with this GUID makes a cast query the COM object for that interface ID. With no
    /// InterfaceTypeAttribute the interface is treated as dual, so calls go through vtable slots in
    /// declaration order rather than through DispIds. Reordering or inserting members shifts the
    /// slots and invokes the wrong native method, even when every DispId is kept.
    /// </summary>
    [TypeLibTypeAttribute(((short)(4160)))]
    [GuidAttribute("D50C3186-0F89-48F8-B204-3604629DEE10")]
    [ComImportAttribute()]
    public interface IMessenger
    {
        
        #region IMessenger Members
        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, so a string, a
        /// number or a COM object can be passed, and the COM object decides which it accepts.
        /// </summary>
        [DispIdAttribute(1285)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ViewProfile([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// DispIds do not follow declaration order (1281 comes after 1285), so only the order of
        /// declarations fixes the vtable. The IDispatch result arrives as a runtime callable
        /// wrapper, usable through dynamic or reflection.
        /// </summary>
        [DispIdAttribute(1281)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object StartVoice([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// A null bstrAppID marshals as a null BSTR, not an empty one.
        /// </summary>
        [DispIdAttribute(1295)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InviteApp([In()] [MarshalAs(UnmanagedType.Struct)] object vContact, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrAppID);
        
        /// <summary>
        /// The contact goes as a VARIANT, the same as for ViewProfile, and nothing is returned.
        /// </summary>
        [DispIdAttribute(1298)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendMail([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// Even with no parameters, this declaration occupies a vtable slot and must stay in place.
        /// </summary>
        [DispIdAttribute(1293)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OpenInbox();
        
        /// <summary>
        /// The file name string is converted to a BSTR for the call, and the result is an IDispatch
        /// wrapper.
        /// </summary>
        [DispIdAttribute(1292)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object SendFile([In()] [MarshalAs(UnmanagedType.Struct)] object vContact, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        
        /// <summary>
        /// Takes no arguments; its position between SendFile and Signin is part of the slot order.
        /// </summary>
        [DispIdAttribute(1291)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Signout();
        
        /// <summary>
        /// hwndParent is a plain 32-bit int passed by value, so a window handle held as IntPtr must
        /// be converted before the call. Both strings travel as BSTRs.
        /// </summary>
        [DispIdAttribute(1297)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Signin([In()] int hwndParent, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        
        /// <summary>
        /// Two BSTR inputs produce an IDispatch result, or null if the COM object returns a null
        /// pointer.
        /// </summary>
        [DispIdAttribute(1286)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetContact([In()] [MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        
        /// <summary>
        /// ComAliasName records the type library name of the enum. The value itself is passed as
        /// its underlying integer.
        /// </summary>
        [DispIdAttribute(1287)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OptionsPages([In()] int hwndParent, [In()] [ComAliasName("CommunicatorAPI.MOPTIONPAGE")] MOPTIONPAGE MOPTIONPAGE);
        
        /// <summary>
        /// The window handle is again an int, and the address string is passed as a BSTR.
        /// </summary>
        [DispIdAttribute(1288)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddContact([In()] int hwndParent, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrEMail);
        
        /// <summary>
        /// The three VARIANT parameters are marked Optional but have no default values, so C#
        /// callers still pass six arguments. Passing System.Reflection.Missing.Value marshals as
        /// the COM "parameter not found" VARIANT that signals an omitted argument.
        /// </summary>
        [DispIdAttribute(1289)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void FindContact([In()] int hwndParent, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrFirstName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrLastName, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object vbstrCity, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object vbstrState, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object vbstrCountry);
        
        /// <summary>
        /// Same shape as StartVoice: a VARIANT contact in, an IDispatch wrapper out.
        /// </summary>
        [DispIdAttribute(1290)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InstantMessage([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// The MPHONE_TYPE argument goes as its integer value, alongside a BSTR number.
        /// </summary>
        [DispIdAttribute(1300)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Phone([In()] [MarshalAs(UnmanagedType.Struct)] object vContact, [In()] [ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE ePhoneNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// Only a parent window handle is passed, as an int.
        /// </summary>
        [DispIdAttribute(1301)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MediaWizard([In()] int hwndParent);
        
        /// <summary>
        /// A VARIANT contact in and an IDispatch wrapper out, like InstantMessage.
        /// </summary>
        [DispIdAttribute(1302)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Page([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// A parameterless call whose slot sits between Page and get_MyPhoneNumber.
        /// </summary>
        [DispIdAttribute(1299)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AutoSignin();
        
        /// <summary>
        /// Declared as an ordinary method instead of a C# indexed property, so callers invoke
        /// get_MyPhoneNumber directly. The returned BSTR becomes a managed string.
        /// </summary>
        [DispIdAttribute(1296)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_MyPhoneNumber([In()] [ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType);
        
        /// <summary>
        /// get_MyProperty and set_MyProperty share DispId 1306 because they are the getter and
        /// setter of one COM property. The returned VARIANT becomes a managed object, for example a
        /// string, a boxed number or null for an empty VARIANT.
        /// </summary>
        [DispIdAttribute(1306)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_MyProperty([In()] [ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);
        
        /// <summary>
        /// The setter takes its value as a VARIANT. It must stay directly after the getter to keep
        /// the vtable order.
        /// </summary>
        [DispIdAttribute(1306)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_MyProperty([In()] [ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [In()] [MarshalAs(UnmanagedType.Struct)] object pvPropVal);
        #endregion
    }
    
    /// <summary>
    /// Same flags and ComImport handling as IMessenger, but under its own GUID. A managed ComImport
    /// interface does not inherit its base's vtable slots, so the inherited block repeats every
    /// IMessenger member in the same order. Removing that block would move StartVideo into the
    /// first slot. The redeclarations hide the base members, so calls through an IMessenger2
    /// reference bind to these.
    /// </summary>
    [TypeLibTypeAttribute(((short)(4160)))]
    [GuidAttribute("D50C3286-0F89-48F8-B204-3604629DEE10")]
    [ComImportAttribute()]
    public interface IMessenger2 : IMessenger
    {
        
        #region IMessenger2 Members
        
        #region IMessenger Inherited Methods
        // IMessenger::ViewProfile
        [DispIdAttribute(1285)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ViewProfile([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        // IMessenger::StartVoice
        [DispIdAttribute(1281)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object StartVoice([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        // IMessenger::InviteApp
        [DispIdAttribute(1295)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InviteApp([In()] [MarshalAs(UnmanagedType.Struct)] object vContact, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrAppID);
        
        // IMessenger::SendMail
        [DispIdAttribute(1298)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendMail([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        // IMessenger::OpenInbox
        [DispIdAttribute(1293)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OpenInbox();
        
        // IMessenger::SendFile
        [DispIdAttribute(1292)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object SendFile([In()] [MarshalAs(UnmanagedType.Struct)] object vContact, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        
        // IMessenger::Signout
        [DispIdAttribute(1291)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Signout();
        
        // IMessenger::Signin
        [DispIdAttribute(1297)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Signin([In()] int hwndParent, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        
        // IMessenger::GetContact
        [DispIdAttribute(1286)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetContact([In()] [MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        
        // IMessenger::OptionsPages
        [DispIdAttribute(1287)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OptionsPages([In()] int hwndParent, [In()] [ComAliasName("CommunicatorAPI.MOPTIONPAGE")] MOPTIONPAGE MOPTIONPAGE);
        
        // IMessenger::AddContact
        [DispIdAttribute(1288)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddContact([In()] int hwndParent, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrEMail);
        
        // IMessenger::FindContact
        [DispIdAttribute(1289)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void FindContact([In()] int hwndParent, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrFirstName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrLastName, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object vbstrCity, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object vbstrState, [In()] [Optional()] [MarshalAs(UnmanagedType.Struct)] object vbstrCountry);
        
        // IMessenger::InstantMessage
        [DispIdAttribute(1290)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InstantMessage([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        // IMessenger::Phone
        [DispIdAttribute(1300)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Phone([In()] [MarshalAs(UnmanagedType.Struct)] object vContact, [In()] [ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE ePhoneNumber, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrNumber);
        
        // IMessenger::MediaWizard
        [DispIdAttribute(1301)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MediaWizard([In()] int hwndParent);
        
        // IMessenger::Page
        [DispIdAttribute(1302)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Page([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        // IMessenger::AutoSignin
        [DispIdAttribute(1299)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AutoSignin();
        
        // IMessenger::get_MyPhoneNumber
        [DispIdAttribute(1296)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_MyPhoneNumber([In()] [ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType);
        
        // IMessenger::get_MyProperty
        [DispIdAttribute(1306)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_MyProperty([In()] [ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);
        
        // IMessenger::set_MyProperty
        [DispIdAttribute(1306)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_MyProperty([In()] [ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [In()] [MarshalAs(UnmanagedType.Struct)] object pvPropVal);
        #endregion

        /// <summary>
        /// StartVideo is the first slot after the repeated IMessenger members, so any new members
        /// belong after CreateGroup.
        /// </summary>
        [DispIdAttribute(1310)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object StartVideo([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// The group name goes as a BSTR and the service as a VARIANT, and the result returns as an
        /// IDispatch wrapper.
        /// </summary>
        [DispIdAttribute(1312)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateGroup([In()] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In()] [MarshalAs(UnmanagedType.Struct)] object vService);
        #endregion
    }
}
