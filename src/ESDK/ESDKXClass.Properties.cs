namespace ESDK
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	
	public partial class ESDKXClass
	{
		[DispId(332)]
		public virtual extern bool Connected
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(332)]
			get;
		}
		
		[DispId(333)]
		public virtual extern string IP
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
		public virtual extern int Port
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
		public virtual extern string UID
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
		public virtual extern string Identity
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
		public virtual extern bool Register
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
		public virtual extern bool Logon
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
		public virtual extern bool MessageAutoClear
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(339)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(339)]
			[param: In]
			set;
		}
	}
}
