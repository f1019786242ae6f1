namespace SyriFen.Contacts
{
	/// <summary>
	/// The <c>ExtensionType</c> enum specifies the type of <i>extension</i>
	/// found in an E.164 telephone number string.
	/// </summary>
	public enum ExtensionType
	{
		/// <summary>
		/// There is no extension in use.
		/// </summary>
		None = 0,
		/// <summary>
		/// An extension controlled by the local PBX will be found in the Extension property.
		/// </summary>
		Extension = 1,
		/// <summary>
		/// An ISDN subaddress to be interpreted by the PSTN.
		/// </summary>
		ISDNSubaddress = 2
	}
}
