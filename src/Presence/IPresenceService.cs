/*
 * Defines the base presence contract that IMSNMessengerService and IWiredRedService both extend:
 * listing and display-name search of contacts, per-contact status text and image, chat launch, the
 * local status, and add and remove events.
 */
using System.Drawing;
using SyriFen.Contacts;

namespace SyriFen.Presence {
  public delegate void StatusChangeHandler( object sender, StatusChangeEventArgs args );

  public interface IPresenceService {
    void Chat( IPresenceContact contact );
    IPresenceContact[] GetContactsByDisplayName( string name );
    IPresenceContact[] GetContacts();
    System.Drawing.Image GetStatusImage( IPresenceContact contact );
    string GetStatusString( IPresenceContact contact );
    event StatusChangeHandler ContactAdded;
    event StatusChangeHandler ContactRemoved;
    PresenceStatus LocalStatus { get; }  
  }
}
