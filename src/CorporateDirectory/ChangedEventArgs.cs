using SyriFen.Contacts;


namespace SyriFen.CorporateDirectory
{
	/// <summary>
	/// Contacts that were added, changed or deleted.
	/// </summary>
	public class ChangedEventArgs
	{
		/// <summary>
		/// Any of these arrays may be left null by the producer.
		/// </summary>
		public IContact[] newContacts;
		public IContact[] changedContacts;
		public IContact[] deletedContacts;

		public ChangedEventArgs()
		{
		}
	}
}
