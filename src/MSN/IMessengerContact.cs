/*
 * One messenger contact as the program sees it; only Blocked can be set, and ToObject yields the
 * wrapped underlying object.
 */
namespace SyriFen.MSN {
    public interface IMessengerContact {
        bool Blocked { get; set; }
        bool CanPage { get; }
        string FriendlyName { get; }
        bool IsSelf { get; }
        string ServiceId { get; }
        string ServiceName { get; }
        string SigninName { get; }
        MISTATUSW Status { get; }
        object ToObject();
    }

}
