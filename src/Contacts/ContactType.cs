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
		Global = 5,

		/// <summary>
		/// A person contact; KM search takes all its phones, e-mails and IM logins.
		/// </summary>
		Person = 6,

		/// <summary>
		/// A home phone, e-mail or IM login.
		/// </summary>
		Home = 7,

		/// <summary>
		/// A business phone, e-mail or IM login.
		/// </summary>
		Business = 8,

		/// <summary>
		/// A phone, e-mail or IM login that is neither home nor business.
		/// </summary>
		Other = 9,

		/// <summary>
		/// A phone, e-mail or IM login with a user-defined label.
		/// </summary>
		Custom = 10,

		/// <summary>
		/// A Yahoo contact; its ForeignKey identifies it.
		/// </summary>
		Yahoo = 11
	}
}
