/*
 * Walks the item records of a CollectionStream one at a time, reading each entry ID and resolving
 * it through the PIMSource. Reads continue from wherever the previous record ended, so the records
 * must be consumed in order.
 */
using System;
using System.IO;

namespace SyriFen.PIM.OutlookEx
{

	/// <summary>
	/// Summary description for EnumeratorStream.
	/// </summary>
	internal class EnumeratorStream : System.Collections.IEnumerator
	{
		private PIMSource source;
		private BinaryReader reader;
		private long offset;
		private int count;

		private object item;
		private int index = -1;

		public EnumeratorStream ( PIMSource source, Stream stream, long offset, int count )
		{
			this.source = source;
			this.reader = new BinaryReader ( stream );
			this.offset = offset;
			this.count = count;
		}

		#region IEnumerator Members

		public void Reset ()
		{
			index = -1;
		}

		public object Current
		{
			get
			{
				if ( index < 0 || index >= count )
				{
					throw new InvalidOperationException ();
				}

				return item;
			}
		}

		public bool MoveNext ()
		{
			// Stops at count so that repeated calls past the end do not keep increasing index.
			if ( index < count )
			{
				index++;
			}

			if ( index < count )
			{
				try
				{
					// Only the first record seeks, which is why Reset followed by MoveNext starts
					// again at the item data.
					if ( index == 0 )
					{
						reader.BaseStream.Position = offset;
					}

					reader.ReadInt32 (); // length of container

					// A byte count sets the field length, and the next field's byte count is
					// doubled.
					reader.ReadBytes ( reader.ReadByte () ); // 'ElementsContainer::CgdEntryId::rgdEntryId::abEntryID'

					reader.ReadBytes ( reader.ReadByte () * 2 ); // 'ElementsContainer::CgdEntryId::rgdEntryId::cch::abEntryID'
					
					byte [] entryID = reader.ReadBytes ( reader.ReadInt32 () );

					reader.ReadBytes ( 40 ); // tons of 0s

					item = source.GetObject ( entryID, false );

					return true;

				}
				catch ( System.Runtime.InteropServices.COMException cEx )
				{
					Tools.Log ( cEx );
				}
				catch ( IOException ioEx )
				{
					Tools.Log ( ioEx );
				}

				// A read or COM failure is logged and then ends the enumeration, so later MoveNext
				// calls return false.
				index = count;
			}

			return false;
		}

		#endregion

	}
}
