using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IYAServerSettingsService.SettingsChanged, raised when the YA server settings change.
  /// </summary>
  [Serializable]
  public class YAServerSettingChangedEventArgs : EventArgs {
  }
}
