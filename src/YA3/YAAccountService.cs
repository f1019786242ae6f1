using System.Collections;
using SyriFen.Contacts;

namespace SyriFen.YA3 {
  public delegate void AccountChangedEventHandler(object sender, AccountChangedEventArgs args);


  /// <summary>
  /// Server account store; the lookups ignore subscription status.
  /// </summary>
  public interface IYAAccountService {
    /// <summary>
    /// Gets infromation for the contact w/ no regard to the subscription status
    /// </summary>
    /// <param name="contact">Contact for which the information is needed</param>
    /// <returns>Account information</returns>
    IYAAccountInfo GetAccountInfo( SyriFen.Contacts.IContact contact );

    /// <summary>
    /// Gets contact information for the switch with a given IP address
    /// </summary>
    /// <param name="switchIPs">IP address of the switch that contacts belong to</param>
    /// <returns>Set of PBX accounts</returns>
    IYAAccountInfo[] GetAccountInfos( string[] switchIPs );

    /// <summary>
    /// Gets account info for a contact w/ no regard to subscription status
    /// </summary>
    /// <param name="contacts">Contacts for which the information is needed</param>
    /// <returns>Account information</returns>
    IYAAccountInfo[] GetAccountInfos( IContact[] contacts );

    /// <summary>
    /// Gets contact information for the switch with a given DB ID
    /// </summary>
    /// <param name="switchIDs">ID of the switch that contacts belong to</param>
    /// <returns>Set of PBX accounts</returns>
    IYAAccountInfo[] GetAccountInfos( int[] switchIDs );

    /// <summary>
    /// Gets all accounts in the system
    /// </summary>
    /// <returns>Account information</returns>
    IYAAccountInfo[] GetAccountInfos();

    /// <summary>
    /// Finds the account by Windows domain login.
    /// </summary>
    IYAAccountInfo GetAccountInfo(string domainLogin);

    /// <summary>
    /// Returns an array because several accounts can share one collaboration id.
    /// </summary>
    IYAAccountInfo[] GetAccountByCollabUserID(string collabUserID);
    
    IYAAccountInfo[] GetAccountByCollabServerIP(string serverIP);

    /// <summary>
    /// Associates contact with an account, replacing any previous association
    /// </summary>
    void SetAccountInfo( IYAAccountInfo info );

    void SetAccountInfos( IYAAccountInfo[] infos );

    /// <summary>
    /// Removes an account from the database, dissociating it from the 
    /// contact (if any)
    /// </summary>
    void RemoveAccountInfo( IYAAccountInfo info );

    /// <summary>
    /// Removes accounts from the database, dissociating it from the 
    /// contacts (if any)
    /// </summary>
    void RemoveAccountInfos( IYAAccountInfo[] infos );


    /// <summary>
    /// Associates account with a contact
    /// </summary>
    /// <param name="hash">
    /// Hashtable, indexed by IContact, whose value contains 
    /// information about the account to set for the contact</param>
    void SetAccountInfo( Hashtable hash );

    /// <summary>
    /// Associates the specified contact with specified account (info)
    /// </summary>
    void SetAccountInfo( IContact contact, IYAAccountInfo info );

    /// <summary>
    /// Removes accounts for the contact from the repository
    /// </summary>
    void RemoveAccountInfo( IContact[] list );

    /// <summary>
    /// Removes account from the repository
    /// </summary>
    void RemoveAccountInfo( IContact contact );


    /// <summary>
    /// Gets the contactIDs associated with the specified switch
    /// </summary>
    int[] GetContactsOnSwitch( int switchID );

    /// <summary>
    /// Triggers when account info changes.
    /// </summary>
    event AccountChangedEventHandler AccountsChanged;
  
  }
}
