using System.IO;

namespace SyriFen.PIM
{
	/// <summary>
	/// Summary description for IAttachment.
	/// </summary>
	public interface IAttachment
	{
		/// <summary>
		/// Gets the name of the attachment.
		/// </summary>
		/// <value>
		/// The name of the attachment.
		/// </value>
		string Name
		{
			// Used as the attachment's display name.
			get;
		}
			
		/// <summary>
		/// Copies the attachment data to a file.
		/// </summary>
		/// <param name="target">The path and name of the file to which to copy the data.</param>
		void Copy( string target );

		/// <summary>
		/// Opens a stream containing the attachment data for read access.
		/// </summary>
		/// <returns>
		/// <para>
		/// An object descending from <see cref="System.IO.Stream"/> for accessing the data.
		/// </para>
		/// </returns>
		Stream Open();
	}
}
