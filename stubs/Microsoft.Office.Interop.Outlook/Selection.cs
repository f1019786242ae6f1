// Stand-in for Microsoft.Office.Interop.Outlook.Selection: the items selected in an explorer.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
	public class Selection : IEnumerable
	{
		private readonly ArrayList items = new ArrayList();

		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Selects an item, as a user's click in the explorer does.
		/// </summary>
		public void Add(object item)
		{
			items.Add(item);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
