/*
 * Declares license administration: activation offline from a license key or online from an order
 * id, and a footprint string. It also lists licensed features and assigns features per user in
 * three forms, and returns Hashtable reports of user features, feature users, and available and
 * used seat counts.
 */
using System.Collections;
using SyriFen.Licensing;
using SyriFen.YA3;

namespace SyriFen.YA3 {
  public interface IYALicensingAdminService {
    void SubscribeToChanges(YALicensingAdminEventSink sink);

    void UnSubscribeToChanges(YALicensingAdminEventSink sink);

    void OfflineActivateLicense( string licenseKey );

    string GetFootprintForLicense();

    void OnlineActivateLicense( string orderId );

    IFeature[] GetLicensedFeatures();

    bool IsLicensed();

    void SetFeaturesForUser( int userId, IFeature[] features );

    void SetFeaturesForUsers( int[] userIds, IFeature[] features );

    /// <summary>
    /// Hashtable is untyped, so the key and value types of usersFeatures are not fixed by this
    /// signature.
    /// </summary>
    void SetFeaturesForUsers( Hashtable usersFeatures );

    Hashtable GetUserFeatures();

    Hashtable GetFeatureUsers();

    Hashtable GetAvailableSeatsCount();

    Hashtable GetUsedSeatsCount();
  }
}
