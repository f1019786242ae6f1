/*
 * Adds telephony state, a UID, a status message, an online flag and a chat flag to a presence
 * contact; IComparable lets the default comparer of Array.Sort order contacts.
 */
using System;
using SyriFen.Contacts;

namespace SyriFen.Presence.WiredRedService {

  /// <summary>
  /// OnHook is value 0, so it is the default TelephonyStatus.
  /// </summary>
  public enum TelephonyStatus {
    OnHook,
    OffHook,
    Dnd,
    NotAvailable,
    Unknown,
    Forwarded,
    Offline
  }

  public interface IWiredRedContact : IPresenceContact, IComparable {
    TelephonyStatus TelephonyStatus { get; set; }
    string UID { get; }
    string StatusMessage { get; set; }
    bool IsOnline { get; }
    bool ChatEnabled { get; set; }
  }
}
