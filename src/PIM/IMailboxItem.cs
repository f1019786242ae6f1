using SyriFen.Contacts;

namespace SyriFen.PIM
{
	/// <summary>
	/// Represents an mailbox item.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent mailbox item.
	/// </para>
	/// </remarks>
	public interface IMailboxItem : IItem
	{
		/// <summary>
		/// Gets the content of the mailbox item.
		/// </summary>
		/// <value>
		/// The content of the mailbox item.
		/// </value>
		string Content
		{
			get;
		}

		/// <summary>
		/// Gets the subject of the mailbox item.
		/// </summary>
		/// <value>
		/// The subject of the mailbox item.
		/// </value>
		string Subject
		{
			get;
		}

		/// <summary>
		/// Gets the attachments of the mailbox item.
		/// </summary>
		/// <value>
		/// The collection of atachments of the mailbox item.
		/// </value>
		AttachmentCollection Attachments
		{
			// Attachments are IAttachment objects inside an AttachmentCollection.
			get;
		}

		/// <summary>
		/// Gets the recipients of the mailbox item.
		/// </summary>
		/// <value>
		/// A <see cref="EmailCollection"/> containing the recipients of the mailbox item.
		/// </value>
		EmailCollection Recipients
		{
			get;
		}

		/// <summary>
		/// Gets the message originator of the mailbox item.
		/// </summary>
		/// <value>
		/// A <see cref="IEmail"/> containing the message originator of the mailbox item.
		/// </value>
		IEmail Originator
		{
			// The sender, as a single IEmail.
			get;
		}
	}
}
