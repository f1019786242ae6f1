using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IYAServerSettingsService.YASyncSettingsChanged, raised when directory sync settings change.
  /// </summary>
  [Serializable]
  public class YASyncSettingsChangedEventArgs : EventArgs {
  }
}
