using System;
namespace SyriFen.Contacts
{
	/// <summary>
	/// Enum defining the contact type.
	/// </summary>
	public enum ContactType
	{
		/// <summary>
		/// Contact type can not be determined
		/// </summary>
		Unspecified = 0,

		/// <summary>
		/// A PIM contact
		/// </summary>
		PIM = 1,

		/// <summary>
		/// Personal (standard)
		/// </summary>
		Personal = 2,

		/// <summary>
		/// Corporate contact.
		/// </summary>
		Corporate = 3,

		/// <summary>
		/// Roamable contact.
		/// </summary>
		Roamable = 4,

		/// <summary>
		/// Global contact type.
		/// </summary>
		Global = 5
	}
}
