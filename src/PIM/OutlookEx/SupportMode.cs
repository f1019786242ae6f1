namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Specifies the support mode of the Outlook data source.
	/// </summary>
	public enum SupportMode
	{
		/// <summary>
		/// The data source objects from within the PIM-independent storage model
		/// to be able to access/modify custom fields (or tags) in the recipient
		/// address book.
		/// </summary>
		AddressBookCustomTags = 1,
		/// <summary>
		/// The data source allows path-independent structured storages
		/// to be able to access/modify custom fields (or tags) in the message store.
		/// </summary>
		MessageStoreCustomTags = 2
	}
}
