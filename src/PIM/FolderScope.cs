namespace SyriFen.PIM
{
	/// <summary>
	/// Specifies the scope of a folder in a PIM source.
	/// </summary>
	public enum FolderScope
	{
		/// <summary>
		/// Values are explicit, so reordering members keeps stored numbers stable.
		/// </summary>
		Global = 0,
		Personal = 1,
		Shared = 2,
		Unknown = 3
	}
}
