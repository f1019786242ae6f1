namespace SyriFen.PIM.LotusNotes
{
	/// <summary>
	/// Provides API for unit test only. Do not use in release code.
	/// </summary>
	public sealed class TestFacility
	{
		private TestFacility(){}

        /// <summary>
        /// Creates the instance of the Lotus Notes PIM source for unit test.
        /// </summary>
        /// <param name="system">An INotesSessionProvider.</param>
		public static IPIMSource CreateSource(object system)
		{
			// The argument must implement INotesSessionProvider, or the cast throws
			// InvalidCastException.
			return new PIMSource((INotesSessionProvider)system);
		}
	}
}
