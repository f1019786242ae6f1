using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IACDService.ACDSettingsChanged, raised when the ACD settings change.
  /// </summary>
  [Serializable]
  public class ACDSettingsChangedEventArgs : EventArgs {
  }
}
