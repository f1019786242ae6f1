// Stand-in for Domino.ISession (the Lotus Notes/Domino COM classes, Interop.Domino). Lotus Notes cannot run here; the session's databases and notes.ini settings are plain objects a test or the host fills (see NotesSession).
namespace Domino
{
	public interface ISession
	{
		object AddressBooks { get; }
		string NotesVersion { get; }
		NotesName UserNameObject { get; }
		void Initialize(object Password);
		NotesDatabase GetDatabase(string Server, string DbFile, object CreateOnFail);
		string GetEnvironmentString(string Name, object IsSystem);
		void SetEnvironmentVar(string Name, object Value, object IsSystem);
	}
}
