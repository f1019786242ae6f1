namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Handles events raised by the IYALicensingSchemeService
	/// </summary>
	public delegate void LicensingSchemeEventHandler( object sender, YALicensingSchemeEventArgs args );

	/// <summary>
	/// Defines the interface for interacting with the YALicensingSchemeService
	/// </summary>
	public interface IYALicensingSchemeService
	{
		/// <summary>
		/// Fires when YALicensingSchemes are added.
		/// </summary>
		event LicensingSchemeEventHandler SchemesAdded;

		/// <summary>
		/// Fires when YALicensingSchemes are updated.
		/// </summary>
		event LicensingSchemeEventHandler SchemesUpdated;

		/// <summary>
		/// Fires when YALicensingSchemes are deleted.
		/// </summary>
		event LicensingSchemeEventHandler SchemesDeleted;

		/// <summary>
		/// Gets the scheme id that represents all features.
		/// </summary>
		/// <returns></returns>
		string GetReservedAllFeaturesSchemeID();

		/// <summary>
		/// Gets the scheme id that represents no access.
		/// </summary>
		/// <returns></returns>
		string GetReservedNoFeaturesSchemeID();

		/// <summary>
		/// Get a licencing scheme based upon its ID.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		SyriFen.Licensing.ILicensingScheme GetScheme( string id );
    
		/// <summary>
		/// Gets all available licensing schemes installed on a particular installation.
		/// </summary>
		/// <returns></returns>
		SyriFen.Licensing.ILicensingScheme[] GetAllSchemes();

		/// <summary>
		/// Adds a licensing scheme to the existing set of installed schemes.
		/// </summary>
		/// <param name="scheme"></param>
		void AddScheme( SyriFen.Licensing.ILicensingScheme scheme );
    
		/// <summary>
		/// Adds a set of licensing schemes to the existing set of installed schemes.
		/// </summary>
		/// <param name="schemes"></param>
		void AddSchemes( SyriFen.Licensing.ILicensingScheme[] schemes );

		/// <summary>
		/// Updates a scheme identified by its id by overwriting it with the given scheme.
		/// Fires the SchemesUpdated event with the given scheme as a parameter.
		/// </summary>
		/// <param name="scheme">The new schemde with an id matching an installed scheme.</param>
		void UpdateScheme( SyriFen.Licensing.ILicensingScheme scheme );
    
		/// <summary>
		/// Replaces a set of schemes with another set of Schemes identified by their ids by overwriting it with the given scheme.
		/// Fires the SchemesUpdated event with the given schemes as a parameter.
		/// </summary>
		/// <param name="schemes">The new schemes with id's matching installed schemes.</param>
		void UpdateSchemes( SyriFen.Licensing.ILicensingScheme[] schemes );

		/// <summary>
		/// Deletes a scheme refered by the given scheme's id.
		/// </summary>
		/// <param name="scheme"></param>
		void DeleteScheme( SyriFen.Licensing.ILicensingScheme scheme );

		/// <summary>
		/// Deletes a set of schemes refered to by the given schemes' ids.
		/// </summary>
		/// <param name="schemes"></param>
		void DeleteSchemes( SyriFen.Licensing.ILicensingScheme[] schemes );

	}
}
