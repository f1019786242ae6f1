using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace SyriFen.Search.Engine
{
	/// <summary>
	/// Native helper functions that connect the DtSearch Engine library
	/// with the managed data sources, jobs and engine objects.
	/// </summary>
	internal partial class NativeModule
	{
#region Native Layout

		/// <summary>
		/// Size in bytes of a native DocumentSource.
		/// </summary>
		const uint DocumentSourceSize = 1640;

		/// <summary>
		/// Field offsets inside the native DocumentSource block; the native reader and
		/// DocumentSource_Delete read the same slots, so all of them must change together.
		/// </summary>
		const int TextOffset = 0;
		const int PositionOffset = 4;
		const int TextLengthOffset = 8;
		const int FieldDataOffset = 12;
		const int DocNameOffset = 16;
		const int DocUserNameOffset = 528;
		const int ModifiedDateOffset = 1044;
		/// <summary>
		/// The modified date takes 7 bytes (2-byte year, then month, day, hour, minute, second), so
		/// the created date starts at 1044 + 7 = 1051.
		/// </summary>
		const int CreatedDateOffset = 1051;

		/// <summary>
		/// Size of the fixed name buffers inside a DocumentSource.
		/// </summary>
		const int MaxNameLength = 512;

		/// <summary>
		/// Offset of the job's GCHandle inside the report data of a callback.
		/// </summary>
		const int ReportHandleOffset = 4;

		/// <summary>
		/// Offsets inside a dtsMessage. The percent value sits at offset 20 of the parameter block,
		/// not of the message itself.
		/// </summary>
		const int MessageParamOffset = 12;
		const int MessageResultOffset = 16;
		const int MessageCommandOffset = 20;
		const int ProgressPercentOffset = 20;

		/// <summary>
		/// Command codes for the messages this module handles; every other code is ignored and
		/// answered with 0.
		/// </summary>
		const int CheckAbortMessage = 1001;
		const int PercentDoneMessage = 3009;

#endregion

#region dtSearch Functions

		/// <summary>
		/// This function rewinds a managed IDataSource which was
		/// handed to the native indexer.
		/// 
		/// <returns>0 on success. -1 on failure.</returns>
		/// </summary>
		unsafe internal static int xRewindDataSource( void* pData )
		{
			// -1 is returned when pData is null or Rewind gives a nonzero result. Its complement,
			// ~(-1) = 0, is the success value.
			int retVal = -1;
			if ( null == pData  )
				return retVal;

			// The first 4 bytes of the data block hold a GCHandle as a 32-bit value; the pointer
			// casts here assume a 32-bit process.
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pData ) );
			IDataSource ids = (IDataSource)h.Target;

			bool rewound = ( 0 == ids.Rewind() );

			if ( rewound )
				retVal = ~retVal;

			return retVal;
		}

		/// <summary>
		/// This function is a callback for the managed IDataSource object's
		/// GetNextDoc method. It fills the native input stream with the next document.
		/// 
		/// <returns>0 on success. -1 on failure.</returns>
		/// </summary>
		unsafe internal static int xGetNextDoc( void* pData, dtsInputStream* pStream )
		{
			if ( null == pData )
				return -1;

			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pData ) );
			IDataSource ds = (IDataSource)h.Target;
			// The managed source moves to its next document before any native memory is allocated,
			// so a failure here leaks nothing.
			if ( ds.GetNextDoc() != 0 )
				return -1;

			DocumentSource* p = (DocumentSource*)@new( DocumentSourceSize );
			DocumentSource* pCtxArray = null;
			bool constructed = false;

			try
			{
				if ( null != p )
				{
					// The handle is read again from the same slot, so this yields the same source
					// as above.
					h = (GCHandle)(IntPtr)(int)(*( (int*)pData ) );
					ds = (IDataSource)h.Target;
					pCtxArray = DocumentSource_Construct( p, ds );
					constructed = true;
				}
				else
				{
					// When allocation fails, the stream still gets filled from a null source and 0
					// is returned.
					pCtxArray = null;
					constructed = true;
				}
			}
			finally
			{
				// constructed stays false only if DocumentSource_Construct throws; in that case the
				// half-built block is released here.
				if ( !constructed )
				{
					delete( p );
				}
			}

			// The stream takes ownership of pCtxArray, and DocumentSource_Delete releases it once
			// reading is done.
			InputStream_ConvertToNative( pCtxArray, pStream );
			return 0;
		}

		/// <summary>
		/// This function frees the GCHandle held by an EventArgsWrapper.
		/// 
		/// <returns>None</returns>
		/// </summary>
		[DebuggerStepThrough]
		unsafe internal static void EventArgsWrapper_Dispose( EventArgsWrapper* pWrap )
		{
			// The slot is zeroed after Free, so a stale handle value is not left behind in native
			// memory.
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pWrap ) );
			h.Free();
			( *(int*)pWrap ) = 0;
		}

		/// <summary>
		/// This function gets the engine referenced by an EventArgsWrapper.
		/// 
		/// <returns>The engine</returns>
		/// </summary>
		unsafe internal static DtsSearchEngine EventArgsWrapper_GetEngine( EventArgsWrapper* pWrap )
		{
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pWrap ) );
			return (DtsSearchEngine)h.Target;
		}

		/// <summary>
		/// This function frees the GCHandle held by an EngineParameterWrapper.
		/// 
		/// <returns>None</returns>
		/// </summary>
		[DebuggerStepThrough]
		unsafe internal static void EngineParameterWrapper_Dispose( EngineParameterWrapper* pWrap )
		{
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pWrap ) );
			h.Free();
			( *(int*)pWrap ) = 0;
		}

		/// <summary>
		/// This function gets the job object from an EngineParameterWrapper structure.
		/// 
		/// <returns>The job</returns>
		/// </summary>
		unsafe internal static JobBase EngineParameterWrapper_GetJob( EngineParameterWrapper* pWrap )
		{
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pWrap ) );

			return (JobBase)h.Target;
		}

		/// <summary>
		/// This function frees the GCHandle of a managed data source that we passed through to 
		/// some other low level function for reading.
		/// 
		/// <returns>None</returns>
		/// </summary>
		unsafe internal static void IDataSource_Dispose( DataSource* pData )
		{
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pData ) );
			h.Free();
			*( (int*)pData ) = 0;
		}

		/// <summary>
		/// This function frees the GCHandle held by a HandleWrapper.
		/// 
		/// <returns>None</returns>
		/// </summary>
		[DebuggerStepThrough]
		unsafe internal static void HandleWrapper_Dispose( HandleWrapper* pWrap )
		{
			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)pWrap ) );
			h.Free();
			( *(int*)pWrap ) = 0;
		}

		/// <summary>
		/// This function is a callback function to report on the progress of
		/// a particular index job.
		/// 
		/// <returns>-2 if the job was cancelled, otherwise 0.</returns>
		/// </summary>
		unsafe internal static int xReportIndexProgress( void* pReportData, dtsMessage* message )
		{
			JobBase job;
			GCHandle h;

			// pInfo is a 32-bit address of the message's parameter block and is dereferenced only
			// for the percent message.
			int pInfo = *(int*)( (int)message + MessageParamOffset );
			int nMessage = *(int*)( (int)message + MessageCommandOffset );

			switch ( nMessage )
			{
				case PercentDoneMessage:
					// The job handle is stored 4 bytes into the report data, after the data source
					// handle.
					h = (GCHandle)(IntPtr)(int)(*( (int*)( (int)pReportData + ReportHandleOffset ) ) );
					job = (JobBase)h.Target;
					job.ReportProgress( *(int*)( pInfo + ProgressPercentOffset ) );
					break;
				case CheckAbortMessage:
					h = (GCHandle)(IntPtr)(int)(*( (int*)( (int)pReportData + ReportHandleOffset ) ) );
					job = (JobBase)h.Target;

					// Cancellation is signalled twice, as -2 in the message result and as the
					// return value.
					if ( job.isCancelled() )
					{
						*(int*)( (int)message + MessageResultOffset ) = -2;
						return -2;
					}
					else
						*(int*)( (int)message + MessageResultOffset ) = 0;

					break;
				default:
					break;
			}
			return 0;
		}

		/// <summary>
		/// This function cancels an index job.
		/// 
		/// <returns>-1 if the job was cancelled, otherwise 0.</returns>
		/// </summary>
		unsafe internal static int xCancelIndexing( void* pData, dtsMessage* msg )
		{
			// Only the abort check is handled; for every other message this callback does nothing
			// and returns 0.
			if ( CheckAbortMessage != *(int*)( (int)msg + MessageCommandOffset ) )
				return 0;

			GCHandle h = (GCHandle)(IntPtr)(int)(*( (int*)( (int)pData + ReportHandleOffset ) ) );
			JobBase job = (JobBase)h.Target;

			if ( job.isCancelled() )
			{
				*(int*)( (int)msg + MessageResultOffset ) = -1;
				return -1;
			}
			else
				*(int*)( (int)msg + MessageResultOffset ) = 0;
			return 0;
		}

#endregion

#region Utility Functions

		/// <summary>
		/// Copies one directory to another.
		/// </summary>
		static internal void CopyAll( DirectoryInfo dInfo, string destination )
		{
			// CreateDirectory succeeds when the folder already exists, but FileInfo.CopyTo without
			// overwrite throws when a target file is already present.
			System.IO.Directory.CreateDirectory( destination );

			DirectoryInfo[] dirs = dInfo.GetDirectories();
			for ( int i = 0; i < dirs.Length; ++i )
				CopyAll( dirs[i], Path.Combine( destination, dirs[i].Name ) );

			FileInfo[] files = dInfo.GetFiles();
			for ( int j = 0; j < files.Length; j++ )
				files[j].CopyTo( Path.Combine( destination, files[j].Name ) );
		}

		/// <summary>
		/// Copies a directory to a new location and deletes the original.
		/// </summary>
		static internal void MoveDir( string source, string destination )
		{
			// The source is deleted only after the whole copy succeeds; if the copy throws
			// partway, the source remains and a partial destination may be left.
			CopyAll( new DirectoryInfo( source ), destination );

			System.IO.Directory.Delete( source, true );
		}

		/// <summary>
		/// Converts the specified string to a pointer to a UTF-8 encoded string in native memory.
		/// The caller is responsible for freeing the memory by calling the Marshal.FreeHGlobal method.
		/// </summary>
		/// <param name="str">The string to be converted to UTF-8 format</param>
		unsafe internal static sbyte* StringToPtrUtf8( String str )
		{
			// The UTF-16 copy is freed in the finally block, but utf8Out belongs to the caller.
			char* utf16In = (char*)Marshal.StringToHGlobalUni( str ).ToPointer();
			try
			{
				// One UTF-16 unit needs at most 3 UTF-8 bytes, and 1 byte is kept for the
				// terminator: 10 chars give 31 bytes.
				int max8Count = ( str.Length * 3 ) + 1;
				sbyte* utf8Out = (sbyte*)Marshal.AllocHGlobal( max8Count ).ToPointer();
				dtssUtf8Encode( utf8Out, max8Count, utf16In, str.Length, 0 );
				return utf8Out;
			}
			finally
			{
				Marshal.FreeHGlobal( new IntPtr( utf16In ) );
			}
		}

		/// <summary>
		/// Converts a null terminated UTF-8 string in native memory to a managed string.
		/// </summary>
		unsafe internal static string PtrToStringUtf8( sbyte* str )
		{
			sbyte* test = str;

			// Scans to the terminating zero; sz counts bytes and does not include the terminator.
			while ( ( *str ) != 0 )
				str++;

			int sz = (int)( str - test );
			// Each UTF-8 byte decodes to at most one UTF-16 unit, so sz*2 bytes plus a 2-byte
			// terminator is enough: 5 bytes give 12.
			char* temp = (char*)@new( ( uint)( sz * 2 + 2 ) );

			try
			{
				dtssUtf8Decode( temp, sz * 2 + 2, test, sz, 0 );
				return Marshal.PtrToStringUni( new IntPtr( temp ) );
			}
			finally
			{
				delete( temp );
			}
		}

		/// <summary>
		/// Initializes a native DocumentSource from a managed IDataSource.
		/// </summary>
		/// <returns>A pointer to a DocumentSource</returns>
		unsafe internal static DocumentSource* DocumentSource_Construct( DocumentSource* pCtx, IDataSource ids )
		{
			*(int*)( (int)pCtx + TextOffset ) = 0;
			*(int*)( (int)pCtx + PositionOffset ) = 0;
			*(int*)( (int)pCtx + TextLengthOffset ) = 0;
			*(int*)( (int)pCtx + FieldDataOffset ) = 0;

			// ClearFileInfo runs before the names are copied in, since both names lie inside the region
			// starting at DocNameOffset.
			ClearFileInfo( (dtsFileInfo*)( (int)pCtx + DocNameOffset ) );

			{
				IntPtr ptr = Marshal.StringToHGlobalAnsi( ids.DocName );
				sbyte* temp = (sbyte*)ptr.ToPointer();
				sbyte* temp1 = temp;
				while ( ( *temp1 ) != 0 ) temp1++;
				// The assert only fires in debug builds; the copy loop below truncates to 511
				// bytes plus a terminator whatever the length.
				Debug.Assert( (uint)( temp1 - temp ) < MaxNameLength );
				sbyte* temp3 = temp;
				sbyte* dest = (sbyte*)( (int)pCtx + DocNameOffset );
				sbyte* last = dest + MaxNameLength - 1;

				sbyte letter;
				do
				{
					letter = *temp3;
					// At the last buffer byte the zero is written instead of the character, and
					// that zero also ends the loop.
					if ( dest == last )
						letter = 0;
					*dest = letter;
					dest++;
					temp3++;
				} while ( letter != 0 );

				// The ANSI copy is only temporary because its bytes have already been copied into
				// the fixed buffer.
				Marshal.FreeHGlobal( ptr );
			}

			{
				IntPtr ptr = Marshal.StringToHGlobalAnsi( ids.DocDisplayName );
				sbyte* temp = (sbyte*)ptr.ToPointer();
				sbyte* temp1 = temp;
				while ( ( *temp1 ) != 0 ) temp1++;
				Debug.Assert( (uint)( temp1 - temp ) < MaxNameLength );
				sbyte* temp3 = temp;
				sbyte* dest = (sbyte*)( (int)pCtx + DocUserNameOffset );
				sbyte* last = dest + MaxNameLength - 1;

				sbyte letter;
				do
				{
					letter = *temp3;
					if ( dest == last )
						letter = 0;
					*dest = letter;
					dest++;
					temp3++;
				} while ( letter != 0 );

				Marshal.FreeHGlobal( ptr );
			}

			// Date Modified
			DateTime dt = ids.DocModifiedDate;
			*(short*)( (int)pCtx + ModifiedDateOffset ) = (short)dt.Year;
			*(sbyte*)( (int)pCtx + ModifiedDateOffset + 2 ) = (sbyte)dt.Month;
			*(sbyte*)( (int)pCtx + ModifiedDateOffset + 3 ) = (sbyte)dt.Day;
			*(sbyte*)( (int)pCtx + ModifiedDateOffset + 4 ) = (sbyte)dt.Hour;
			*(sbyte*)( (int)pCtx + ModifiedDateOffset + 5 ) = (sbyte)dt.Minute;
			*(sbyte*)( (int)pCtx + ModifiedDateOffset + 6 ) = (sbyte)dt.Second;

			// Date Created
			dt = ids.DocCreatedDate;
			*(short*)( (int)pCtx + CreatedDateOffset ) = (short)dt.Year;
			*(sbyte*)( (int)pCtx + CreatedDateOffset + 2 ) = (sbyte)dt.Month;
			*(sbyte*)( (int)pCtx + CreatedDateOffset + 3 ) = (sbyte)dt.Day;
			*(sbyte*)( (int)pCtx + CreatedDateOffset + 4 ) = (sbyte)dt.Hour;
			*(sbyte*)( (int)pCtx + CreatedDateOffset + 5 ) = (sbyte)dt.Minute;
			*(sbyte*)( (int)pCtx + CreatedDateOffset + 6 ) = (sbyte)dt.Second;

			// Field data is left at 0 when DocFields is null. When it is set, the HGlobal block is
			// owned by the source and freed in DocumentSource_Delete.
			if ( null != ids.DocFields )
			{
				IntPtr retVal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi( ids.DocFields );
				*(int*)( (int)pCtx + FieldDataOffset ) = retVal.ToInt32();
			}

			// StringBuilder.Append of null adds nothing, so a null DocText becomes empty text of
			// length 0.
			StringBuilder sb = new StringBuilder();
			sb.Append( ids.DocText );

			{
				IntPtr ptr = Marshal.StringToHGlobalAnsi( sb.ToString() );
				sbyte* pp = (sbyte*)ptr.ToPointer();
				*(int*)( (int)pCtx + TextOffset ) = ptr.ToInt32();
				sbyte* end = pp;
				while ( ( *end ) != 0 ) end++;
				*(int*)( (int)pCtx + TextLengthOffset ) = (int)( end - pp );
			}

			return pCtx;
		}

		/// <summary>
		/// Reads text from a native DocumentSource and advances its position.
		/// </summary>
		/// <returns>The number of bytes read, or -1 without a source.</returns>
		unsafe internal static int DataSource_Read( void* pData, void* data, int cbytes )
		{
			if ( null == pData )
				return -1;

			int retVal = cbytes;

			int pos = *(int*)( (int)pData + PositionOffset );
			int fsz = *(int*)( (int)pData + TextLengthOffset );

			// Reads are clamped to the bytes left. At or past the end, retVal is zero or negative,
			// nothing is copied, and pos is adjusted by retVal.
			if ( pos + cbytes >= fsz )
				retVal = fsz - pos;

			if ( retVal > 0 )
			{
				memmove( data, ( void* )( *( (int*)pData ) + pos ), (uint)retVal );
			}

			*( (int*)( (int)pData + PositionOffset ) ) = *( (int*)( (int)pData + PositionOffset ) ) + retVal;
			return retVal;
		}

		/// <summary>
		/// Sets the current document pointer's position.
		/// </summary>
		unsafe internal static void DataSource_SetDocumentPos( void* pData, int where )
		{
			if ( null != pData )
				*( (int*)( (int)pData + PositionOffset ) ) = where;
		}

		/// <summary>
		/// Frees the text and field data of a native DocumentSource and the source itself.
		/// </summary>
		unsafe internal static void DocumentSource_Delete( void* pData )
		{
			if ( null != pData )
			{
				uint pText = (uint)( *(int*)( (int)pData ) );
				if ( 0 != pText )
				{
					IntPtr p = new IntPtr( pText );
					Marshal.FreeHGlobal( p );
					*( (int*)( (int)pData ) ) = 0;
				}

				uint pFieldData = (uint)( *(int*)( (int)pData + FieldDataOffset ) );
				if ( 0 != pFieldData )
				{
					IntPtr p1 = new IntPtr( pFieldData );
					Marshal.FreeHGlobal( p1 );
				}
				delete( pData );
			}
		}

		/// <summary>
		/// Fills a native input stream from a DocumentSource.
		/// </summary>
		unsafe internal static void InputStream_ConvertToNative( DocumentSource* pCtx, dtsInputStream* dest ) 
		{
			*( (int*)( (int)dest + 26 ) ) = (int)pCtx;
			*( (int*)( (int)dest + 30 ) ) = (int)readCallbackAddress;
			*( (int*)( (int)dest + 38 ) ) = (int)closeCallbackAddress;
			*( (int*)( (int)dest + 34 ) ) = (int)seekCallbackAddress;

			*( (int*)dest ) = (int)pCtx + DocNameOffset;
			*( (int*)( (int)dest + 42 ) ) = (int)pCtx + DocUserNameOffset;
			*( (int*)( (int)dest + 8 ) ) = *(int*)( (int)pCtx + TextLengthOffset );
			*( (int*)( (int)dest + 46 ) ) = *(int*)( (int)pCtx + FieldDataOffset );

			// Dates are copied field by field in the 7-byte layout shared with DocumentSource.
			DateTime_copy( (dtsFileDate*)( (int)dest + 12 ), (dtsFileDate*)( (int)pCtx + ModifiedDateOffset ) );
			DateTime_copy( (dtsFileDate*)( (int)dest + 19 ), (dtsFileDate*)( (int)pCtx + CreatedDateOffset ) );
		}

		/// <summary>
		/// Frees the strings of a native error info.
		/// </summary>
		unsafe internal static void ErrorInfo_Dispose( dtsErrorInfo* e )
		{
			// Each string slot of dtsErrorInfo is released with the native delete, because the
			// engine allocated them with its own new.
			delete( (void*)( *(int*)( (int)e + 8 ) ) );
			delete( (void*)( *(int*)( (int)e + 12 ) ) );
			delete( (void*)( *(int*)( (int)e + 16 ) ) );
			delete( (void*)( *(int*)( (int)e + 20 ) ) );
			delete( (void*)( *(int*)( (int)e + 24 ) ) );
		}

		unsafe internal static int ErrorInfo_GetErrorCode( dtsErrorInfo* e )
		{
			return *(int*)( (int)e + 36 );
		}

		/// <summary>
		/// Copies a native file date.
		/// </summary>
		unsafe internal static dtsFileDate* DateTime_copy( dtsFileDate* pThis, dtsFileDate* pOther )
		{
			*(ushort*)pThis = *(ushort*)pOther;
			*(sbyte*)( (int)pThis + 2 ) = *(sbyte*)( (int)pOther + 2 );
			*(sbyte*)( (int)pThis + 3 ) = *(sbyte*)( (int)pOther + 3 );
			*(sbyte*)( (int)pThis + 4 ) = *(sbyte*)( (int)pOther + 4 );
			*(sbyte*)( (int)pThis + 5 ) = *(sbyte*)( (int)pOther + 5 );
			*(sbyte*)( (int)pThis + 6 ) = *(sbyte*)( (int)pOther + 6 );

			return pThis;
		}

#endregion
	}
}
