namespace SyriFen.Contacts
{
	/// <summary>
	/// Describes the operation that resulted in a PIM Changed event.
	/// </summary>
	public enum Operation
	{
		/// <summary>
		/// None is the default zero value when no operation applies.
		/// </summary>
		None,

		AddContact,
		CreateContact,
		CreateGroup,
		DestroyContact,
		DestroyGroup,
		MoveContact,
		MoveGroup,
		RemoveContact,
		UpdateContact,
		UpdateGroup,
		/// <summary>
		/// ResetDatabase and ChangeAccount affect the whole store, not a single item.
		/// </summary>
		ResetDatabase,
		ChangeAccount
	}
}
