// Stand-in for Domino.EMBED_OBJECT (the Lotus Notes/Domino COM classes, Interop.Domino). The kinds of embedded object, with the type library's numbers.
namespace Domino
{
	public enum EMBED_OBJECT
	{
		EMBED_OBJECTLINK = 1452,
		EMBED_OBJECT = 1453,
		EMBED_ATTACHMENT = 1454
	}
}
