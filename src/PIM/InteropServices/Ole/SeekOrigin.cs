namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Enumerates the OLE seek origin.
	/// </summary>
	public enum SeekOrigin
	{
		/// <summary>
		/// The beginning of the stream.
		/// </summary>
		Set = 0,
		/// <summary>
		/// The current position in a seek pointer.
		/// </summary>
		Current = 1,
		/// <summary>
		/// The end of the stream.
		/// </summary>
		End = 2
	}
}
