/*
 * Describes one user's account: switch and extension data, desk and soft phone, collaboration
 * credentials and server, feature flags, web window options, and the server and WR endpoints with
 * their ports.
 */
namespace SyriFen.YA3 {
  public interface IYAAccountInfo {
    int AccountCodeLength { get; set; }
    bool AutoAnswer { get; set; }
    bool CallForward { get; set; }
    string CollabUsername { get; set; }
    string CollabScreenname { get; set; }
    string CollabPassword { get; set; }
    int CollabServerId { get; set; }
    string CollabServerIP { get; set; }
    /// <summary>
    /// CollabServerPort is a string while YAServerPort and WRServerPort are ints, so copying a port
    /// between them needs a conversion.
    /// </summary>
    string CollabServerPort { get; set; }
    bool CollabAdministrator { get; set; }
    int ContactID { get; set; }
    string CountryCode { get; set; }
    string DeskPhone { get; set; }
    string DeskPhoneModel { get; set; }
    string DiallingPrefix { get; set; }
    string DomainLogin { get; set; }
    bool DoNotDisturb { get; set; }
    int ExtensionLength { get; set; }
    string Language { get; set; }
    bool MonitorUser {get; set;}   // Use 3300 Telecom-User Monitor
    bool OnDemandPresence { get; set; }
    string RegistrationCode { get; set; }
    string SoftPhone { get; set; }
    int SwitchID { get; set; }
    /// <summary>
    /// SwitchIP and SwitchID both identify the switch; this interface itself does not keep the two
    /// in step.
    /// </summary>
    string SwitchIP { get; set; }  
    string VoiceMailNumber { get; set; }
    string WiredRedID { get; set; }
    string WebWindowURL { get; set; }
    bool WebWindowAlwaysOn { get; set; }
    bool WebWindowUserModifiable { get; set; }
    string YAServerIP { get; set; }
    int YAServerPort { get; set; }
    string WRServerIP { get; set; }
    int WRServerPort { get; set; }
  }

  /// <summary>
  /// IYAAccountInfo2 extends IYAAccountInfo with only a SchemeID, so any IYAAccountInfo2 can be
  /// passed where an IYAAccountInfo is expected, for example to IYAAccountAdminService.SetAccounts.
  /// </summary>
  public interface IYAAccountInfo2 : IYAAccountInfo {
    string SchemeID { get; set; }
	}
}
