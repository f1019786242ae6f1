/*
 * Holds LDAP import settings: attribute-name strings for desk phone, soft phone, domain login,
 * switch and timestamp, Hashtables for extra phone, e-mail, messenger and communicator attributes,
 * a root path, subordinate switches and a search scope.
 */
using System.Collections;

namespace SyriFen.YA3 {
  /// <summary>
  /// OneLevel is value 0, so it is the default SearchType.
  /// </summary>
  public enum SearchType {
    OneLevel,
    Subfolder
  }

  public interface ILDAPSettings {
    string DeskPhoneProperty { get; set; }
    string DomainLoginProperty { get; set; }
    Hashtable OtherPhoneProperties { get; set; }
    Hashtable OtherEMailProperties { get; set; }
    Hashtable OtherMessengerProperties { get; set; }
    Hashtable OtherCommunicatorProperties { get; set; }
    string RootDirectoryPath { get; set; }
    string SoftPhoneProperty { get; set; }
    string[] SubordinateSwitches { get; set; }
    string SwitchProperty { get; set; }
    string TimeStampProperty { get; set; }
    SearchType SearchType { get; set; }
  }
}
