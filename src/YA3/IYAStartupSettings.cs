/*
 * Lists the per-user startup settings carried by IYAClientProfile: identity and names, switch and
 * extension data, phone numbers, registration code, version, and feature flags.
 */
using System;
using SyriFen.Licensing;
using SyriFen.YA3;

namespace SyriFen.YA3 {

  public interface IYAStartupSettings {
    int ID { get; set; }
    string ContryCode { get; set; }
    string Language { get; set; }
    string DiallingPrefix { get; set; }
    string DPExtension { get; set; }
    string DPModel { get; set; }
    int ExtensionLength { get; set; }
    /// <summary>
    /// AccountCodeLength and ExtensionLength are ints, while the extension and switch values beside
    /// them are strings.
    /// </summary>
    int AccountCodeLength {get;set;}
    bool Professional { get; set; }
    string RegistrationCode { get; set; }
    string SPExtension { get; set; }
    string SwitchIP { get; set; }
    string UserID { get; set; }
    string WRID { get; set; }
    string VoiceMailNumber { get; set; }
    string Version { get; set; }
    bool AutoAnswerEnabled { get; set; }
    bool DoNotDisturbEnabled { get; set; }
    bool CallFowardingEnabled { get; set; }
    bool ChatEnabled { get; set; }
    bool MsnEnabled { get; set; }
    bool SoftPhoneEnabled { get; set; }
    string FirstName { get; set; }
    string MiddleName { get; set; }
    string LastName { get; set; }
    bool FromActiveDirectory {get; set;}
    /// <summary>
    /// MonitorUser also appears on IYAAccountInfo, which IYAClientProfile2 carries in place of this
    /// interface.
    /// </summary>
    bool MonitorUser {get; set;}
  }
}
