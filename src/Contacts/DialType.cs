namespace SyriFen.Contacts
{
	/// <summary>
	/// The dial type of a phone number. e.g. a SIP address needs to use SipCall() instead of
	/// setting it with a :; at the end of the string used to make a phone call.
	/// </summary>
	public enum DialType
	{
		/// <summary>
		/// Phone numbers are dialed as strings; SIP addresses need a separate call path.
		/// </summary>
		Phone = 0,
		SIP = 1
	}
}
