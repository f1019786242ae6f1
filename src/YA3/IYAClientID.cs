/*
 * Identifies a client to the login services by a read-only user id and a settable ILicense.
 */
using SyriFen.Contacts;
using SyriFen.Licensing;
using SyriFen.YA3;

namespace SyriFen.YA3 {
  public interface IYAClientID {
    string UserID { get; }
    ILicense License { get; set; }
  }
}
