/*
 * Declares admin-side ACD settings access for both settings generations. Change notification uses
 * sink objects, which are registered and removed through a paired call rather than a .NET event,
 * alongside get and set of server settings and a client settings read.
 */
using SyriFen.YA3.ACD;

namespace SyriFen.YA3 {
  public interface IACDSettingsAdminService {
    void SubscribeToChanges( ACDSettingsAdminEventSink sink );
    void UnSubscribeToChanges( ACDSettingsAdminEventSink sink );
    void SetACDSettings( IACDSettings settings );
    IACDSettings GetACDClientSettings();
    IACDSettings GetACDSettings();
  }

  public interface IACDSettings2AdminService {
    void SubscribeToChanges( ACDSettings2AdminEventSink sink );
    void UnSubscribeToChanges( ACDSettings2AdminEventSink sink );
    void SetACDSettings2( IACDSettings2 settings );
    IACDSettings2 GetACDClientSettings2();
    IACDSettings2 GetACDSettings2();
  }
}
