/*
 * Declares server telephony monitoring: events for accounts entering and leaving monitoring, both
 * using AccountsMonitoredEventArgs, a device lookup per account, and the list of currently
 * monitored accounts.
 */
using SyriFen.Telephony;

namespace SyriFen.YA3 {
  public delegate void AccountsMonitoredEventHandler( object sender, AccountsMonitoredEventArgs args );

  public interface IYAServerTelephonyService {
    event AccountsMonitoredEventHandler AccountsMonitored;
    event AccountsMonitoredEventHandler AccountsUnMonitored;
    IDevice[] GetDevicesForAccount( IYAAccountInfo account );
    IYAAccountInfo[] GetMonitoredAccounts();
  }
}
