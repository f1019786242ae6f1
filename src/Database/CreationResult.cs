namespace SyriFen.Database
{
	/// <summary>
	/// This object is used to hold the
	/// results when creating a database.
	/// If no name is given the Result
	/// will be Failed, otherwise it holds
	/// the supplied result. It will also
	/// have the name of the database that was
	/// created.
	/// </summary>
	public class CreationResult
	{
		/// <summary>
		/// Creates a new instance of CreationResult
		/// </summary>
		/// <param name="result">The result of the
		/// created database from the worker method.</param>
		/// <param name="name">The name of the
		/// created database.</param>
		public CreationResult(CreationResultEnum result, string name)
		{
			this.Result = result;
			
			// An empty or null name overrides whatever result the caller passed. Even a success
			// becomes Failed, so FileName is never null and is empty only on failure.
			if (name != null && name != "")
				this.FileName = name;
			else
			{
				// Both readonly fields are set here because they cannot change after construction.
				Result = CreationResultEnum.Failed;
				FileName = "";
			}
		}

		/// <summary>
		/// Specifies how the database was created.
		/// </summary>
		public readonly CreationResultEnum Result;

		/// <summary>
		/// The name of the newly created
		/// database.
		/// </summary>
		public readonly string FileName;
	}
}
