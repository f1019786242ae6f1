/*
 * Declares the .NET side of a COM messenger component: a class whose methods the runtime forwards
 * to the native object, a fixed-layout presence record, and integer enums that name result codes,
 * statuses, property selectors, phone kinds, option pages, folders and sort modes. Managed callers
 * invoke MessengerNativeClass, which marshals strings as BSTRs and contacts and property values as
 * VARIANTs, and hands object results back as IDispatch references. The class holds no managed
 * fields, so every call acts on the underlying COM object. The enums only attach names to integers
 * exchanged with that component.
 */
namespace CommunicatorAPI
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("013921E1-A5CE-4FAC-88B0-68E310174EC2"), TypeLibType((short) 11), ClassInterface((short) 0), ComSourceInterfaces("CommunicatorAPI.DMessengerEvents\0\0")]
    public partial class MessengerNativeClass : IMessenger3, MessengerNative, DMessengerEvents_Event
    {
        /// <summary>
        /// The body comes from the COM object, not from managed code. The runtime wraps whatever is
        /// passed as vContact into a VARIANT, and a failing HRESULT from the native side is raised
        /// as a COMException rather than returned.
        /// </summary>
        [DispId(0x505), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ViewProfile([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        /// <summary>
        /// The result is an IDispatch reference typed as object. Callers either cast it to a
        /// matching imported interface or use late binding, because no managed type is fixed here.
        /// </summary>
        [DispId(0x501), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object StartVoice([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x50f)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object InviteApp([In, MarshalAs(UnmanagedType.Struct)] object vContact, [MarshalAs(UnmanagedType.BStr), In] string bstrAppID);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x512)]
        public virtual extern void SendMail([MarshalAs(UnmanagedType.Struct), In] object vContact);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x50d)]
        public virtual extern void OpenInbox();
        /// <summary>
        /// The file name crosses as a BSTR next to the VARIANT contact, and the native side starts
        /// the transfer and returns an IDispatch object for it.
        /// </summary>
        [DispId(0x50c), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object SendFile([MarshalAs(UnmanagedType.Struct), In] object vContact, [MarshalAs(UnmanagedType.BStr), In] string bstrFileName);
        [DispId(0x50b), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Signout();
        /// <summary>
        /// The parent window handle crosses as a plain 32-bit int. The sign-in name and password
        /// are passed as BSTR copies of the managed strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x511)]
        public virtual extern void Signin([In] int hwndParent, [MarshalAs(UnmanagedType.BStr), In] string bstrSigninName, [MarshalAs(UnmanagedType.BStr), In] string bstrPassword);
        /// <summary>
        /// Looks a contact up by sign-in name and service id, both sent as BSTRs, and returns it as
        /// an IDispatch object.
        /// </summary>
        [DispId(0x506), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetContact([In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        [DispId(0x507), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OptionsPages([In] int hwndParent, [ComAliasName("CommunicatorAPI.MOPTIONPAGE"), In] MOPTIONPAGE MOPTIONPAGE);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x508)]
        public virtual extern void AddContact([In] int hwndParent, [MarshalAs(UnmanagedType.BStr), In] string bstrEMail);
        /// <summary>
        /// City, state and country carry the Optional attribute, so callers may leave them out and
        /// the runtime still sends a VARIANT for each position. The first and last names are
        /// required BSTRs.
        /// </summary>
        [DispId(0x509), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void FindContact([In] int hwndParent, [MarshalAs(UnmanagedType.BStr), In] string bstrFirstName, [MarshalAs(UnmanagedType.BStr), In] string bstrLastName, [MarshalAs(UnmanagedType.Struct), Optional, In] object vbstrCity, [In, MarshalAs(UnmanagedType.Struct), Optional] object vbstrState, [MarshalAs(UnmanagedType.Struct), Optional, In] object vbstrCountry);
        [DispId(0x50a), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object InstantMessage([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        /// <summary>
        /// The phone kind travels as the plain integer of the MPHONE_TYPE alias, next to the
        /// contact VARIANT and the number as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x514)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Phone([MarshalAs(UnmanagedType.Struct), In] object vContact, [In, ComAliasName("CommunicatorAPI.MPHONE_TYPE")] MPHONE_TYPE ePhoneNumber, [MarshalAs(UnmanagedType.BStr), In] string bstrNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x515)]
        public virtual extern void MediaWizard([In] int hwndParent);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x516)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Page([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(0x513), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AutoSignin();
        /// <summary>
        /// SpecialName marks this as the getter of an indexed property, so the phone kind acts as
        /// the index and the number comes back as a BSTR.
        /// </summary>
        [DispId(0x510), MethodImpl(MethodImplOptions.InternalCall), SpecialName][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_MyPhoneNumber([ComAliasName("CommunicatorAPI.MPHONE_TYPE"), In] MPHONE_TYPE PhoneType);
        /// <summary>
        /// This getter and set_MyProperty below share DispId 0x51a, which makes them one indexed
        /// property to late-bound callers. Changing the id on only one of them would split the
        /// pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51a), SpecialName][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_MyProperty([In, ComAliasName("CommunicatorAPI.MCONTACTPROPERTY")] MCONTACTPROPERTY ePropType);
        [DispId(0x51a), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_MyProperty([ComAliasName("CommunicatorAPI.MCONTACTPROPERTY"), In] MCONTACTPROPERTY ePropType, [In, MarshalAs(UnmanagedType.Struct)] object pvPropVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x51e)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object StartVideo([MarshalAs(UnmanagedType.Struct), In] object vContact);
        /// <summary>
        /// The group name goes as a BSTR and the service as a VARIANT, and the new group comes back
        /// as an IDispatch object.
        /// </summary>
        [DispId(0x520), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object CreateGroup([In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In, MarshalAs(UnmanagedType.Struct)] object vService);
        /// <summary>
        /// This getter and set_Property below share DispId 0x522 and form one indexed property
        /// keyed by the MMESSENGERPROPERTY value. The value travels as a VARIANT in both
        /// directions.
        /// </summary>
        [DispId(0x522), MethodImpl(MethodImplOptions.InternalCall), SpecialName][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_Property([ComAliasName("CommunicatorAPI.MMESSENGERPROPERTY"), In] MMESSENGERPROPERTY ePropType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x522), SpecialName]
        public virtual extern void set_Property([ComAliasName("CommunicatorAPI.MMESSENGERPROPERTY"), In] MMESSENGERPROPERTY ePropType, [MarshalAs(UnmanagedType.Struct), In] object pvPropVal);
    }

    /// <summary>
    /// Sequential layout with 4-byte packing puts the three 4-byte fields at offsets 0, 4 and 8, 12
    /// bytes in total. Reordering or retyping a field changes what the native side reads.
    /// </summary>
    [Guid("04FA6AED-FBE9-4379-877D-4F0C10C1D0ED"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PresenceStatusAndAvailabilityStruct
    {
        public uint dwStatus;
        public uint dwAvailability;
        public int lExtendedStatus;
    }

    /// <summary>
    /// Negative values are failure HRESULTs and non-negative values are success codes. A
    /// COMException's HResult can be compared against these members.
    /// </summary>
    public enum __MIDL___MIDL_itf_msgrua_0000_0001
    {
        MSGR_E_AI_REJECT = -2130705656,
        MSGR_E_AI_REJECT_NOT_INST = -2130705655,
        MSGR_E_AI_TIMEOUT = -2130705647,
        MSGR_E_ALREADY_IN_LIST = -2130705653,
        MSGR_E_ALREADY_LOGGED_ON = -2130705660,
        MSGR_E_AUDIO_UI_ACTIVE = -2130705609,
        MSGR_E_BAD_GROUP_NAME = -2130705583,
        MSGR_E_CANCEL = -2130705646,
        MSGR_E_CANCEL_BEFORE_CONNECT = -2130705613,
        MSGR_E_CANNOT_DELETE = -2130705580,
        MSGR_E_CANNOT_RENAME = -2130705581,
        MSGR_E_CHILD_WITHOUT_CONSENT = -2130705615,
        MSGR_E_CLIENT_DISALLOWED = -2130705592,
        MSGR_E_CONNECT = -2130705663,
        MSGR_E_CONNECT_PROXY = -2130705638,
        MSGR_E_CONTACT_UI_ACTIVE = -2130705641,
        MSGR_E_DISCONNECTED = -2130705652,
        MSGR_E_EMAIL_PASSPORT_NOT_VALIDATED = -2130705610,
        /// <summary>
        /// Its value, -2147467259, equals the standard COM E_FAIL code, unlike the other MSGR_E
        /// values, which sit in a narrow block near -2130705600.
        /// </summary>
        MSGR_E_FAIL = -2147467259,
        MSGR_E_FT_TIMEOUT = -2130705602,
        MSGR_E_GROUP_ALREADY_EXISTS = -2130705589,
        MSGR_E_GROUP_DOES_NOT_EXIST = -2130705587,
        MSGR_E_GROUP_NAME_TOO_LONG = -2130705585,
        MSGR_E_GROUP_NOT_EMPTY = -2130705584,
        MSGR_E_GROUPS_NOT_ENABLED = -2130705590,
        MSGR_E_INVALID_AUTH_PACKAGES = -2130705649,
        MSGR_E_INVALID_DOMAIN = -2130705625,
        MSGR_E_INVALID_FRIENDLY_NAME = -2130705628,
        MSGR_E_INVALID_PASSWORD = -2130705661,
        MSGR_E_INVALID_PROXY_NAME = -2130705635,
        MSGR_E_INVALID_SERVER_NAME = -2130705662,
        MSGR_E_INVALID_SERVICE = -2130705579,
        MSGR_E_LIST_FULL = -2130705657,
        MSGR_E_LOGGED_ON = -2130705639,
        MSGR_E_LOGON_TIMEOUT = -2130705658,
        MSGR_E_LOGON_UI_ACTIVE = -2130705643,
        MSGR_E_MESSAGE_TOO_LONG = -2130705601,
        MSGR_E_MULTIPOINT_SESSION_BEGIN_TIMEOUT = -2130705622,
        MSGR_E_MULTIPOINT_SESSION_END_TIMEOUT = -2130705621,
        MSGR_E_NEWER_CLIENT_AVAILABLE = -2130705648,
        MSGR_E_NO_DIRECTORY = -2130705617,
        MSGR_E_NO_HARDWARE = -2130705608,
        MSGR_E_NOT_ACCEPTING_PAGES = -2130705611,
        MSGR_E_NOT_ALLOWING_NEW_USERS = -2130705626,
        MSGR_E_NOT_LOGGED_ON = -2130705634,
        MSGR_E_NOT_PRIMARY_SERVICE = -2130705632,
        MSGR_E_OPTION_UI_ACTIVE = -2130705642,
        MSGR_E_PAGING_UNAVAILABLE = -2130705607,
        MSGR_E_PHONE_CALL_NOT_COMPLETE = -2130705591,
        MSGR_E_PHONE_CIRCUITS_BUSY = -2130705598,
        MSGR_E_PHONE_INVALID_NUMBER = -2130705606,
        MSGR_E_PHONE_INVALID_PIN = -2130705595,
        MSGR_E_PHONE_NO_FUNDS = -2130705605,
        MSGR_E_PHONE_PINPROCEED_TIMEOUT = -2130705594,
        MSGR_E_PHONESERVICE_UNAVAILABLE = -2130705582,
        MSGR_E_POLICY_RESTRICTED = -2130705578,
        MSGR_E_POPUP_UI_ACTIVE = -2130705633,
        MSGR_E_PRIMARY_SERVICE_NOT_LOGGED_ON = -2130705640,
        MSGR_E_PROXY_AUTH = -2130705637,
        MSGR_E_PROXY_AUTH_TYPE = -2130705636,
        MSGR_E_REMOTE_LOGIN = -2130705629,
        MSGR_E_RETRY_SET = -2130705616,
        MSGR_E_REVERSE_LIST_FULL = -2130705620,
        MSGR_E_SERVER_ERROR = -2130705619,
        MSGR_E_SERVER_PROTOCOL = -2130705597,
        MSGR_E_SERVER_SHUTDOWN = -2130705593,
        MSGR_E_SERVER_TOO_BUSY = -2130705650,
        MSGR_E_SERVER_UNAVAILABLE = -2130705644,
        MSGR_E_SERVER_VERSION = -2130705659,
        MSGR_E_SESSION_FULL = -2130705627,
        MSGR_E_SESSION_TIMEOUT = -2130705623,
        MSGR_E_SYSTEM_CONFIG = -2130705618,
        MSGR_E_TCP_ERROR = -2130705624,
        MSGR_E_TOO_MANY_GROUPS = -2130705588,
        MSGR_E_TOO_MANY_MATCHES = -2130705645,
        MSGR_E_TOO_MANY_MESSAGES = -2130705630,
        MSGR_E_TOO_MANY_SESSIONS = -2130705631,
        MSGR_E_UNAVAILABLE_VIA_HTTP = -2130705596,
        MSGR_E_UNEXPECTED = -2130705651,
        MSGR_E_USER_CANCELLED = -2130705614,
        MSGR_E_USER_NOT_FOUND = -2130705654,
        MSGR_E_USER_NOT_GROUP_MEMBER = -2130705586,
        MSGR_E_VOICE_FIREWALL = -2130705600,
        MSGR_E_VOICE_IM_TIMEOUT = -2130705612,
        MSGR_E_VOICE_NETCONN = -2130705599,
        MSGR_E_VOICE_NO_ANSWER = -2130705604,
        MSGR_E_VOICE_WAVEIN_DEVICE = -2130705603,
        /// <summary>
        /// The success codes are small positive values, so they pass the usual HRESULT success test
        /// of being zero or more, just as MSGR_S_OK does.
        /// </summary>
        MSGR_S_ALREADY_IN_THE_MODE = 0x1000301,
        MSGR_S_GROUP_ALREADY_EXISTS = 0x1000306,
        MSGR_S_OK = 0,
        MSGR_S_TRANSFER_RECEIVE_BEGUN = 0x1000304,
        MSGR_S_TRANSFER_RECEIVE_FINISHED = 0x1000305,
        MSGR_S_TRANSFER_SEND_BEGUN = 0x1000302,
        MSGR_S_TRANSFER_SEND_FINISHED = 0x1000303
    }

    /// <summary>
    /// Presence values are whole codes, not independent flags. The online-presence values all stay
    /// below 0x100, and the local connection states are multiples of 0x100.
    /// </summary>
    public enum __MIDL___MIDL_itf_msgrua_0000_0002
    {
        MISTATUS_AWAY = 0x22,
        MISTATUS_BE_RIGHT_BACK = 14,
        MISTATUS_BUSY = 10,
        MISTATUS_DO_NOT_DISTURB = 0x72,
        MISTATUS_IDLE = 0x12,
        MISTATUS_IN_A_CONFERENCE = 130,
        MISTATUS_IN_A_MEETING = 0x52,
        MISTATUS_INVISIBLE = 6,
        MISTATUS_LOCAL_CONNECTING_TO_SERVER = 0x200,
        MISTATUS_LOCAL_DISCONNECTING_FROM_SERVER = 0x400,
        MISTATUS_LOCAL_FINDING_SERVER = 0x100,
        /// <summary>
        /// 0x300 is 0x100 and 0x200 combined. A bit test would therefore read synchronizing as both
        /// finding and connecting, so compare the whole value.
        /// </summary>
        MISTATUS_LOCAL_SYNCHRONIZING_WITH_SERVER = 0x300,
        MISTATUS_OFFLINE = 1,
        MISTATUS_ON_THE_PHONE = 50,
        MISTATUS_ONLINE = 2,
        MISTATUS_OUT_OF_OFFICE = 0x62,
        MISTATUS_OUT_TO_LUNCH = 0x42,
        MISTATUS_UNKNOWN = 0
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0003
    {
        /// <summary>
        /// Only two selectors exist, version at 0 and PLCID at 1.
        /// </summary>
        MMESSENGERPROP_PLCID = 1,
        MMESSENGERPROP_VERSION = 0
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0004
    {
        MCONTACTPROP_EMAIL = 1,
        MCONTACTPROP_GROUPS_PROPERTY = 0,
        /// <summary>
        /// -1 lies outside the valid 0 and 1 range and serves as the invalid marker.
        /// </summary>
        MCONTACTPROP_INVALID_PROPERTY = -1
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0005
    {
        /// <summary>
        /// As with the contact properties, -1 marks invalid and 0 and 1 pick the sidebar and
        /// toolbar.
        /// </summary>
        MWINDOWPROP_INVALID_PROPERTY = -1,
        MWINDOWPROP_VIEW_SIDEBAR = 0,
        MWINDOWPROP_VIEW_TOOLBAR = 1
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0006
    {
        /// <summary>
        /// -1 lies outside the 0 to 3 range of the single phone kinds.
        /// </summary>
        MPHONE_TYPE_ALL = -1,
        MPHONE_TYPE_CUSTOM = 3,
        MPHONE_TYPE_HOME = 0,
        MPHONE_TYPE_MOBILE = 2,
        MPHONE_TYPE_WORK = 1
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0007
    {
        /// <summary>
        /// The page values run without gaps from 0 to 7. The members are listed by name rather than
        /// by value.
        /// </summary>
        MOPT_ACCOUNTS_PAGE = 3,
        MOPT_CONNECTION_PAGE = 4,
        MOPT_EXCHANGE_PAGE = 2,
        MOPT_GENERAL_PAGE = 0,
        MOPT_PHONE_PAGE = 7,
        MOPT_PREFERENCES_PAGE = 5,
        MOPT_PRIVACY_PAGE = 1,
        MOPT_SERVICES_PAGE = 6
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0008
    {
        /// <summary>
        /// Inbox is 0. Every other folder shares the single value 1.
        /// </summary>
        MUAFOLDER_ALL_OTHER_FOLDERS = 1,
        MUAFOLDER_INBOX = 0
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0009
    {
        /// <summary>
        /// Only the invalid marker is named, so no valid service property has a value here.
        /// </summary>
        MSERVICEPROP_INVALID_PROPERTY = -1
    }

    public enum __MIDL___MIDL_itf_msgrua_0000_0010
    {
        /// <summary>
        /// Grouping sorts as 0 and online or offline sorting as 1.
        /// </summary>
        MUASORT_GROUPS = 0,
        MUASORT_ONOFFLINE = 1
    }
}
