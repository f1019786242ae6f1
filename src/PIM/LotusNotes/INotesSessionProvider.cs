namespace SyriFen.PIM.LotusNotes
{
	/// <summary>
	/// Provides a reference to the Lotus Notes COM interop NotesSession object.
	/// </summary>
	public interface INotesSessionProvider
	{
		/// <summary>
		/// Domino COM session; check IsInstalled first.
		/// </summary>
		Domino.NotesSession Session
		{
			get;
		}

		bool IsInstalled
		{
			get;
		}
	}
}
