using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IACDService2.ACDSettings2Changed, raised when the ACD settings (version 2) change.
  /// </summary>
  [Serializable]
  public class ACDSettings2ChangedEventArgs : EventArgs {
  }
}
