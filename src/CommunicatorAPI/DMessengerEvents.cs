/*
 * Declares the managed form of a COM dispatch-only event interface whose callbacks are named for
 * groups, contacts, IM windows, sign-in and sign-out, application shutdown, the user's own name,
 * status, phone and properties, and unread mail. InterfaceType 2 (InterfaceIsIDispatch) makes it
 * IDispatch-based, so each call from the COM source goes through IDispatch::Invoke and is matched
 * to a method by its DispId, not by where the method sits in the declaration. The Guid must equal
 * the interface's IID in the type library, or COM will not accept an implementing object as this
 * interface. Each interface method has a delegate below with the same parameters, so handler code
 * can be typed against a single callback. Most callbacks start with an int status code, followed
 * by IDispatch objects, BSTR strings, VARIANT values or aliased enums.
 */
namespace CommunicatorAPI
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    ///DMessengerEvents Interface
    ///</summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4112)))]
    [System.Runtime.InteropServices.GuidAttribute("C9A6A6B6-9BC1-43A5-B06B-E58874EEBC96")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface DMessengerEvents
    {
        
        /// <summary>
        /// DispId 1045 is the only thing the source uses to reach this callback, so it must keep
        /// the type library's value even if methods are reordered. PreserveSig keeps the void
        /// signature exactly as written, with no HRESULT translation, and InternalCall leaves the
        /// interface method without a managed body. hr follows COM status rules: 0 or any positive
        /// value means success, and a failing code has its high bit set, so it reads as a negative
        /// int (0x80004005 becomes -2147467259). pMGroup arrives as an object wrapping an IDispatch
        /// pointer and must be cast or late-bound before use.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1045)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnGroupAdded([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup);
        
        /// <summary>
        /// Same shape as OnGroupAdded but under DispId 1046. Check hr before treating the group as
        /// removed, because only a non-negative value means success under COM status rules. The
        /// group object comes through the same IDispatch marshaling as in the add callback.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1046)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnGroupRemoved([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup);
        
        /// <summary>
        /// Unlike the friendly-name callbacks, this one carries no string. Any name has to be
        /// obtained from pMGroup itself, which arrives as a late-bound IDispatch object. Routing
        /// uses DispId 1047.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1047)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnGroupNameChanged([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup);
        
        /// <summary>
        /// Takes two IDispatch objects, group first and contact second. Dispatch calls bind
        /// arguments by position and both parameters are typed object. Swapping them here or in the
        /// matching delegate would give a handler the contact as pMGroup, with no compile-time or
        /// marshaling error to catch it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1048)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactAddedToGroup([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);
        
        /// <summary>
        /// Mirrors OnContactAddedToGroup under DispId 1049, with the same group-then-contact order.
        /// hr again means success when zero or positive and failure when negative.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1049)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactRemovedFromGroup([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);
        
        /// <summary>
        /// The IM-window callbacks, DispIds 1041 to 1044, carry no status code. A handler therefore
        /// has nothing to check for failure and receives only the window, as an object over
        /// IDispatch.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1041)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnIMWindowCreated([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);
        
        /// <summary>
        /// Only the window object is passed, with no separate identifier. Any lookup of state kept
        /// for that window since OnIMWindowCreated has to go through the object itself.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1042)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnIMWindowDestroyed([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);
        
        /// <summary>
        /// Parameter order is contact first, window second, which is the reverse of the
        /// group-membership callbacks that put the group first. Both are typed object, so the
        /// compiler does not catch a mix-up.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1043)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnIMWindowContactAdded([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);
        
        /// <summary>
        /// Uses the same contact-then-window order as OnIMWindowContactAdded under DispId 1044, and
        /// likewise has no hr.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1044)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnIMWindowContactRemoved([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);
        
        /// <summary>
        /// Takes no arguments and returns nothing, so a handler learns only that the event fired.
        /// Like every other member, it is routed purely by its DispId, 1032.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1032)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnAppShutdown();
        
        /// <summary>
        /// The single hr argument is the only outcome signal for sign-in. A negative value means it
        /// failed, while 0 or a positive code such as 1 both mean success. Handlers should
        /// therefore branch on hr &lt; 0, not on hr == 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1024)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnSignin([System.Runtime.InteropServices.InAttribute()] int hr);
        
        /// <summary>
        /// Unlike OnSignin, this callback has no hr, so sign-out is reported with no status to
        /// inspect.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1025)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnSignout();
        
        /// <summary>
        /// pMContact arrives as a late-bound IDispatch object under DispId 1026. hr tells whether
        /// the list addition succeeded, and a negative value signals failure under COM status
        /// rules.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1026)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactListAdd([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);
        
        /// <summary>
        /// Same layout as OnContactListAdd under DispId 1027: the status code first, then the
        /// contact object. A negative hr means the removal failed.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1027)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactListRemove([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);
        
        /// <summary>
        /// The previous name arrives as a BSTR that the marshaler turns into a .NET string, and a
        /// null BSTR becomes null. Handlers that compare or print bstrPrevFriendlyName should
        /// therefore allow for null. No new name is passed in this call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1029)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnMyFriendlyNameChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPrevFriendlyName);
        
        /// <summary>
        /// mMyStatus arrives as the MISTATUS enum, and ComAliasName only records the type-library
        /// alias without changing marshaling. A C# enum can hold any value of its underlying type,
        /// so a status the enum does not name still arrives intact. A switch over it needs a
        /// default branch.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1031)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnMyStatusChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MISTATUS")] MISTATUS mMyStatus);
        
        /// <summary>
        /// Has no hr. PhoneType selects the phone kind, and bstrNumber carries the accompanying
        /// string. The string comes from a BSTR, so it is null when the source passes a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1038)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnMyPhoneChange([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// vPropVal is marshaled from a VARIANT (UnmanagedType.Struct), so its .NET type depends on
        /// what the source stored: VT_BSTR becomes string, VT_I4 becomes int, and VT_EMPTY becomes
        /// null. This signature does not fix which value type goes with which ePropType. Handlers
        /// should test the runtime type before casting.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1033)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnMyPropertyChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vPropVal);
        
        /// <summary>
        /// Adds the contact in front of the previous-name string seen in OnMyFriendlyNameChange.
        /// Argument order is hr, contact, previous name, and that BSTR may map to a null string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1028)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactFriendlyNameChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPrevFriendlyName);
        
        /// <summary>
        /// Has no hr, and its order is contact then status, unlike OnMyStatusChange, which leads
        /// with hr. mStatus is the same MISTATUS type and may hold values outside the enum's named
        /// members.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1030)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactStatusChange([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MISTATUS")] MISTATUS mStatus);
        
        /// <summary>
        /// Pairs a contact with the same property-type and VARIANT value as OnMyPropertyChange.
        /// vPropVal's runtime type follows whatever the source stored, so a boxed int, a string or
        /// null are all possible. The four arguments must stay in the order hr, contact, property
        /// type, value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1034)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactPropertyChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vPropVal);
        
        /// <summary>
        /// pBoolBlock is an in-only bool passed by value, so anything a handler assigns to it stays
        /// local. Only the ref flag of OnUnreadEmailChange travels back to the source.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1035)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactBlockChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] bool pBoolBlock);
        
        /// <summary>
        /// Same layout as OnContactBlockChange under DispId 1036: hr, contact, then an in-only bool
        /// that a handler cannot send back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1036)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactPagerChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] bool pBoolPage);
        
        /// <summary>
        /// Takes four arguments in the order hr, contact, phone type, number. It adds a leading hr
        /// and a contact to OnMyPhoneChange's pair, so the two callbacks cannot share a delegate
        /// type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1037)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnContactPhoneChange([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// This is the only member with a by-reference argument. pBoolfEnableDefault is marked In
        /// and Out, so the source's value is visible on entry and whatever the handler leaves in it
        /// is copied back when the call returns; leaving it untouched returns the incoming value.
        /// cUnreadEmail is a plain int with no range enforced here. mFolder is a MUAFOLDER value
        /// that may fall outside its named members.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(((int)(1039)))]
        [System.Runtime.CompilerServices.MethodImplAttribute(((System.Runtime.CompilerServices.MethodImplOptions)(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)))]
        void OnUnreadEmailChange([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MUAFOLDER")] MUAFOLDER mFolder, [System.Runtime.InteropServices.InAttribute()] int cUnreadEmail, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref bool pBoolfEnableDefault);
    }

    /// <summary>
    ///DMessengerEvents_OnSigninEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnSigninEventHandler([System.Runtime.InteropServices.InAttribute()] int hr);

    /// <summary>
    ///DMessengerEvents_OnSignoutEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnSignoutEventHandler();

    /// <summary>
    ///DMessengerEvents_OnAppShutdownEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnAppShutdownEventHandler();

    /// <summary>
    ///DMessengerEvents_OnContactListAddEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactListAddEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);

    /// <summary>
    ///DMessengerEvents_OnContactListRemoveEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactListRemoveEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);

    /// <summary>
    ///DMessengerEvents_OnMyFriendlyNameChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnMyFriendlyNameChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPrevFriendlyName);

    /// <summary>
    ///DMessengerEvents_OnMyStatusChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnMyStatusChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MISTATUS")] MISTATUS mMyStatus);

    /// <summary>
    ///DMessengerEvents_OnMyPhoneChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnMyPhoneChangeEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNumber);

    /// <summary>
    ///DMessengerEvents_OnMyPropertyChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnMyPropertyChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vPropVal);

    /// <summary>
    ///DMessengerEvents_OnContactFriendlyNameChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactFriendlyNameChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPrevFriendlyName);

    /// <summary>
    ///DMessengerEvents_OnContactStatusChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactStatusChangeEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MISTATUS")] MISTATUS mStatus);

    /// <summary>
    ///DMessengerEvents_OnContactPropertyChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactPropertyChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vPropVal);

    /// <summary>
    ///DMessengerEvents_OnContactBlockChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactBlockChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] bool pBoolBlock);

    /// <summary>
    ///DMessengerEvents_OnContactPagerChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactPagerChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] bool pBoolPage);

    /// <summary>
    ///DMessengerEvents_OnContactPhoneChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactPhoneChangeEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNumber);

    /// <summary>
    ///DMessengerEvents_OnUnreadEmailChangeEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnUnreadEmailChangeEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MUAFOLDER")] MUAFOLDER mFolder, [System.Runtime.InteropServices.InAttribute()] int cUnreadEmail, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref bool pBoolfEnableDefault);

    /// <summary>
    ///DMessengerEvents_OnGroupAddedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnGroupAddedEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup);

    /// <summary>
    ///DMessengerEvents_OnGroupRemovedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnGroupRemovedEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup);

    /// <summary>
    ///DMessengerEvents_OnGroupNameChangedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnGroupNameChangedEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup);

    /// <summary>
    ///DMessengerEvents_OnContactAddedToGroupEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactAddedToGroupEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);

    /// <summary>
    ///DMessengerEvents_OnContactRemovedFromGroupEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnContactRemovedFromGroupEventHandler([System.Runtime.InteropServices.InAttribute()] int hr, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMGroup, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pMContact);

    /// <summary>
    ///DMessengerEvents_OnIMWindowCreatedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnIMWindowCreatedEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);

    /// <summary>
    ///DMessengerEvents_OnIMWindowDestroyedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnIMWindowDestroyedEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);

    /// <summary>
    ///DMessengerEvents_OnIMWindowContactAddedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnIMWindowContactAddedEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);

    /// <summary>
    ///DMessengerEvents_OnIMWindowContactRemovedEventHandler Delegate
    ///</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void DMessengerEvents_OnIMWindowContactRemovedEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pIMWindow);
}
