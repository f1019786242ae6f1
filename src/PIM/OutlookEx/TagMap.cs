/*
 * Maps property tags to replacement tags, with both sides normalized by MAPITag.ToType with zero.
 * The indexer binary-searches only the used entries, so Sort must run after the last Add. An
 * unmapped key comes back unchanged.
 */
using System;
using MAPISharp;

namespace SyriFen.PIM.OutlookEx
{
	internal class TagMap
	{
		int[] keys;
		int[] vals;
		int used;

		public TagMap( int max )
		{
			keys = new int[max];
			vals = new int[max];
			used = 0;
		}

		public int this[int key]
		{
			get
			{
				int index = Array.BinarySearch( keys, 0, used, MAPITag.ToType(key, 0) );
				if( index < 0 )
					return key;
				else
					return MAPITag.ToType( vals[index], key );
			}
		}

		public void Add( int key, int val )
		{
			// Past the capacity given to the constructor, this throws IndexOutOfRangeException.
			keys[used] = MAPITag.ToType( key, 0 );
			vals[used] = MAPITag.ToType( val, 0 );
			++used;
		}

		public void Sort()
		{
			Array.Sort( keys, vals, 0, used );
		}
	}
}
