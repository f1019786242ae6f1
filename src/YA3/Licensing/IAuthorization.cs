using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for Authorization.
	/// </summary>
	public interface IAuthorization
	{
		/// <summary>
		/// Gets the license of the client attempting to Connect to the YA Server.
		/// </summary>
		SyriFen.Licensing.ILicense ClientLicense { get; }
		/// <summary>
		/// Gets the License of the LicensingServer.
		/// </summary>
		SyriFen.Licensing.ILicense ServerLicense { get; }
	}
}
