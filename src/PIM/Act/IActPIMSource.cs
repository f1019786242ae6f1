using SyriFen.PIM.Act;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Encapsulates an ACT! PIM source.
	/// </summary>
	public interface IActPIMSource
	{
		/// <summary>
		/// Adds a database with its file and credentials and returns it.
		/// </summary>
		IDatabase AddDatabase( string name, string filename, string username, string password );
		
		/// <summary>
		/// Gets the nested <see cref="DatabaseCollection"/> containing the collection of databases
		/// containing contact records.
		/// </summary>
		/// <value>
		/// The <see cref="DatabaseCollection"/> containing the databases to be used
		/// in the contacts operation.
		/// </value>
		DatabaseCollection Databases
		{
			// Databases holding contact records.
			get;
		}

		/// <summary>
		/// Occurs when a contact has been updated.
		/// </summary>
		event ActContactsDelegate ActUpdateContacts;
	}
}
