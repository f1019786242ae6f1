namespace SyriFen.YA3 {

	/// <summary>
	/// The directory type.
	/// </summary>
	public enum YASyncType
	{
		/// <summary>
		/// No external directory.
		/// </summary>
		None,

		/// <summary>
		/// external AD.
		/// </summary>
		ActiveDirectory,

		/// <summary>
		/// LDAP.
		/// </summary>
		LDAP,

		/// <summary>
		/// Elderix3300
		/// </summary>
		Elderix3300
	}
}
