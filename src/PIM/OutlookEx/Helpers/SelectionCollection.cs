/*
 * Presents whatever SelectionEnumerator yields as a non-synchronized ICollection. Each
 * GetEnumerator call and each Count read builds a fresh SelectionEnumerator, and CopyTo fills the
 * target array by enumerating this collection.
 */
using System;
using System.ComponentModel.Design;
using System.Collections;

namespace SyriFen.PIM.OutlookEx.Helpers
{
	internal class SelectionCollection : ICollection
	{
		public SelectionCollection()
		{
		}
		
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public int Count
		{
			get
			{
				SelectionEnumerator x = new SelectionEnumerator();
				try
				{
					return x.Count;
				}
				finally
				{
					x.Reset();
				}
			}
		}

		public void CopyTo( Array array, int index )
		{
			if( array == null )
				throw new ArgumentNullException( "array" );

			// Items are written to consecutive slots from index onward, so an array too short
			// fails partway after the earlier slots are filled.
			foreach( object o in this )
				array.SetValue( o, index++ );
		}

		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new SelectionEnumerator();
		}
	}
}
