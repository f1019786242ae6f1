namespace ESDK
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	
	/// <summary>
	/// The control's dual interface, in the order of its DispIds. The methods are those of
	/// ESDKXClass. The eight properties fill the start of the gap after Disconnect that the
	/// coclass leaves. No file of the project gives this interface's id, nor the ids and order
	/// of the properties: the id below is a placeholder, and the properties follow the order in
	/// which the presence service sets them.
	/// </summary>
	[TypeLibType(((short)(4160)))]
	[Guid("5D5C5C38-9B1E-4B0E-9A52-3B8E3A4F6C11")]
	[ComImport()]
	public interface IESDKX
	{
		[DispId(201)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string CreateID();
		
		[DispId(202)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetPassword([In(), MarshalAs(UnmanagedType.BStr)] string Password);
		
		[DispId(203)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetSecurity();
		
		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetCertificateKeys();
		
		[DispId(205)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetKeepAlive();
		
		[DispId(206)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool DeleteUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(207)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string CreateChannel();
		
		[DispId(208)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void AddUserToChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(209)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void DeleteUserFromChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(210)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		[DispId(211)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetChannelLeaveAll([In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		[DispId(212)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetChannelCount();
		
		[DispId(213)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetChannelCID([In()] int Index);
		
		[DispId(214)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearChannel([In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		[DispId(215)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearChannelAll();
		
		[DispId(216)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string CreateCommand();
		
		[DispId(217)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In(), MarshalAs(UnmanagedType.BStr)] string CID);
		
		[DispId(218)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCommandString([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		[DispId(219)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCommandInteger([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In()] int Value);
		
		[DispId(220)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCommandBoolean([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In()] bool Value);
		
		[DispId(221)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCommandDateTime([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In()] double Value);
		
		[DispId(222)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCommandOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.Struct)] object Value);
		
		[DispId(223)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetCommandCMD([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int CMD);
		
		[DispId(224)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetCommandString([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		[DispId(225)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetCommandInteger([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		[DispId(226)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetCommandBoolean([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		[DispId(227)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		double GetCommandDateTime([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		[DispId(228)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		object GetCommandOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		[DispId(229)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetCommandCount();
		
		[DispId(230)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetCommandRID([In()] int Index);
		
		[DispId(231)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetCommandCMD([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		[DispId(232)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistCommandProp([In(), MarshalAs(UnmanagedType.BStr)] string RID, [In()] int Prop);
		
		[DispId(233)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		[DispId(234)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		[DispId(235)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearCommandAll();
		
		[DispId(236)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool CreateStatus([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(237)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetStatusUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string Identity);
		
		[DispId(238)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetStatus();
		
		[DispId(239)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetStatusMode([In()] int Mode);
		
		[DispId(240)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusBlockRouting([In()] bool Enable);
		
		[DispId(241)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusStringUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		[DispId(242)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusString([In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		[DispId(243)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusIntegerUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In()] int Value);
		
		[DispId(244)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusInteger([In()] int Prop, [In()] int Value);
		
		[DispId(245)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusBooleanUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In()] bool Value);
		
		[DispId(246)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusBoolean([In()] int Prop, [In()] bool Value);
		
		[DispId(247)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusDateTimeUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop, [In()] double Value);
		
		[DispId(248)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusDateTime([In()] int Prop, [In()] double Value);
		
		[DispId(249)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusGroupUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		[DispId(250)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		[DispId(251)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetStatusRequestAll();
		
		[DispId(252)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetStatusRequestComplete();
		
		[DispId(253)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetStatusRequestQuery([In(), MarshalAs(UnmanagedType.BStr)] string Query);
		
		[DispId(254)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetStatusRequest([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(255)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetStatusCount();
		
		[DispId(256)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetStatusUID([In()] int Index);
		
		[DispId(257)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetStatusString([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		[DispId(258)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetStatusInteger([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		[DispId(259)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetStatusBoolean([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		[DispId(260)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		double GetStatusDateTime([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		[DispId(261)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetStatusGroupCount([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(262)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Index);
		
		[DispId(263)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistStatusProp([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] int Prop);
		
		[DispId(264)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		[DispId(265)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistStatus([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(266)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusAll();
		
		[DispId(267)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusGroupUID([In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		[DispId(268)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusGroup([In(), MarshalAs(UnmanagedType.BStr)] string GID);
		
		[DispId(269)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusGroupsUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(270)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusGroups();
		
		[DispId(271)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusPropertiesUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(272)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearStatusProperties();
		
		[DispId(273)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string CreateMessage();
		
		[DispId(274)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool CreateMessageMID([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(275)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(276)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetMessageDelivery([In()] bool Enable);
		
		[DispId(277)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageString([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		[DispId(278)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageInteger([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In()] int Value);
		
		[DispId(279)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageBoolean([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In()] bool Value);
		
		[DispId(280)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageDateTime([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In()] double Value);
		
		[DispId(281)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop, [In(), MarshalAs(UnmanagedType.Struct)] object Value);
		
		[DispId(282)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageBodyAsRTF([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		[DispId(283)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageBodyAsText([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Value);
		
		[DispId(284)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageRecipient([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Value, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(285)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetMessageAttachmentAsFile([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Name);
		
		[DispId(286)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetMessageAttachmentAsOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Name, [In(), MarshalAs(UnmanagedType.Struct)] object Value);
		
		[DispId(287)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetMessageButton([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string Caption, [In()] int Delivered);
		
		[DispId(288)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageString([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		[DispId(289)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetMessageInteger([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		[DispId(290)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetMessageBoolean([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		[DispId(291)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		double GetMessageDateTime([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		[DispId(292)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		object GetMessageOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		[DispId(293)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageAttachmentName([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		[DispId(294)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetMessageAttachmentCount([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(295)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetMessageAttachmentAsFile([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index, [In(), MarshalAs(UnmanagedType.BStr)] string Name);
		
		[DispId(296)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		object GetMessageAttachmentAsOleVariant([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		[DispId(297)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageBodyAsText([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(298)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageBodyAsRTF([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(299)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetMessageRecipientCount([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(300)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageRecipientName([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		[DispId(301)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetMessageRecipientUserCount([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index);
		
		[DispId(302)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageRecipientUser([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Index, [In()] int IndexU);
		
		[DispId(303)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetMessageCount();
		
		[DispId(304)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetMessageMID([In()] int Index);
		
		[DispId(305)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool GetMessageRequestAll();
		
		[DispId(306)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistMessageProp([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In()] int Prop);
		
		[DispId(307)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(308)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(309)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearMessageAll();
		
		[DispId(310)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearMessageRecipients([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(311)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearMessageAttachments([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(312)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearMessageButtons([In(), MarshalAs(UnmanagedType.BStr)] string MID);
		
		[DispId(313)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string CreateChat();
		
		[DispId(314)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetChatTitle([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string Title);
		
		[DispId(315)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetChatUser([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(316)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetChat([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		[DispId(317)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool SetChatText([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string Text);
		
		[DispId(318)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetChatUserModerator([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] bool Moderator);
		
		[DispId(319)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetChatUserParticipants([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID, [In()] bool Participants);
		
		[DispId(320)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetChatUserExpel([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(321)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetChatTitle([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		[DispId(322)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int GetChatUserCount([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		[DispId(323)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		string GetChatUser([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In()] int Index);
		
		[DispId(324)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool ExistChat([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		[DispId(325)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearChat([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		[DispId(326)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ClearChatAll();
		
		[DispId(327)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool cIsDesigning();
		
		[DispId(328)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void Paint();
		
		[DispId(329)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool CanResize([In(), Out()] ref int NewWidth, [In(), Out()] ref int NewHeight);
		
		[DispId(330)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool Connect();
		
		[DispId(331)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void Disconnect();
		
		[DispId(332)]
		bool Connected
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(332)]
			get;
		}
		
		[DispId(333)]
		string IP
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(333)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(333)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		[DispId(334)]
		int Port
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(334)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(334)]
			[param: In]
			set;
		}
		
		[DispId(335)]
		string UID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(335)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(335)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		[DispId(336)]
		string Identity
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(336)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(336)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		[DispId(337)]
		bool Register
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(337)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(337)]
			[param: In]
			set;
		}
		
		[DispId(338)]
		bool Logon
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(338)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(338)]
			[param: In]
			set;
		}
		
		[DispId(339)]
		bool MessageAutoClear
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(339)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(339)]
			[param: In]
			set;
		}
		
		[DispId(352)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		int DrawTextBiDiModeFlagsReadingOnly();
		
		[DispId(353)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void InitiateAction();
		
		[DispId(354)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool IsRightToLeft();
		
		[DispId(355)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool UseRightToLeftReading();
		
		[DispId(356)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		bool UseRightToLeftScrollBar();
		
		[DispId(358)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void SetSubComponent([In()] bool IsSubComponent);
	}
}
