namespace SyriFen.PIM.LotusNotes
{
	/// <summary>
	/// Encapsulates a Lotus Notes PIM source.
	/// </summary>
	public interface ILotusNotesPIMSource : IPIMSource
	{
		/// <summary>
		/// Gets an object encapsulating the PIM application to which the data source connects.
		/// </summary>
		/// <value>
		/// A <see cref="ILotusNotesPIMApplication"/>.
		/// </value>
		new ILotusNotesPIMApplication Application
		{
			// Hides the base Application with the Lotus Notes type.
			get;
		}
	}
}
