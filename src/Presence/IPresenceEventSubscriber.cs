/*
 * Exposes one read-only value: the presence login name tied to a subscriber.
 */
namespace SyriFen.Presence {
  public interface IPresenceEventSubscriber {
    string PresenceContactLoginName { get; }
  }
}
