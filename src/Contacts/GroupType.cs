namespace SyriFen.Contacts
{
	/// <summary>
	/// Enum defining the group type.
	/// </summary>
	public enum GroupType
	{
		/// <summary>
		/// Group type can not be determined
		/// </summary>
		Unspecified = 0,

		/// <summary>
		/// Personal group
		/// </summary>
		Personal = 1,

		/// <summary>
		/// Corporate group.
		/// </summary>
		Corporate = 2,

		/// <summary>
		/// Roamable group.
		/// </summary>
		Roamable = 3
	}
}
