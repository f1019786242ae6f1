using SyriFen.Contacts;

namespace SyriFen.PIM
{
	/// <summary>
	/// Represents a calendar item.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent calendar item.
	/// </para>
	/// </remarks>
	public interface ICalendarItem : IItem
	{
		/// <summary>
		/// Gets the subject of the calendar item.
		/// </summary>
		/// <value>
		/// The subject of the calendar item.
		/// </value>
		string Subject
		{
			// Subject, Content and Location are plain text supplied by the PIM in use.
			get;
		}

		/// <summary>
		/// Gets the content of the calendar item.
		/// </summary>
		/// <value>
		/// The content of the calendar item.
		/// </value>
		string Content
		{
			get;
		}

		/// <summary>
		/// Gets the location of the calender item.
		/// </summary>
		/// <value>
		/// The location of the calendar item.
		/// </value>
		string Location
		{
			get;
		}

		/// <summary>
		/// Gets the organizer of the calendar item.
		/// </summary>
		/// <value>
		/// The organizer of the calendar item.
		/// </value>
		IEmail Organizer
		{
			// A single address, unlike Recipients, which is a collection.
			get;
		}

		/// <summary>
		/// Gets the recipients of the calendar item.
		/// </summary>
		/// <value>
		/// A <see cref="EmailCollection"/> containing the recipients of the calendar item.
		/// </value>
		EmailCollection Recipients
		{
			// Recipients of the item as an EmailCollection, not separate strings.
			get;
		}
	}
}
