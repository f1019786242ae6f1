// Stand-in for the ACT! SDK: Act.Framework.Contacts.ContactFieldDescriptor, a contact field.
namespace Act.Framework.Contacts
{
	public class ContactFieldDescriptor : FieldDescriptor
	{
		public ContactFieldDescriptor(string realName) : base(realName)
		{
		}
	}
}
