namespace SyriFen.Database
{
	/// <summary>
	/// The possible results of the setup procedure on startup
	/// </summary>
	public enum CreationResultEnum
	{
		/// <summary>
		/// Reports whether startup setup created a database, found one, or failed.
		/// </summary>
		NewOneCreated,
		OneExisting,
		Failed,
		Unknown
	}
}
