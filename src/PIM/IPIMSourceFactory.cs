namespace SyriFen.PIM
{
	/// <summary>
	/// Creates <see cref="IPIMSource"/> implementations.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A <see cref="IPIMSourceFactory"/> implementation enumerates the available data source types.
	/// </para>
	/// </remarks>
	public interface IPIMSourceFactory
	{
		/// <summary>
		/// Gets the name of the PIM for which this connection is valid.
		/// </summary>
		/// <value>
		/// The name of the PIM.
		/// </value>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets the display name of the PIM for which this connection is valid.
		/// </summary>
		/// <value>
		/// The display name of the PIM.
		/// </value>
		string DisplayName
		{
			get;
		}

		/// <summary>
		/// Gets the object encapsulating the PIM application to which the data source connects.
		/// </summary>
		/// <value>
		/// An <see cref="IPIMApplication"/>.
		/// </value>
		IPIMApplication Application
		{
			// Lets callers check Category and IsInstalled before creating any source.
			get;
		}

		/// <summary>
		/// Creates a data source of this type.
		/// </summary>
		/// <param name="name">The unique descriptive name of the connection.</param>
		/// <returns>A <see cref="IPIMSource"/> implementation.</returns>
		IPIMSource Create( string name );
	}
}
