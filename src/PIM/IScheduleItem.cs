namespace SyriFen.PIM
{
	/// <summary>
	/// Represents a schedule item.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent schedule item.
	/// </para>
	/// </remarks>
	public interface IScheduleItem : IItem
	{
		/// <summary>
		/// Gets the subject of the schedule item.
		/// </summary>
		/// <value>
		/// The subject of the schedule item.
		/// </value>
		string Subject
		{
			get;
		}

		/// <summary>
		/// Gets the content of the schedule item.
		/// </summary>
		/// <value>
		/// The content of the schedule item.
		/// </value>
		string Content
		{
			get;
		}

		/// <summary>
		/// Gets the recipients of the schedule item.
		/// </summary>
		/// <value>
		/// A <see cref="EmailCollection"/> containing the recipients of the schedule item.
		/// </value>
		EmailCollection Recipients
		{
			// An EmailCollection of recipients.
			get;
		}
	}
}
