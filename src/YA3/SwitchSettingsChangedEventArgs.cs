using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IYASwitchSettingsService.SwitchSettingsChanged, raised when switch settings change.
  /// </summary>
  [Serializable]
  public class SwitchSettingsChangedEventArgs : EventArgs {
  }
}
