// Stand-in for Microsoft.Office.Interop.Outlook.Recipient (Outlook automation): one address book
// entry of the store.
namespace Microsoft.Office.Interop.Outlook
{
	public class Recipient
	{
		private readonly AddressEntry addressEntry;

		public Recipient(string entryID, string name)
		{
			EntryID = entryID;
			addressEntry = new AddressEntry(entryID, name);
		}

		public string EntryID { get; private set; }

		public string Name
		{
			get { return addressEntry.Name; }
		}

		public AddressEntry AddressEntry
		{
			get { return addressEntry; }
		}
	}
}
