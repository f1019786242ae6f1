/*
 * Extends IPresenceService with members that treat the msn and lcs sides separately, each with its
 * own enable flag and on-the-phone status setter. Contacts can be resolved from an existing
 * presence contact, from a login name and PresenceProvider, or matched from a directory IContact.
 * Three StatusChangeHandler events and ContactsReady report changes.
 */
using System;
using System.Windows.Forms;
using SyriFen.Contacts;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.Presence {
  public interface IMSNMessengerService : IPresenceService {
    event StatusChangeHandler ContactChanged;
		event StatusChangeHandler ContactStatusChanged;
		event StatusChangeHandler MyStatusChanged;
    event EventHandler ContactsReady;
    IPresenceContact GetContactByPresenceInfo( IPresenceContact contact );
    IPresenceContact GetContactByPresenceInfo(string loginName, PresenceProvider provider);
    void SetLcsOnThePhoneStatus(bool setOnThePhone);
    void SetMsnOnThePhoneStatus(bool setOnThePhone);
    /// <summary>
    /// Both flags are set in one call, so a caller changing one side must pass the current value
    /// for the other.
    /// </summary>
    void SetEnabled(bool msnEnabled, bool lcsEnabled);

    IPresenceContact MatchMessengerContact(IContact contact, PresenceProvider presenceProvider);
  }
}
