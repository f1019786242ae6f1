namespace SyriFen.PIM
{
	/// <summary>
	/// Represents a journal item.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent journal item.
	/// </para>
	/// </remarks>
	public interface IJournalItem : IItem
	{
		/// <summary>
		/// Gets the subject of the journal item.
		/// </summary>
		/// <value>
		/// The subject of the journal item.
		/// </value>
		string Subject
		{
			get;
		}

		/// <summary>
		/// Gets the content of the journal item.
		/// </summary>
		/// <value>
		/// The content of the journal item.
		/// </value>
		string Content
		{
			get;
		}

		/// <summary>
		/// Gets the recipients of the journal item.
		/// </summary>
		/// <value>
		/// A <see cref="EmailCollection"/> containing the recipients of the journal item.
		/// </value>
		EmailCollection Recipients
		{
			// An EmailCollection, like the other item types.
			get;
		}
	}
}
