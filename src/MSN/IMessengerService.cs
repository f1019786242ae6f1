/*
 * Read-only view of one messenger service, including the signed-in user's name and status on it.
 */
using System;

namespace SyriFen.MSN {
    public interface IMessengerService : IDisposable {
        string MyFriendlyName { get; }
        string MySigninName { get; }
        MISTATUS MyStatus { get; }
        string ServiceId { get; }
        string ServiceName { get; }
    }

}
