using System.Windows.Forms;
namespace SyriFen.PIMFramework.Services
{
	/// <summary>
	/// Used to describe overall import progress
	/// </summary>
	public enum ImportStage
	{
		/// <summary>
		/// Stages run in order: Importing, then Saving, then Done.
		/// </summary>
		Importing,
		Saving,
		Done
	}
	
	/// <summary>
	/// Interface for interacting with import UI
	/// </summary>
	public interface IImportController
	{
		/// <summary>
		/// Sets the upating import status
		/// </summary>
		ImportStatus Status {set;}
		
		/// <summary>
		/// gets whether the user clicked cancel
		/// </summary>
		bool Cancel {get;}
	}
}
