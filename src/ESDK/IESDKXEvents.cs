namespace ESDK
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	
	/// <summary>
	/// The control's event dispinterface. Its id is the one the event provider passes to
	/// FindConnectionPoint. The DispIds follow the order of the events in the sink helper.
	/// </summary>
	[InterfaceType(((short)(2)))]
	[TypeLibType(((short)(4096)))]
	[Guid("C03AD238-8237-49A3-A4EB-A6DE4A70F8A8")]
	[ComImport()]
	public interface IESDKXEvents
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientError([In(), MarshalAs(UnmanagedType.BStr)] string Msg);
		
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientConnectProgress([In(), MarshalAs(UnmanagedType.BStr)] string Msg);
		
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientConnected();
		
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientDisconnected();
		
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientCertificateKeys([In(), Out()] ref bool CreateKeys, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string PublicKey, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string PrivateKey);
		
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientUID([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientLogon([In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string Account, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string Password, [In(), Out()] ref bool Abort);
		
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientChangePassword([In(), MarshalAs(UnmanagedType.BStr)] string Password);
		
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientRegister([In(), MarshalAs(UnmanagedType.BStr)] string Account, [In()] bool Registered);
		
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnClientQuery([In()] int Count);
		
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnServerMessage([In(), MarshalAs(UnmanagedType.BStr)] string Msg);
		
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnStatus([In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnMessage([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), Out()] ref int Delivered);
		
		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnMessageDelivered([In(), MarshalAs(UnmanagedType.BStr)] string MID, [In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string Identity, [In()] int Delivered, [In()] double Received);
		
		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnCommand([In(), MarshalAs(UnmanagedType.BStr)] string RID);
		
		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnChatUser([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID);
		
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnChatText([In(), MarshalAs(UnmanagedType.BStr)] string HID, [In(), MarshalAs(UnmanagedType.BStr)] string UID, [In(), MarshalAs(UnmanagedType.BStr)] string Identity, [In(), MarshalAs(UnmanagedType.BStr)] string Text, [In()] double Logged);
		
		[DispId(18)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnChatShow([In(), MarshalAs(UnmanagedType.BStr)] string HID);
		
		[DispId(19)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnChatRoom([In(), MarshalAs(UnmanagedType.BStr)] string HID);
	}
}
