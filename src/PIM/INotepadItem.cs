namespace SyriFen.PIM
{
	/// <summary>
	/// Represents a notepad item.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This interface represents a PIM-independent notepad item.
	/// </para>
	/// </remarks>
	public interface INotepadItem : IItem
	{
		/// <summary>
		/// Gets the content of the notepad item.
		/// </summary>
		/// <value>
		/// The content of the notepad item.
		/// </value>
		string Content
		{
			get;
		}
	}
}
