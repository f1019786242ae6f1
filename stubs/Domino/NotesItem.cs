// Stand-in for Domino.NotesItem (the Lotus Notes/Domino COM classes, Interop.Domino). An item: a name and an array of values.
namespace Domino
{
	public class NotesItem : IItem
	{
		public NotesItem(string name)
		{
			Name = name;
			Values = new object[0];
		}

		public string Name { get; private set; }

		public object Values { get; set; }
	}
}
