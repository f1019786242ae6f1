/*
 * Declares a registry of ICorporateDirectoryProvider objects with register, unregister and lookup
 * calls and a RegistryChanged event, plus a LoginEventHandler delegate for login notifications.
 */
using System;

namespace SyriFen.CorporateDirectory {

  public delegate void LoginEventHandler( object sender, LoginEventArgs args );

  public interface ICorporateDirectoryService {
    event EventHandler RegistryChanged;
    ICorporateDirectoryProvider[] GetProviders();
    ICorporateDirectoryProvider GetProvider( string providerName );
    void Register( ICorporateDirectoryProvider provider );
    void Unregister( ICorporateDirectoryProvider provider );
  }
}
