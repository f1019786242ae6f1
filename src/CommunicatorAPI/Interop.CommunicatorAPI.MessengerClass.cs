/*
 * Declares the .NET view of a COM messenger API: enums of option values and HRESULT codes, a
 * struct laid out for native marshalling, and MessengerClass. MessengerClass is marked ComImport,
 * and its members are extern InternalCall with no managed body, so the runtime forwards each call
 * to the underlying COM object. Contacts, services and property values cross as VARIANT-marshalled
 * objects, and text crosses as BSTRs. Results come back as IDispatch-wrapped objects, VARIANTs or
 * strings. A failing HRESULT from any member surfaces as a COMException whose ErrorCode can be
 * matched against MSGRConstants, and events are bound through the DMessengerEvents source
 * interface named on the class.
 */
namespace CommunicatorAPI
{
    
    
    #pragma warning disable 1591
    
    /// <summary>
    /// Values of these enums cross the COM boundary as plain integers, so each member must keep
    /// exactly the number it has here. Here the -1 member lies below the 0-based values of the
    /// others.
    /// </summary>
    public enum MWINDOWPROPERTY
    {
        
        MWINDOWPROP_INVALID_PROPERTY = -1,
        
        MWINDOWPROP_VIEW_SIDEBAR = 0,
        
        MWINDOWPROP_VIEW_TOOLBAR = 1,
    }
    
    /// <summary>
    /// Two-value selector numbered from 0; only the integer reaches the COM side, so renumbering
    /// would change its meaning there.
    /// </summary>
    public enum MUAFOLDER
    {
        
        MUAFOLDER_INBOX = 0,
        
        MUAFOLDER_ALL_OTHER_FOLDERS = 1,
    }
    
    /// <summary>
    /// Same pattern as MUAFOLDER: 0 and 1 are the integers the COM side receives.
    /// </summary>
    public enum MUASORT
    {
        
        MUASORT_GROUPS = 0,
        
        MUASORT_ONOFFLINE = 1,
    }
    
    /// <summary>
    /// HRESULT codes reported by the messenger object. Under the COM convention a negative HRESULT
    /// is a failure and zero or positive is success, so the E_ members are negative and the S_
    /// members positive. The E_ block rises in steps of one, from -2130705663 here up to
    /// -2130705578 for MSGR_E_POLICY_RESTRICTED, 86 codes in all.
    /// </summary>
    public enum MSGRConstants
    {
        
        /// <summary>
        /// Example match: catch (COMException ex) when (ex.ErrorCode ==
        /// (int)MSGRConstants.MSGR_E_CONNECT) picks this failure out of a member call. The cast is
        /// needed because ErrorCode is an int.
        /// </summary>
        MSGR_E_CONNECT = -2130705663,
        
        MSGR_E_INVALID_SERVER_NAME = -2130705662,
        
        MSGR_E_INVALID_PASSWORD = -2130705661,
        
        MSGR_E_ALREADY_LOGGED_ON = -2130705660,
        
        MSGR_E_SERVER_VERSION = -2130705659,
        
        MSGR_E_LOGON_TIMEOUT = -2130705658,
        
        MSGR_E_LIST_FULL = -2130705657,
        
        MSGR_E_AI_REJECT = -2130705656,
        
        MSGR_E_AI_REJECT_NOT_INST = -2130705655,
        
        MSGR_E_USER_NOT_FOUND = -2130705654,
        
        MSGR_E_ALREADY_IN_LIST = -2130705653,
        
        MSGR_E_DISCONNECTED = -2130705652,
        
        MSGR_E_UNEXPECTED = -2130705651,
        
        MSGR_E_SERVER_TOO_BUSY = -2130705650,
        
        MSGR_E_INVALID_AUTH_PACKAGES = -2130705649,
        
        MSGR_E_NEWER_CLIENT_AVAILABLE = -2130705648,
        
        MSGR_E_AI_TIMEOUT = -2130705647,
        
        MSGR_E_CANCEL = -2130705646,
        
        MSGR_E_TOO_MANY_MATCHES = -2130705645,
        
        MSGR_E_SERVER_UNAVAILABLE = -2130705644,
        
        MSGR_E_LOGON_UI_ACTIVE = -2130705643,
        
        MSGR_E_OPTION_UI_ACTIVE = -2130705642,
        
        MSGR_E_CONTACT_UI_ACTIVE = -2130705641,
        
        MSGR_E_PRIMARY_SERVICE_NOT_LOGGED_ON = -2130705640,
        
        MSGR_E_LOGGED_ON = -2130705639,
        
        MSGR_E_CONNECT_PROXY = -2130705638,
        
        MSGR_E_PROXY_AUTH = -2130705637,
        
        MSGR_E_PROXY_AUTH_TYPE = -2130705636,
        
        MSGR_E_INVALID_PROXY_NAME = -2130705635,
        
        MSGR_E_NOT_LOGGED_ON = -2130705634,
        
        MSGR_E_POPUP_UI_ACTIVE = -2130705633,
        
        MSGR_E_NOT_PRIMARY_SERVICE = -2130705632,
        
        MSGR_E_TOO_MANY_SESSIONS = -2130705631,
        
        MSGR_E_TOO_MANY_MESSAGES = -2130705630,
        
        MSGR_E_REMOTE_LOGIN = -2130705629,
        
        MSGR_E_INVALID_FRIENDLY_NAME = -2130705628,
        
        MSGR_E_SESSION_FULL = -2130705627,
        
        MSGR_E_NOT_ALLOWING_NEW_USERS = -2130705626,
        
        MSGR_E_INVALID_DOMAIN = -2130705625,
        
        MSGR_E_TCP_ERROR = -2130705624,
        
        MSGR_E_SESSION_TIMEOUT = -2130705623,
        
        MSGR_E_MULTIPOINT_SESSION_BEGIN_TIMEOUT = -2130705622,
        
        MSGR_E_MULTIPOINT_SESSION_END_TIMEOUT = -2130705621,
        
        MSGR_E_REVERSE_LIST_FULL = -2130705620,
        
        MSGR_E_SERVER_ERROR = -2130705619,
        
        MSGR_E_SYSTEM_CONFIG = -2130705618,
        
        MSGR_E_NO_DIRECTORY = -2130705617,
        
        MSGR_E_RETRY_SET = -2130705616,
        
        MSGR_E_CHILD_WITHOUT_CONSENT = -2130705615,
        
        MSGR_E_USER_CANCELLED = -2130705614,
        
        MSGR_E_CANCEL_BEFORE_CONNECT = -2130705613,
        
        MSGR_E_VOICE_IM_TIMEOUT = -2130705612,
        
        MSGR_E_NOT_ACCEPTING_PAGES = -2130705611,
        
        MSGR_E_EMAIL_PASSPORT_NOT_VALIDATED = -2130705610,
        
        MSGR_E_AUDIO_UI_ACTIVE = -2130705609,
        
        MSGR_E_NO_HARDWARE = -2130705608,
        
        MSGR_E_PAGING_UNAVAILABLE = -2130705607,
        
        MSGR_E_PHONE_INVALID_NUMBER = -2130705606,
        
        MSGR_E_PHONE_NO_FUNDS = -2130705605,
        
        MSGR_E_VOICE_NO_ANSWER = -2130705604,
        
        MSGR_E_VOICE_WAVEIN_DEVICE = -2130705603,
        
        MSGR_E_FT_TIMEOUT = -2130705602,
        
        MSGR_E_MESSAGE_TOO_LONG = -2130705601,
        
        MSGR_E_VOICE_FIREWALL = -2130705600,
        
        MSGR_E_VOICE_NETCONN = -2130705599,
        
        MSGR_E_PHONE_CIRCUITS_BUSY = -2130705598,
        
        MSGR_E_SERVER_PROTOCOL = -2130705597,
        
        MSGR_E_UNAVAILABLE_VIA_HTTP = -2130705596,
        
        MSGR_E_PHONE_INVALID_PIN = -2130705595,
        
        MSGR_E_PHONE_PINPROCEED_TIMEOUT = -2130705594,
        
        MSGR_E_SERVER_SHUTDOWN = -2130705593,
        
        MSGR_E_CLIENT_DISALLOWED = -2130705592,
        
        MSGR_E_PHONE_CALL_NOT_COMPLETE = -2130705591,
        
        MSGR_E_GROUPS_NOT_ENABLED = -2130705590,
        
        MSGR_E_GROUP_ALREADY_EXISTS = -2130705589,
        
        MSGR_E_TOO_MANY_GROUPS = -2130705588,
        
        MSGR_E_GROUP_DOES_NOT_EXIST = -2130705587,
        
        MSGR_E_USER_NOT_GROUP_MEMBER = -2130705586,
        
        MSGR_E_GROUP_NAME_TOO_LONG = -2130705585,
        
        MSGR_E_GROUP_NOT_EMPTY = -2130705584,
        
        MSGR_E_BAD_GROUP_NAME = -2130705583,
        
        MSGR_E_PHONESERVICE_UNAVAILABLE = -2130705582,
        
        MSGR_E_CANNOT_RENAME = -2130705581,
        
        MSGR_E_CANNOT_DELETE = -2130705580,
        
        MSGR_E_INVALID_SERVICE = -2130705579,
        
        MSGR_E_POLICY_RESTRICTED = -2130705578,
        
        /// <summary>
        /// The extern members below do not preserve signatures, so the interop layer throws only
        /// for failing HRESULTs and discards success codes. None of these positive values is
        /// returned by the MessengerClass methods declared here.
        /// </summary>
        MSGR_S_ALREADY_IN_THE_MODE = 16777985,
        
        MSGR_S_TRANSFER_SEND_BEGUN = 16777986,
        
        MSGR_S_TRANSFER_SEND_FINISHED = 16777987,
        
        MSGR_S_TRANSFER_RECEIVE_BEGUN = 16777988,
        
        MSGR_S_TRANSFER_RECEIVE_FINISHED = 16777989,
        
        MSGR_S_GROUP_ALREADY_EXISTS = 16777990,
        
        /// <summary>
        /// Sits apart from the consecutive E_ block but, being negative, still reaches callers as a
        /// COMException ErrorCode like the others.
        /// </summary>
        MSGR_E_FAIL = -2147467259,
        
        /// <summary>
        /// Zero is plain success; a member call that receives it just returns normally.
        /// </summary>
        MSGR_S_OK = 0,
    }
    
    /// <summary>
    /// Sequential layout with 4-byte packing fixes the field order and alignment the native side
    /// reads: the BSTR pointer first, then a 32-bit int. Reordering fields or changing their types
    /// would change what native code sees.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("BBECEEFA-B4F8-41DA-A1CB-9768C3FC2C1E")]
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct MessageStruct
    {
        
        /// <summary>
        /// Marshalled as a BSTR, so the interop layer converts between the .NET string and a native
        /// BSTR on each crossing, and a null string becomes a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrMessage;
        
        /// <summary>
        /// Declared as int rather than bool, so it crosses as a raw four-byte integer with no
        /// boolean conversion applied.
        /// </summary>
        public int bOutOfOffice;
    }
    
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(11)))]
    [System.Runtime.InteropServices.GuidAttribute("8885370D-B33E-44B7-875D-28E403CF9270")]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("CommunicatorAPI.DMessengerEvents\0\0")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public partial class MessengerClass : IMessenger3, Messenger, DMessengerEvents_Event
    {
        
        #region Methods
        
        /// <summary>
        /// Each dispatch id identifies its member for late-bound IDispatch callers. The contact
        /// crosses as a VARIANT, so it must be a value COM can carry, such as a string or a COM
        /// object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1285)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ViewProfile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// The result arrives as an IDispatch pointer wrapped in a runtime callable wrapper;
        /// callers cast it to the interface they need or use dynamic.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1281)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object StartVoice([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// bstrAppID crosses as a BSTR while the contact rides in a VARIANT; the returned object is
        /// IDispatch-wrapped, as with StartVoice.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1295)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object InviteApp([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAppID);
        
        /// <summary>
        /// Returns nothing, so a failure can only show up as a thrown COMException.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1298)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SendMail([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// Takes no arguments; as with every member here, a failing HRESULT still surfaces as a
        /// COMException.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1293)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void OpenInbox();
        
        /// <summary>
        /// bstrFileName is passed through unchecked as a BSTR, so whether the file exists is for
        /// the COM side to decide. A rejection comes back as a COMException.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1292)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object SendFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFileName);
        
        /// <summary>
        /// Argument-free; a failure code is thrown as a COMException rather than returned.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1291)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Signout();
        
        /// <summary>
        /// hwndParent is a 32-bit int, so a handle held as IntPtr must be converted before the
        /// call. For example, ToInt32 throws OverflowException if the value does not fit. Both
        /// credential strings cross as BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1297)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Signin([System.Runtime.InteropServices.InAttribute()] int hwndParent, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSigninName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPassword);
        
        /// <summary>
        /// Takes a sign-in name and a service id, both BSTRs, and returns an IDispatch-wrapped
        /// object. That object can be passed back to the VARIANT contact parameters of the other
        /// methods.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1286)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object GetContact([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSigninName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrServiceId);
        
        /// <summary>
        /// The parameter shares its name with its enum type. ComAliasName records the type-library
        /// alias, while the value itself crosses as an integer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1287)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void OptionsPages([System.Runtime.InteropServices.InAttribute()] int hwndParent, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MOPTIONPAGE")] MOPTIONPAGE MOPTIONPAGE);
        
        /// <summary>
        /// Same int handle rule as Signin; bstrEMail crosses as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1288)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AddContact([System.Runtime.InteropServices.InAttribute()] int hwndParent, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrEMail);
        
        /// <summary>
        /// The last three parameters are Optional VARIANTs, so a C# caller may omit them. An
        /// omitted argument reaches COM as a missing-argument VARIANT, while passing null sends an
        /// empty VARIANT, so the two are not the same to the callee.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1289)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void FindContact([System.Runtime.InteropServices.InAttribute()] int hwndParent, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFirstName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrLastName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vbstrCity, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vbstrState, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vbstrCountry);
        
        /// <summary>
        /// Returns an IDispatch-wrapped object, following the same pattern as StartVoice and
        /// InviteApp.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1290)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object InstantMessage([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// ePhoneNumber crosses as the integer of its MPHONE_TYPE value, with the number itself as
        /// a BSTR alongside the contact VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1300)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object Phone([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE ePhoneNumber, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// Takes only the window handle, passed as a 32-bit int like the other hwndParent
        /// parameters.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1301)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void MediaWizard([System.Runtime.InteropServices.InAttribute()] int hwndParent);
        
        /// <summary>
        /// Contact in as a VARIANT, IDispatch-wrapped object out.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1302)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object Page([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// Takes no handle or credentials, unlike Signin.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1299)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void AutoSignin();
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// C# cannot declare indexed properties, so this indexed COM property getter is exposed as
        /// a get_ method that takes the index. The BSTR result is converted to a .NET string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1296)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string get_MyPhoneNumber([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE PhoneType);
        
        /// <summary>
        /// Shares dispatch id 1306 with set_MyProperty because the two are the get and put halves
        /// of one dispatch property. The VARIANT result is unboxed to object, so callers must check
        /// or cast its runtime type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1306)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object get_MyProperty([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);
        
        /// <summary>
        /// pvPropVal is converted to a VARIANT from its runtime .NET type: a string becomes a BSTR
        /// variant and an int a four-byte integer variant. Passing a different .NET type therefore
        /// changes what the COM side receives.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1306)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void set_MyProperty([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object pvPropVal);
        
        /// <summary>
        /// Contact in as a VARIANT, IDispatch-wrapped object out, following the same pattern as
        /// StartVoice.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1310)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object StartVideo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// bstrName crosses as a BSTR and vService as a VARIANT. Any rejection arrives as a
        /// COMException whose ErrorCode can be compared with MSGRConstants.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1312)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object CreateGroup([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vService);
        
        /// <summary>
        /// Getter half of dispatch property 1314, paired with set_Property below. The value comes
        /// back as a VARIANT unboxed to object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1314)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern object get_Property([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MMESSENGERPROPERTY")] MMESSENGERPROPERTY ePropType);
        
        /// <summary>
        /// Setter half of dispatch property 1314. As with set_MyProperty, the runtime type of
        /// pvPropVal decides the VARIANT type sent.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1314)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void set_Property([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("CommunicatorAPI.MMESSENGERPROPERTY")] MMESSENGERPROPERTY ePropType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object pvPropVal);
        #endregion
    }
    #pragma warning restore 1591
}
