using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// Argument of IYAAccountService.AccountsChanged, raised when account information changes.
  /// </summary>
  [Serializable]
  public class AccountChangedEventArgs : EventArgs {
  }
}
