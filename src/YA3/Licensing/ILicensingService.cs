using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for ILicensingService.
	/// </summary>
	public interface ILicensingService
	{
		/// <summary>
		/// Determines if the server is properly licensed to withstand the provided clientLicense.
		/// The client license also needs to be determined to be capable of withstanding the serverLicense.
		/// Returns true only when both the client and server licenses are properly licensed w. respect to each other.
		/// </summary>
		/// <returns></returns>
		IAuthorization Authorize( SyriFen.Licensing.ILicense serverLicense, int userID, SyriFen.Licensing.ILicense clientLicense );

		/// <summary>
		/// Updates the license with the given license.
		/// </summary>
		/// <param name="license"></param>
		void UpdateLicense( string license );

		/// <summary>
		/// Gets the currently licensed features.
		/// </summary>
		/// <returns></returns>
		SyriFen.Licensing.IFeature[] GetLicensedFeatures();

		/// <summary>
		/// Determines if the server is properly licensed.
		/// </summary>
		/// <returns></returns>
		bool IsLicensed();

		/// <summary>
		/// Returns the server license.
		/// </summary>
		/// <param name="serverLicense"></param>
		/// <returns></returns>
		SyriFen.Licensing.ILicense GetServerLicense( SyriFen.Licensing.ILicense serverLicense );
	}
}
