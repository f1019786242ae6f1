using System;
using System.Collections;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Contacts the ACT! plug-in sent: an export chosen by the user (IsUpdate false) or a change
	/// made in ACT! to a contact (IsUpdate true). AddressBookItems holds IAddressBookItem objects.
	/// </summary>
	public class ActContactsEventArgs : EventArgs
	{
		private readonly bool isUpdate;
		private readonly IList addressBookItems;

		public ActContactsEventArgs( bool isUpdate, IList addressBookItems )
		{
			this.isUpdate = isUpdate;
			this.addressBookItems = addressBookItems;
		}

		public bool IsUpdate
		{
			get { return isUpdate; }
		}

		public IList AddressBookItems
		{
			get { return addressBookItems; }
		}
	}
}
