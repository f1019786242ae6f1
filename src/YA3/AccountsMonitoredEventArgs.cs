using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IYAServerTelephonyService.AccountsMonitored and AccountsUnMonitored, raised when accounts start or stop being monitored.
  /// </summary>
  [Serializable]
  public class AccountsMonitoredEventArgs : EventArgs {
  }
}
