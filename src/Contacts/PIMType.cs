namespace SyriFen.Contacts
{
	/// <summary>
	/// Describes the type of PIM associated with an object
	/// </summary>
	public enum PIMType
	{
		/// <summary>
		/// Local PIMs use small values; corporate providers start at 0x100.
		/// </summary>
		Unspecified = 0,
		
		// Local PIMs
		Outlook     = 1,
		Act         = 2,
		GoldMine    = 3,
		LotusNotes  = 4,

		// Corporate Provider, namely a prepackaged LDAP server
		CorporateProvider = 0x100,
		/// <summary>
		/// Corporate providers are offsets from CorporateProvider, so ActiveDirectory is 0x101 and
		/// WAB is 0x104.
		/// </summary>
		ActiveDirectory = CorporateProvider + 1,
		LDAP = CorporateProvider + 2,
        Elderix3300 = CorporateProvider + 3,

        WAB = CorporateProvider+4,

    }
}
