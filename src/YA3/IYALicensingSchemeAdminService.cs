using System;
using SyriFen.Licensing;

namespace SyriFen.YA3 {

  /// <summary>
  /// Interface defining the license scheme administration functionality
  /// </summary>
  public interface IYALicensingSchemeAdminService {
    
    /// <summary>
    /// Sinks subscribed here are told when schemes are added, changed or deleted.
    /// </summary>
    void SubscribeToChanges(YALicensingSchemeAdminSink sink);

    void UnSubscribeToChanges(YALicensingSchemeAdminSink sink);

    /// <summary>
    /// Retrieves the reserved scheme ID representing unlimited access to
    /// all features that are currently supported or will be supported in the 
    /// future.
    /// </summary>
    /// <returns>String that represents the scheme ID</returns>
    string GetReservedAllFeaturesSchemeID();

    /// <summary>
    /// Retrieves the reserved scheme ID representing no access to 
    /// future or current features. This scheme is assigned to a user
    /// when a specific scheme ID is not assigned to a contact.
    /// </summary>
    /// <returns>Reserved licensing ID representing no features </returns>
    string GetReservedNoFeaturesSchemeID();

    /// <summary>
    /// Gets the licensing scheme for the given scheme ID
    /// </summary>
    /// <param name="id">id of the licensing scheme for which the information is required</param>
    /// <returns>Scheme information pertaining to the scheme ID. Null if not found.</returns>
    ILicensingScheme GetScheme( string id );

    /// <summary>
    /// Gets all  the licensing schemes in the system
    /// </summary>
    /// <returns>All schemes in the system</returns>
    ILicensingScheme[] GetAllSchemes();

    /// <summary>
    /// Adds a license scheme to the licensing database
    /// </summary>
    /// <param name="scheme">Licensing scheme information to add</param>
    void AddScheme( ILicensingScheme scheme );

    /// <summary>
    /// Adds a number of license scheme to the licensing database
    /// </summary>
    /// <param name="schemes">Licening scheme informations to add</param>
    void AddSchemes( ILicensingScheme[] schemes );

    /// <summary>
    /// Modifies the license scheme in the licensing database based on PK.
    /// </summary>
    /// <param name="scheme">Modified Licensing scheme information</param>
    void UpdateScheme( ILicensingScheme scheme );

    /// <summary>
    /// Updates a number of license scheme in the licensing database based in PK
    /// </summary>
    /// <param name="schemes">Updated scheme information</param>
    void UpdateSchemes( ILicensingScheme[] schemes );

    /// <summary>
    /// Deletes the license scheme from the licensing database.
    /// </summary>
    /// <param name="scheme">Scheme to be removed from the database</param>
    void DeleteScheme( ILicensingScheme scheme );

    /// <summary>
    /// Deletes all the license schemes from the liecesing database.
    /// </summary>
    /// <param name="schemes">Schemes to be deleted from the database</param>
    void DeleteSchemes( ILicensingScheme[] schemes );
  }
}
