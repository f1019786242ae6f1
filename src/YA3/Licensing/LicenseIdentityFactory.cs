using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for LicenseIdentityFactory.
	/// </summary>
	public class LicenseIdentityFactory
	{
		/// <summary>
		/// Returns the default YAClient license for the specified product.
		/// </summary>
		/// <returns></returns>
		public static ILicenseIdentity CreateYAClientLicenseIdentity()
		{
			// Only the client identity carries a user name, taken from the current user. The
			// server and licensing server identities use an empty string and do not depend on who
			// runs them.
			return new LicenseIdentity( Globals.YAClientProductId, Globals.YAClientVersion, UserInfo.CurrentUserFullName );
		}
		/// <summary>
		/// Returns the default YAServer license for the specified product.
		/// </summary>
		/// <returns></returns>
		public static ILicenseIdentity CreateYAServerLicenseIdentity()
		{
			return new LicenseIdentity( Globals.YAServerProductId, Globals.YAServerVersion, "" );
		}
		/// <summary>
		/// Returns the default YALicensingServer license for the specified product.
		/// </summary>
		/// <returns></returns>
		public static ILicenseIdentity CreateYALicensingServerLicenseIdentity()
		{
			return new LicenseIdentity( Globals.YALicensingServerProductId, Globals.YALicensingServerVersion, "" );
		}
	}
}
