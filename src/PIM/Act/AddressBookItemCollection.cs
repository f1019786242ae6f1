/*
 * Exposes an address book folder's items as an ICollection without holding them: each enumeration
 * creates a fresh AddressBookItemEnumerator, which fetches contacts and companies from the service
 * at that moment. Count reports the value stored at construction, zero; the items themselves are
 * only known by enumerating.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.Act
{
	class AddressBookItemCollection : ICollection
	{
		private readonly object syncRoot;
		private readonly IFolder parent;
		private readonly int count;
		private readonly object framework;
		private readonly IActServiceProvider service;

		internal AddressBookItemCollection(IFolder parent, object frmwk, IActServiceProvider svc)
		{
			service = svc;
			this.parent = parent;
			syncRoot = new object();
			framework = frmwk;
			count = 0;
		}

		public void CopyTo(AddressBookItem[] array, int index)
		{
			((ICollection)this).CopyTo(array,index);
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get {return false;}
		}

		public int Count
		{
			get {return count;}
		}

		/// <summary>
		/// Enumerates and writes items from index onward; a null array or negative index copies
		/// nothing, and an array too short for the items makes SetValue throw.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			if(array != null && index >= 0)
			{
				int ix = index;
				foreach(IItem item in this)
				{
					array.SetValue(item,ix++);
				}
			}
		}

		public object SyncRoot
		{
			get { return syncRoot;}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return new AddressBookItemEnumerator(parent, framework, service);
		}

		#endregion
	}
}
