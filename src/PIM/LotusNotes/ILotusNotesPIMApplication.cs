namespace SyriFen.PIM.LotusNotes
{
	/// <summary>
	/// Encapsulates a Lotus Notes PIM-provider application.
	/// </summary>
	public interface ILotusNotesPIMApplication : IPIMApplication
	{
		/// <summary>
		/// Reports the application version as a string.
		/// </summary>
		string GetAppVersion();
		/// <summary>
		/// Checks for an extension separate from IsInstalled.
		/// </summary>
		bool IsExtensionInstalled();
	}
}
