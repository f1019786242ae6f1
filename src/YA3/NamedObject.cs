using System;

namespace SyriFen.YA3 {
  /// <summary>
  /// What IYAServerSettingsService.GetActiveSyncObject hands back: the directory sync the server
  /// is running.
  /// </summary>
  [Serializable]
  public class NamedObject {
  }
}
