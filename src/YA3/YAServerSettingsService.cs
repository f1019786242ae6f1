/*
 * Defines server-wide settings and the service that reads, writes and announces them.
 * IYAServerSettings holds database settings, address and ports, a default account, sync type and
 * switch ids, and the licensing server. It also groups several directory sources: Active Directory
 * entries, LDAP settings, Elderix3300 directory entries and MiXML server settings.
 * IYAServerSettingsService exposes get and set plus two events, one for sync settings and one for
 * general settings.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriFen.Database;

namespace SyriFen.YA3 {
  /// <summary>
  /// Extending ISerializable means every implementer must provide GetObjectData. By the standard
  /// pattern, it also needs a constructor taking SerializationInfo and StreamingContext for
  /// deserialization.
  /// </summary>
  public interface IActiveDirectoryParams : System.Runtime.Serialization.ISerializable
  {
    string LdapPath { get; set; }
    string DomainName { get; set; }
    string LoginName { get; set; }
    string Password { get; set; }
    string Label { get; set; }
    string SchemeID { get; set;  }
    string FirstName { get; set; }
    string MiddleName { get; set; }
    string LastName { get; set; }
    string Address { get; set; }
    string CompanyName { get; set; }
    /// <summary>
    /// Phones, Emails, Messengers and Communicators are untyped Hashtables, matching the
    /// Other...Properties tables on ILDAPSettings.
    /// </summary>
    Hashtable Phones { get; set; }
    Hashtable Emails { get; set; }
    Hashtable Messengers { get; set; }
    Hashtable Communicators { get; set; }
    string CountryCode { get; set; }
    string DeskPhone { get; set; }
    string DeskPhoneModel { get; set; }
    string DiallingPrefix { get; set; }
    string DomainLogin { get; set; }
    /// <summary>
    /// ExtensionLength is a string here but an int on IYAAccountInfo, so moving a value such as "4"
    /// between them needs parsing.
    /// </summary>
    string ExtensionLength { get; set; }
    string Language { get; set; }
    string RegistrationCode { get; set; }
    string SoftPhone { get; set; }
    string SwitchIP { get; set; }
    string VoiceMailNumber { get; set; }
    string Groups { get; set; }
  }

  public interface IElderix3300DirectorySettings
  {
    string SwitchIP { get; set; }
    string UserID { get; set; }
    string Password { get; set; }
    string MiXMLServerIP { get; set; }
    /// <summary>
    /// The MiXML port is a string here and in IMiXMLServerSettings, unlike the int Port and
    /// ClientPort on IYAServerSettings.
    /// </summary>
    string MiXMLServerPort { get; set;}
    /// <summary>
    /// RequeryFrequency is a TimeSpan interval and StartTime a DateTime, so a schedule is described
    /// as a start moment plus a repeat period.
    /// </summary>
    TimeSpan RequeryFrequency { get; set; }
    DateTime StartTime {get; set;}
  }

  public interface IMiXMLServerSettings
  {
    string ServerIP { get; set; }
    string ServerPort {get; set;}
    TimeSpan Interval { get; set;}
    DateTime StartUpTime {get; set;}
  }

  /// <summary>
  /// ICloneable leaves copy depth to the implementer, so arrays such as SyncSwitchIDs or
  /// ActiveDirectorySettings may be shared between a clone and its source.
  /// </summary>
  public interface IYAServerSettings : System.ICloneable {
	  DbSettings DbSettings {get; set;}
    string IPAddress { get; set; }
    int Port { get; set; }
    int ClientPort {get; set;}
    IYAAccountInfo DefaultAccountInfo { get; set; }
    string GUID { get; set; }
    string ServerName { get; set; }
    YASyncType SyncType { get; set; }
    int[] SyncSwitchIDs { get; set; }
    /// <summary>
    /// Active Directory and Elderix3300 sources are arrays, so several of each can be configured,
    /// while LDAPSettings and MiXMLServerSettings hold one each.
    /// </summary>
    IActiveDirectoryParams[] ActiveDirectorySettings {get; set;}
    ILDAPSettings LDAPSettings { get; set; }
    IElderix3300DirectorySettings[] Elderix3300DirectorySettings { get; set; }
    IMiXMLServerSettings MiXMLServerSettings { get; set; }
    bool MultiServer { get; set; }
    string LicensingServerIP { get; set; }
    int LicensingServerPort { get; set; }
  }

  public interface IYAServerSettingsService {
    IYAServerSettings GetServerSettings();

    void SetServerSettings( IYAServerSettings settings );

    NamedObject GetActiveSyncObject();

    event YASyncSettingsChangedHandler YASyncSettingsChanged;

    event YAServerSettingsChangedHandler SettingsChanged;
  }
}
