namespace SyriFen.PIMFramework.Interfaces
{
	/// <summary>
	/// Types recognized by contacts service
	/// </summary>
	internal enum FolderTypes
	{
		/// <summary>
		/// AddressBook is currently the only folder type.
		/// </summary>
		AddressBook
	}
	/// <summary>
	/// Types recognized by contacts service
	/// </summary>
	internal enum FolderScope
	{
		Personal
	}
}
