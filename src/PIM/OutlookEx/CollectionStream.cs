/*
 * Presents a binary stream of entry IDs as a read-only collection. The constructor reads a header
 * holding the parent folder ID, a skipped length-prefixed block and a fixed 12-byte marker, then
 * the item count, and records where the items begin. Each enumeration builds a fresh
 * EnumeratorStream over a new OverlayStream that shares the sync lock, and that enumerator
 * resolves the IDs through the PIMSource.
 */
using System;
using System.IO;

using SyriFen.PIM.InteropServices;

namespace SyriFen.PIM.OutlookEx
{

	/// <summary>
	/// Summary description for CollectionStream.
	/// </summary>
	internal class CollectionStream : System.Collections.ICollection
	{
		private object sync = new object();

		private PIMSource source;
		private Stream stream;
		private long offset;
		private int count;
		private IFolder folder;

		public CollectionStream ( PIMSource source, Stream stream )
		{
			this.source = source;
			this.stream = stream;

			BinaryReader reader = new BinaryReader ( GetOverlayStream () );

			// The header starts with an Int32 byte count, followed by that many bytes of folder
			// ID.
			byte [] parentFolderID = reader.ReadBytes ( reader.ReadInt32 () );

			reader.ReadBytes ( reader.ReadInt32 () ); // unknown
			reader.ReadBytes ( 12 ); // '6345FA64 1F0701A5 00000000' + CR LF + NULL

			count = reader.ReadInt32 (); // number of values in stream
			// This is where the first item begins; every enumerator seeks back here on its first
			// MoveNext.
			offset = stream.Position;

			folder = source.GetObject ( parentFolderID, false ) as IFolder;
		}

		private Stream GetOverlayStream ()
		{
			return new OverlayStream ( sync, stream );
		}

		public IFolder Folder
		{
			get
			{
				return folder;
			}
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			if ( array == null )
			{
				throw new System.ArgumentNullException ( "array" );
			}

			// Copies by enumerating, so a record that fails to read stops the copy early, and the
			// array's own bounds checks are the only range check.
			foreach ( object item in this )
			{
				array.SetValue ( item, index++ );
			}
		}

		public object SyncRoot
		{
			get
			{
				return sync;
			}
		}

		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator ()
		{
			return new EnumeratorStream ( source, GetOverlayStream (), offset, count );
		}

		#endregion

	}
}
