// Stand-in for Domino.IDatabase (the Lotus Notes/Domino COM classes, Interop.Domino). A Notes database: its documents and views.
namespace Domino
{
	public interface IDatabase
	{
		string Server { get; }
		string FilePath { get; }
		string FileName { get; }
		string Title { get; }
		string ReplicaID { get; }
		bool IsOpen { get; }
		bool IsPrivateAddressBook { get; }
		bool IsPublicAddressBook { get; }
		object Views { get; }
		void Open();
		NotesView GetView(string Name);
		NotesDocument GetDocumentByUNID(string Unid);
		NotesDocument CreateDocument();
	}
}
