namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Encapsulates an ACT! database.
	/// </summary>
	public interface IDatabase
	{
		/// <summary>
		/// Name, file and credentials used to log on to the database.
		/// </summary>
		string Name { get; set; }
		
		string FileName { get; set; }

		string UserName { get; set; }

		string Password { get; set; }
	}
}
