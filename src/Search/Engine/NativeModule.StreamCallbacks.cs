using System;
using System.Runtime.InteropServices;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// The native entry points InputStream_ConvertToNative hands to the indexer with a
	/// DocumentSource, and the initializer of its dtsFileInfo.
	/// </summary>
	internal partial class NativeModule
	{
		unsafe delegate int ReadCallback( void* pData, void* data, int cbytes );
		unsafe delegate void SeekCallback( void* pData, int where );
		unsafe delegate void CloseCallback( void* pData );

		// The delegates are kept in static fields so the collector never frees the thunks the
		// native side still calls.
		unsafe static readonly ReadCallback readCallback = DataSource_Read;
		unsafe static readonly SeekCallback seekCallback = DataSource_SetDocumentPos;
		unsafe static readonly CloseCallback closeCallback = DocumentSource_Delete;

		/// <summary>
		/// Native address of the read callback (DataSource_Read).
		/// </summary>
		static readonly IntPtr readCallbackAddress = Marshal.GetFunctionPointerForDelegate( readCallback );

		/// <summary>
		/// Native address of the seek callback (DataSource_SetDocumentPos).
		/// </summary>
		static readonly IntPtr seekCallbackAddress = Marshal.GetFunctionPointerForDelegate( seekCallback );

		/// <summary>
		/// Native address of the close callback (DocumentSource_Delete).
		/// </summary>
		static readonly IntPtr closeCallbackAddress = Marshal.GetFunctionPointerForDelegate( closeCallback );

		/// <summary>
		/// Clears a dtsFileInfo.
		/// </summary>
		unsafe internal static void ClearFileInfo( dtsFileInfo* pInfo )
		{
			byte* p = (byte*)pInfo;
			for ( int i = 0; i < sizeof( dtsFileInfo ); i++ )
				p[i] = 0;
		}
	}
}
