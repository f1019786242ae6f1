// Stand-in for Domino.IItem (the Lotus Notes/Domino COM classes, Interop.Domino). An item of a document.
namespace Domino
{
	public interface IItem
	{
		string Name { get; }
		object Values { get; set; }
	}
}
