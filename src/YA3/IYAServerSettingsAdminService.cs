/*
 * Declares server-settings administration with two sink subscriptions, one for errors and one for
 * changes. It covers get and set of IYAServerSettings, discovery of directory attributes from
 * Active Directory or LDAP given a path and credentials, the current software version, and a
 * database settings check.
 */
using System.Collections;
using SyriFen.Database;

namespace SyriFen.YA3 {
  /// <summary>
  /// Interface defining required methods for the YA Administration service that
  /// manages general server settings.
  /// </summary> 
  public interface IYAServerSettingsAdminService {
    void SubscribeToErrorReporter( YAServerErrorOccuredEventSink sink );

    void UnSubscribeToErrorReporter( YAServerErrorOccuredEventSink sink );

    void SubscribeToChanges( YAServerSettingsAdminEventSink sink );

    void UnSubscribeToChanges( YAServerSettingsAdminEventSink sink );

    IYAServerSettings GetServerSettings();

    void SetServerSettings( IYAServerSettings settings );

    /// <summary>
    /// Both discovery calls return an untyped ArrayList, so the element type is not fixed by the
    /// signature.
    /// </summary>
    ArrayList GetActiveDirectoryProperties( string ldapPath, string username, string password );

    ArrayList GetLDAPProperties( string ldapPath, string username, string password );

		string GetCurrentSoftwareVersion();

    /// <summary>
    /// The verdict comes back as a bool and the reason through an out string, which the language
    /// requires every implementation to assign before returning.
    /// </summary>
    bool ValidateDatabaseSettings( DbSettings settings, out string errMessage );
  }
}
