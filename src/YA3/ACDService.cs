/*
 * Declares two parallel ACD settings services, one over IACDSettings and one over IACDSettings2,
 * each with a change event, server and client getters, and a save call. As separate interfaces,
 * either can be implemented without the other.
 */
using SyriFen.YA3.ACD;

namespace SyriFen.YA3 {
  public delegate void ACDSettingsChangedHandler( object sender, ACDSettingsChangedEventArgs args );
  public delegate void ACDSettings2ChangedHandler( object sender, ACDSettings2ChangedEventArgs args );

  public interface IACDService {
    event ACDSettingsChangedHandler ACDSettingsChanged;
    IACDSettings GetSettings();
    IACDSettings GetClientSettings();
    void SaveSettings( IACDSettings settings );
  }

  public interface IACDService2 {
    event ACDSettings2ChangedHandler ACDSettings2Changed;
    IACDSettings2 GetSettings2();
    IACDSettings2 GetClientSettings2();
    void SaveSettings2( IACDSettings2 settings );
  }
}
