/*
 * Declares admin access to account records: sink-based change subscription, lookup for one
 * contact, an array of contacts or all accounts, and batch set and remove.
 */
using SyriFen.Contacts;

namespace SyriFen.YA3 {
  public interface IYAAccountAdminService {
  
    void SubscribeToChanges(YAAccountAdminEventSink sink);

    void UnSubscribeToChanges(YAAccountAdminEventSink sink);

    IYAAccountInfo GetAccount( IContact contact );

    IYAAccountInfo[] GetAccounts( IContact[] contacts );

    IYAAccountInfo[] GetAllAccounts();

    void SetAccounts( IYAAccountInfo[] info );

    void RemoveAccounts( IYAAccountInfo[] info );
  }
}
