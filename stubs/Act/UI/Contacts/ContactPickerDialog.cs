// Stand-in for the ACT! SDK: Act.UI.Contacts.ContactPickerDialog, a dialog to pick contacts from a list.
using System.Windows.Forms;
using Act.Framework.Contacts;

namespace Act.UI.Contacts
{
	public class ContactPickerDialog : Form
	{
		private readonly ContactList contacts;
		private readonly CheckedListBox list = new CheckedListBox();

		public ContactPickerDialog(ActApplication app, ContactList contacts, ContactList selectedContacts)
		{
			this.contacts = contacts;
			list.Dock = DockStyle.Fill;
			list.CheckOnClick = true;
			foreach (Contact contact in contacts)
				list.Items.Add(contact.FullName, selectedContacts != null && selectedContacts.Contains(contact));
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Dock = DockStyle.Bottom;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Dock = DockStyle.Bottom;
			Controls.Add(list);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The contacts checked in the list.
		/// </summary>
		public ContactList SelectedContacts
		{
			get
			{
				ContactList selected = new ContactList();
				foreach (int index in list.CheckedIndices)
					selected.Add(contacts[index]);
				return selected;
			}
		}
	}
}
