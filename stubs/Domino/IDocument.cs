// Stand-in for Domino.IDocument (the Lotus Notes/Domino COM classes, Interop.Domino). A document and its items.
namespace Domino
{
	public interface IDocument
	{
		string UniversalID { get; }
		string NotesURL { get; }
		bool HasItem(string ItemName);
		NotesItem GetFirstItem(string Name);
		object GetItemValue(string ItemName);
		NotesItem ReplaceItemValue(string ItemName, object Value);
		NotesRichTextItem CreateRichTextItem(string Name);
	}
}
