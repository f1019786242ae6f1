// Stand-in for Microsoft.Office.Interop.Outlook.AddressEntry (Outlook automation): the entry of a
// recipient; Details shows its name and address in a message box, as Outlook shows its details dialog.
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Outlook
{
	public class AddressEntry
	{
		public AddressEntry(string id, string name)
		{
			ID = id;
			Name = name;
			Address = string.Empty;
		}

		public string ID { get; private set; }

		public string Name { get; set; }

		public string Address { get; set; }

		public void Details(object HWnd)
		{
			MessageBox.Show(Name + "\n" + Address, Name);
		}
	}
}
