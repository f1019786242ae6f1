/*
 * Declares the managed binding for a COM class: because the type is marked ComImport, creating it
 * starts the registered COM object with the given GUID, and each extern method forwards its call
 * through the runtime to that object instead of running managed code. The methods take string keys
 * (RID, UID, MID, CID, HID, GID) together with a numeric Prop selector and a typed value, and
 * count-and-index pairs let a caller walk the stored keys. Strings cross as BSTR, object values as
 * VARIANT, and the date-named values as plain doubles. The class has no fields, so all state lives
 * inside the COM object, and any required order of calls is enforced there rather than here.
 * Callers reach it through IESDKX and ESDKX, and ComSourceInterfaces names IESDKXEvents as the
 * outgoing interface behind IESDKXEvents_Event.
 */
namespace ESDK
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	
	[TypeLibType(((short)(34)))]
	[Guid("2F2EBBF8-DB47-4BD7-A9CC-D491BAD959E8")]
	[ComSourceInterfaces("ESDK.IESDKXEvents\0\0")]
	[ClassInterface(((short)(0)))]
	[ComImport()]
	public partial class ESDKXClass : IESDKX, ESDKX, IESDKXEvents_Event
	{
		
		// 
		// This CoClass implements this interface:
		// IESDKX
		// 
		
		[DispId(201)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string CreateID();
		
		/// <summary>
		/// The password is marshalled to a BSTR for the call only. What the COM object does with
		/// it, and whether it must come before Connect, is decided inside that object.
		/// </summary>
		[DispId(202)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetPassword([In(), MarshalAs(UnmanagedType.BStr)] string Password);
		
		/// <summary>
		/// The returned BSTR is converted to a managed string and then freed by the marshaller, so
		/// the caller holds only the managed copy.
		/// </summary>
		[DispId(203)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetSecurity();
		
		/// <summary>
		/// With no MarshalAs, a bool return in COM interop crosses as a VARIANT_BOOL, and the
		/// marshaller maps it to true or false; the other bool members here work the same way.
		/// </summary>
		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetCertificateKeys();
		
		/// <summary>
		/// Takes nothing and returns nothing, so a failure can show up only as a COMException built
		/// from a failing HRESULT.
		/// </summary>
		[DispId(205)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetKeepAlive();
		
		/// <summary>
		/// A false result is the object's own answer and is not turned into an exception; only a
		/// failing HRESULT throws.
		/// </summary>
		[DispId(206)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool DeleteUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Returns a string. The channel methods below identify a channel only by such a CID
		/// string.
		/// </summary>
		[DispId(207)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string CreateChannel();
		
		/// <summary>
		/// CID comes first and UID second; both are plain strings, so swapped arguments still
		/// compile and nothing here catches them.
		/// </summary>
		[DispId(208)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void AddUserToChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Same CID-then-UID order as AddUserToChannel.
		/// </summary>
		[DispId(209)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void DeleteUserFromChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Takes only the CID. Users added through AddUserToChannel are held by the COM object,
		/// since this wrapper keeps no state of its own.
		/// </summary>
		[DispId(210)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		/// <summary>
		/// Has the same shape as SetChannel (a CID in, a bool out), so any difference between the
		/// two lies inside the COM object.
		/// </summary>
		[DispId(211)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetChannelLeaveAll([In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		/// <summary>
		/// Pairs with GetChannelCID: read the count first, then pass indexes to GetChannelCID. The
		/// valid index range is set by the COM object.
		/// </summary>
		[DispId(212)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetChannelCount();
		
		/// <summary>
		/// Index crosses as a plain 32-bit int, and a negative or out-of-range value is not
		/// rejected on the managed side.
		/// </summary>
		[DispId(213)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetChannelCID([In()] int Index);
		
		/// <summary>
		/// Removes one channel by CID, whereas ClearChannelAll takes no key at all.
		/// </summary>
		[DispId(214)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		/// <summary>
		/// Has no parameters and acts on whatever channel state the COM object holds for this
		/// instance.
		/// </summary>
		[DispId(215)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearChannelAll();
		
		/// <summary>
		/// Returns a string. The command methods that follow address their target by such an RID
		/// string.
		/// </summary>
		[DispId(216)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string CreateCommand();
		
		/// <summary>
		/// This is the only command method here that takes a CID as well as the RID.
		/// </summary>
		[DispId(217)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		/// <summary>
		/// Prop is an untyped int selector. The setters from here through SetCommandOleVariant
		/// share the RID, Prop shape and differ only in value type, so the value type is chosen by
		/// which setter is called.
		/// </summary>
		[DispId(218)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetCommandString([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		/// <summary>
		/// Value is a 32-bit int, so wider numbers must be narrowed by the caller before the call.
		/// </summary>
		[DispId(219)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetCommandInteger([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In()] int Value);
		
		/// <summary>
		/// The bool is passed with the default COM boolean conversion, the same one used for the
		/// bool results in this class.
		/// </summary>
		[DispId(220)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetCommandBoolean([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In()] bool Value);
		
		/// <summary>
		/// Despite the name, Value is a double, and the marshaller applies no date conversion. The
		/// caller supplies whatever numeric form the COM object expects.
		/// </summary>
		[DispId(221)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetCommandDateTime([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In()] double Value);
		
		/// <summary>
		/// MarshalAs(Struct) on an object sends a VARIANT whose type follows the runtime type of
		/// Value. For example, a boxed int becomes VT_I4 and a string becomes VT_BSTR.
		/// </summary>
		[DispId(222)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetCommandOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.Struct)] object Value);
		
		/// <summary>
		/// CMD is an int kept apart from the Prop-keyed values; GetCommandCMD reads it back by RID
		/// alone.
		/// </summary>
		[DispId(223)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetCommandCMD([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int CMD);
		
		/// <summary>
		/// The getters mirror the setters, with the same RID and Prop and the type set by the
		/// method. What happens when the type read differs from the one written is decided by the
		/// COM object.
		/// </summary>
		[DispId(224)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetCommandString([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		/// <summary>
		/// Returns a raw int. ExistCommandProp takes the same RID and Prop and reports presence as
		/// a bool, so it can tell a missing property apart from a stored zero.
		/// </summary>
		[DispId(225)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetCommandInteger([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		/// <summary>
		/// Boolean counterpart of SetCommandBoolean, using the same RID and Prop pair.
		/// </summary>
		[DispId(226)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetCommandBoolean([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		/// <summary>
		/// Returns the double that matches SetCommandDateTime; nothing here converts it to
		/// System.DateTime.
		/// </summary>
		[DispId(227)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern double GetCommandDateTime([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		/// <summary>
		/// The returned VARIANT is unpacked into a managed object (VT_BSTR to string, VT_I4 to a
		/// boxed int), so callers must cast the result.
		/// </summary>
		[DispId(228)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern object GetCommandOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		/// <summary>
		/// Pairs with GetCommandRID for walking the stored commands by index.
		/// </summary>
		[DispId(229)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetCommandCount();
		
		/// <summary>
		/// Gives the RID at Index. The range comes from GetCommandCount and is not checked here.
		/// </summary>
		[DispId(230)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetCommandRID([In()] int Index);
		
		/// <summary>
		/// Reads back the value set by SetCommandCMD for the given RID.
		/// </summary>
		[DispId(231)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetCommandCMD([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		/// <summary>
		/// Checks a single property under an RID without reading its value.
		/// </summary>
		[DispId(232)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistCommandProp([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		/// <summary>
		/// Checks the RID as a whole, whereas ExistCommandProp checks one property under it.
		/// </summary>
		[DispId(233)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		/// <summary>
		/// Clears one command by RID. ClearCommandAll below takes no key.
		/// </summary>
		[DispId(234)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		/// <summary>
		/// Has no parameters and acts on all command state the COM object holds.
		/// </summary>
		[DispId(235)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearCommandAll();
		
		/// <summary>
		/// Unlike CreateCommand, which returns a key, this takes the UID from the caller and
		/// reports the outcome as a bool.
		/// </summary>
		[DispId(236)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool CreateStatus([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Takes two strings in UID, Identity order; both are BSTRs, so the order is not checked by
		/// the compiler.
		/// </summary>
		[DispId(237)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetStatusUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string Identity);
		
		/// <summary>
		/// Takes no key. Which status it acts on is decided by the COM object, as with the key-less
		/// setters below.
		/// </summary>
		[DispId(238)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetStatus();
		
		/// <summary>
		/// Mode is passed through as a raw int, with no range check on the managed side.
		/// </summary>
		[DispId(239)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetStatusMode([In()] int Mode);
		
		/// <summary>
		/// A single bool flag with no key and no result; failure can only arrive as an exception.
		/// </summary>
		[DispId(240)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusBlockRouting([In()] bool Enable);
		
		/// <summary>
		/// Each status setter comes in two forms: a form ending in UID that names the status
		/// explicitly, and a form without the UID that otherwise takes the same Prop and value.
		/// </summary>
		[DispId(241)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusStringUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		/// <summary>
		/// Key-less twin of SetStatusStringUID, with the same Prop and value.
		/// </summary>
		[DispId(242)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusString([In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		/// <summary>
		/// Int form of the UID-addressed status setter.
		/// </summary>
		[DispId(243)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusIntegerUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In()] int Value);
		
		/// <summary>
		/// Key-less int form.
		/// </summary>
		[DispId(244)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusInteger([In()] int Prop, [In()] int Value);
		
		/// <summary>
		/// Bool form addressed by UID.
		/// </summary>
		[DispId(245)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusBooleanUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In()] bool Value);
		
		/// <summary>
		/// Key-less bool form.
		/// </summary>
		[DispId(246)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusBoolean([In()] int Prop, [In()] bool Value);
		
		/// <summary>
		/// The value is a double, as with the other date-named members, and is not converted.
		/// </summary>
		[DispId(247)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusDateTimeUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In()] double Value);
		
		/// <summary>
		/// Key-less date form, taking a double as well.
		/// </summary>
		[DispId(248)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusDateTime([In()] int Prop, [In()] double Value);
		
		/// <summary>
		/// GID is a string group key, passed after the UID.
		/// </summary>
		[DispId(249)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusGroupUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		/// <summary>
		/// Key-less form of SetStatusGroupUID, taking only the GID.
		/// </summary>
		[DispId(250)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		/// <summary>
		/// Takes no arguments and returns a bool; whatever it produces is held by the COM object
		/// and read through the status getters.
		/// </summary>
		[DispId(251)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetStatusRequestAll();
		
		/// <summary>
		/// Same shape as GetStatusRequestAll: no input, a bool out.
		/// </summary>
		[DispId(252)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetStatusRequestComplete();
		
		/// <summary>
		/// The Query string is sent as-is; this wrapper does no parsing or escaping.
		/// </summary>
		[DispId(253)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetStatusRequestQuery([In(), MarshalAs(UnmanagedType.BStr)] string Query);
		
		/// <summary>
		/// Targets a single UID, whereas the two members above take no key.
		/// </summary>
		[DispId(254)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetStatusRequest([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Pairs with GetStatusUID for walking the stored status keys.
		/// </summary>
		[DispId(255)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetStatusCount();
		
		/// <summary>
		/// Gives the UID at Index, with the range bounded by GetStatusCount.
		/// </summary>
		[DispId(256)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetStatusUID([In()] int Index);
		
		/// <summary>
		/// From here the status getters take a UID explicitly; there are no key-less getters.
		/// </summary>
		[DispId(257)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetStatusString([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		/// <summary>
		/// Int counterpart of SetStatusInteger and SetStatusIntegerUID.
		/// </summary>
		[DispId(258)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetStatusInteger([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		/// <summary>
		/// Bool counterpart, using the same UID and Prop.
		/// </summary>
		[DispId(259)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetStatusBoolean([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		/// <summary>
		/// Returns a double that is not converted to System.DateTime.
		/// </summary>
		[DispId(260)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern double GetStatusDateTime([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		/// <summary>
		/// Groups are counted per UID, so the count used to bound GetStatusGroup must come from the
		/// same UID.
		/// </summary>
		[DispId(261)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetStatusGroupCount([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// The inner index of a two-level walk: loop over UIDs, then over Index up to
		/// GetStatusGroupCount of that UID.
		/// </summary>
		[DispId(262)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Index);
		
		/// <summary>
		/// Checks one property of a status without reading it.
		/// </summary>
		[DispId(263)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistStatusProp([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		/// <summary>
		/// Checks whether a given GID is attached to the UID.
		/// </summary>
		[DispId(264)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		/// <summary>
		/// Checks for the status under the UID as a whole.
		/// </summary>
		[DispId(265)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistStatus([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Has no parameters and clears all status state the COM object holds.
		/// </summary>
		[DispId(266)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusAll();
		
		/// <summary>
		/// Removes one GID from one UID.
		/// </summary>
		[DispId(267)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusGroupUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		/// <summary>
		/// Singular "Group" takes a GID, while ClearStatusGroups below takes nothing; the two names
		/// differ by a single letter.
		/// </summary>
		[DispId(268)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		/// <summary>
		/// Plural "Groups" with a UID clears the groups of that one UID.
		/// </summary>
		[DispId(269)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusGroupsUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Takes no key; its name differs from ClearStatusGroup by one letter.
		/// </summary>
		[DispId(270)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusGroups();
		
		/// <summary>
		/// Clears the properties of one UID.
		/// </summary>
		[DispId(271)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusPropertiesUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Key-less form of ClearStatusPropertiesUID.
		/// </summary>
		[DispId(272)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearStatusProperties();
		
		/// <summary>
		/// There are two ways to get a message key: this one returns a key, and CreateMessageMID
		/// takes one from the caller and returns a bool.
		/// </summary>
		[DispId(273)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string CreateMessage();
		
		/// <summary>
		/// The caller supplies the MID, and the bool reports the COM object's answer.
		/// </summary>
		[DispId(274)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool CreateMessageMID([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Takes only the MID, in the same way SetChannel takes only the CID.
		/// </summary>
		[DispId(275)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Takes no MID. The bool flag applies to whatever the COM object treats as current.
		/// </summary>
		[DispId(276)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetMessageDelivery([In()] bool Enable);
		
		/// <summary>
		/// Message setters follow the command pattern: MID, Prop and a typed value, with the setter
		/// chosen by type.
		/// </summary>
		[DispId(277)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageString([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		/// <summary>
		/// Int form; values wider than 32 bits must be narrowed first.
		/// </summary>
		[DispId(278)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageInteger([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In()] int Value);
		
		/// <summary>
		/// Bool form with the default COM boolean conversion.
		/// </summary>
		[DispId(279)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageBoolean([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In()] bool Value);
		
		/// <summary>
		/// The value is a plain double, and nothing converts it from System.DateTime.
		/// </summary>
		[DispId(280)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageDateTime([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In()] double Value);
		
		/// <summary>
		/// The value's runtime type decides the VARIANT type that is sent.
		/// </summary>
		[DispId(281)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.Struct)] object Value);
		
		/// <summary>
		/// The RTF content is an ordinary BSTR; nothing here checks its markup.
		/// </summary>
		[DispId(282)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageBodyAsRTF([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		/// <summary>
		/// Plain-text twin of SetMessageBodyAsRTF.
		/// </summary>
		[DispId(283)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageBodyAsText([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		/// <summary>
		/// Three strings in MID, Value, UID order. Recipients are read back through
		/// GetMessageRecipientName and GetMessageRecipientUser.
		/// </summary>
		[DispId(284)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageRecipient([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Value, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Takes a Name string and returns a bool, whereas the VARIANT form below returns nothing.
		/// </summary>
		[DispId(285)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetMessageAttachmentAsFile([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Name);
		
		/// <summary>
		/// Name comes before Value; the attachment content travels as a VARIANT.
		/// </summary>
		[DispId(286)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetMessageAttachmentAsOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Name, [In(), MarshalAs(UnmanagedType.Struct)] object Value);
		
		/// <summary>
		/// Delivered is a raw int passed after the Caption string.
		/// </summary>
		[DispId(287)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetMessageButton([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Caption, [In()] int Delivered);
		
		/// <summary>
		/// Message getters mirror the setters, using MID and Prop.
		/// </summary>
		[DispId(288)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageString([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		/// <summary>
		/// Int counterpart; ExistMessageProp can tell a missing property apart from zero.
		/// </summary>
		[DispId(289)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetMessageInteger([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		/// <summary>
		/// Bool counterpart of SetMessageBoolean.
		/// </summary>
		[DispId(290)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetMessageBoolean([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		/// <summary>
		/// Returns an unconverted double.
		/// </summary>
		[DispId(291)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern double GetMessageDateTime([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		/// <summary>
		/// The VARIANT is unpacked into a managed object that the caller casts.
		/// </summary>
		[DispId(292)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern object GetMessageOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		/// <summary>
		/// Index is bounded by GetMessageAttachmentCount for the same MID.
		/// </summary>
		[DispId(293)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageAttachmentName([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		/// <summary>
		/// Bounds the Index taken by the attachment getters.
		/// </summary>
		[DispId(294)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetMessageAttachmentCount([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Takes an attachment Index plus a Name string and reports the outcome as a bool.
		/// </summary>
		[DispId(295)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetMessageAttachmentAsFile([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index, [In(), MarshalAs(UnmanagedType.BStr)] string Name);
		
		/// <summary>
		/// Returns the attachment at Index as an unpacked VARIANT.
		/// </summary>
		[DispId(296)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern object GetMessageAttachmentAsOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		/// <summary>
		/// Text form of the message body.
		/// </summary>
		[DispId(297)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageBodyAsText([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// RTF form of the body, returned as a plain string.
		/// </summary>
		[DispId(298)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageBodyAsRTF([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Outer bound for the recipient walk over Index.
		/// </summary>
		[DispId(299)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetMessageRecipientCount([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Index selects a recipient within the message.
		/// </summary>
		[DispId(300)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageRecipientName([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		/// <summary>
		/// Counts users per recipient, so it takes both the MID and the recipient Index.
		/// </summary>
		[DispId(301)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetMessageRecipientUserCount([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		/// <summary>
		/// Two-level index: the outer loop runs Index up to GetMessageRecipientCount, and the inner
		/// loop runs IndexU up to GetMessageRecipientUserCount(MID, Index).
		/// </summary>
		[DispId(302)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageRecipientUser([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index, [In()] int IndexU);
		
		/// <summary>
		/// Pairs with GetMessageMID for walking the stored messages.
		/// </summary>
		[DispId(303)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetMessageCount();
		
		/// <summary>
		/// Gives the MID at Index, bounded by GetMessageCount.
		/// </summary>
		[DispId(304)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetMessageMID([In()] int Index);
		
		/// <summary>
		/// Takes no arguments and returns a bool, in the same way as GetStatusRequestAll.
		/// </summary>
		[DispId(305)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool GetMessageRequestAll();
		
		/// <summary>
		/// Checks one property of a message.
		/// </summary>
		[DispId(306)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistMessageProp([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		/// <summary>
		/// Checks for the message as a whole.
		/// </summary>
		[DispId(307)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Clears one message by MID.
		/// </summary>
		[DispId(308)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Has no parameters and clears all message state.
		/// </summary>
		[DispId(309)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearMessageAll();
		
		/// <summary>
		/// Clears only the recipients, while the other message parts remain.
		/// </summary>
		[DispId(310)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearMessageRecipients([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Clears only the attachments of the MID.
		/// </summary>
		[DispId(311)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearMessageAttachments([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Clears the buttons added through SetMessageButton.
		/// </summary>
		[DispId(312)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearMessageButtons([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		/// <summary>
		/// Returns a string. The chat methods that follow address a chat by an HID string.
		/// </summary>
		[DispId(313)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string CreateChat();
		
		/// <summary>
		/// Argument order is HID, then Title.
		/// </summary>
		[DispId(314)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetChatTitle([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string Title);
		
		/// <summary>
		/// Argument order is HID, then UID.
		/// </summary>
		[DispId(315)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetChatUser([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Takes only the HID, like SetChannel and SetMessage.
		/// </summary>
		[DispId(316)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetChat([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		/// <summary>
		/// Returns a bool; the Text string is sent unchanged.
		/// </summary>
		[DispId(317)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool SetChatText([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string Text);
		
		/// <summary>
		/// The bool flag comes last, after the HID and UID.
		/// </summary>
		[DispId(318)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetChatUserModerator([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] bool Moderator);
		
		/// <summary>
		/// Same HID, UID, flag shape as SetChatUserModerator.
		/// </summary>
		[DispId(319)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetChatUserParticipants([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] bool Participants);
		
		/// <summary>
		/// Takes the HID and UID, with no flag.
		/// </summary>
		[DispId(320)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetChatUserExpel([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		/// <summary>
		/// Read counterpart of SetChatTitle.
		/// </summary>
		[DispId(321)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetChatTitle([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		/// <summary>
		/// Bounds the Index of GetChatUser for the same HID.
		/// </summary>
		[DispId(322)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int GetChatUserCount([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		/// <summary>
		/// Gives the user at Index within the chat.
		/// </summary>
		[DispId(323)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern string GetChatUser([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In()] int Index);
		
		/// <summary>
		/// Checks for the chat by HID.
		/// </summary>
		[DispId(324)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool ExistChat([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		/// <summary>
		/// Clears one chat by HID.
		/// </summary>
		[DispId(325)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearChat([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		/// <summary>
		/// Has no parameters and clears all chats.
		/// </summary>
		[DispId(326)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void ClearChatAll();
		
		/// <summary>
		/// Takes no arguments and returns a bool from the COM object.
		/// </summary>
		[DispId(327)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool cIsDesigning();
		
		/// <summary>
		/// Has no arguments and no result, like the other void members; it fails only by exception.
		/// </summary>
		[DispId(328)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void Paint();
		
		/// <summary>
		/// Both ints are [In, Out], so they are copied in and then overwritten with whatever the
		/// COM object writes back, even when it returns false.
		/// </summary>
		[DispId(329)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool CanResize([In(), Out()] ref int NewWidth, [In(), Out()] ref int NewHeight);
		
		/// <summary>
		/// A false result comes back as a value; only a failing HRESULT throws.
		/// </summary>
		[DispId(330)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool Connect();
		
		/// <summary>
		/// Has no arguments and no result.
		/// </summary>
		[DispId(331)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void Disconnect();
		
		/// <summary>
		/// Returns a raw int that is not mapped to any managed enum here.
		/// </summary>
		[DispId(352)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern int DrawTextBiDiModeFlagsReadingOnly();
		
		/// <summary>
		/// Takes no arguments and returns nothing.
		/// </summary>
		[DispId(353)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void InitiateAction();
		
		/// <summary>
		/// Returns a bool from the COM object.
		/// </summary>
		[DispId(354)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool IsRightToLeft();
		
		/// <summary>
		/// Same shape as IsRightToLeft.
		/// </summary>
		[DispId(355)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool UseRightToLeftReading();
		
		/// <summary>
		/// Same shape as IsRightToLeft.
		/// </summary>
		[DispId(356)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern bool UseRightToLeftScrollBar();
		
		/// <summary>
		/// Takes a single bool and returns nothing.
		/// </summary>
		[DispId(358)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		public virtual extern void SetSubComponent([In()] bool IsSubComponent);
	}
}
