// Stand-in for Microsoft.Office.Interop.Outlook.MAPIFolder (Outlook automation): a folder of the
// store and its items.
namespace Microsoft.Office.Interop.Outlook
{
	public class MAPIFolder
	{
		private readonly Items items;

		public MAPIFolder(string name)
		{
			Name = name;
			items = new Items(this);
		}

		public string Name { get; private set; }

		public Items Items
		{
			get { return items; }
		}
	}
}
