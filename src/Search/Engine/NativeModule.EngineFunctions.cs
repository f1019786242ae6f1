/*
 * Declares the native entry points that the NativeModule helpers call: NHSEngine.dll exports for
 * running search and index jobs, getting and setting options, sorting results, UTF-8 conversion
 * and memory allocation, plus WideCharToMultiByte from KERNEL32 and memmove from MSVCRT. Every
 * DllImport uses Cdecl except WideCharToMultiByte, which is StdCall. All members are static and
 * unsafe, so callers pass raw pointers that must stay valid for the whole call.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Native functions of the DtSearch Engine library and the runtime
	/// used by the helper functions.
	/// </summary>
	internal partial class NativeModule
	{
		/// <summary>
		/// PreserveSig hands the native return value, here a results pointer, back unchanged
		/// instead of turning it into an HRESULT exception.
		/// </summary>
		[MethodImpl( MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe dtsSearchResults* DtsSearchResults_InitRef( dtsSearchResults* p0, int p1, int p2 );

		/// <summary>
		/// The item pointer must point to storage the caller owns, sized for a
		/// dtsSearchResultsItem, for the length of the call.
		/// </summary>
		[MethodImpl( MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe int DtsSearchResults_GetResultItem( dtsSearchResults* p0, int p1, dtsSearchResultsItem* p2 );

		[MethodImpl( MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe int DtsSearchResults_GetHits( dtsSearchResults* p0 );

		[MethodImpl( MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void DtsSearchResults_Dispose( dtsSearchResults* p0 );

		[MethodImpl( MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void* DtsSearchResults_GetFileRelevanceItem( dtsSearchResults* p0 );

		[MethodImpl( MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void* DtsSearchResults_GetFileSortOffsetItem( dtsSearchResults* p0, uint p1 );

		/// <summary>
		/// The name is escaped with @ because new is a C# keyword. Blocks it returns are released
		/// with delete, as PtrToStringUtf8 and DocumentSource_Delete do.
		/// </summary>
		[DllImport( "NHSEngine.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void* @new( uint p0 );

		/// <summary>
		/// PtrToStringUtf8 passes a UTF-16 buffer of sz * 2 + 2 bytes as the second argument and
		/// the UTF-8 byte count sz as the fourth. For a 5-byte string that is a 12-byte buffer.
		/// </summary>
		[DllImport( "NHSEngine.dll", EntryPoint = "?dtssUtf8Decode@@YAHPADH0HH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe int dtssUtf8Decode( char* _0, int _1, sbyte* _2, int _3, int _4 );

		[DllImport( "NHSEngine.dll", EntryPoint = "?dtssDoSearchJob@@YAXPAUdtsSearchJob@@PAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void dtssDoSearchJob( dtsSearchJob* _0, short* _1 );

		[DllImport( "NHSEngine.dll", EntryPoint = "?dtssGetOptions@@YAXPAUdtsOptions@@PAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void dtssGetOptions( dtsOptions* _0, short* _1 );

		[DllImport( "NHSEngine.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void delete( void* _0 );

		/// <summary>
		/// StringToPtrUtf8 sizes the output as str.Length * 3 + 1 bytes, so "abc" gets 10 bytes.
		/// The caller frees that buffer with Marshal.FreeHGlobal.
		/// </summary>
		[DllImport( "NHSEngine.dll", EntryPoint = "?dtssUtf8Encode@@YAHPADH0HH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe int dtssUtf8Encode( sbyte* _0, int _1, char* _2, int _3, int _4 );

		/// <summary>
		/// Uses StdCall, the Win32 API convention, unlike the Cdecl imports around it.
		/// </summary>
		[DllImport( "KERNEL32.DLL", EntryPoint = "WideCharToMultiByte", SetLastError = true, CallingConvention = CallingConvention.StdCall )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe int WideCharToMultiByte( uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7 );

		[DllImport( "NHSEngine.dll", EntryPoint = "?dtssSetOptions@@YAXPAUdtsOptions@@PBD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void dtssSetOptions( dtsOptions* _0, short* _1 );

		[DllImport( "NHSEngine.dll", EntryPoint = "?dtssDoIndexJob@@YAXPAUdtsIndexJob@@PAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void dtssDoIndexJob( dtsIndexJob* _0, short* _1 );

		/// <summary>
		/// Bound to the C export memmove in MSVCRT.DLL.
		/// </summary>
		[DllImport( "MSVCRT.DLL", EntryPoint = "memmove", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void* memmove( void* _0, void* _1, uint _2 );

		/// <summary>
		/// memmove just above is what DataSource_Read uses to copy document text into the engine's
		/// buffer, so overlapping ranges are allowed there.
		/// </summary>
		[DllImport( "NHSEngine.dll", EntryPoint = "?dtsSR_Sort@@YAXPAXH0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl )]
		[MethodImpl( MethodImplOptions.Unmanaged )]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void dtsSR_Sort( void* _0, int _1, sbyte* _2 );
	}
}
