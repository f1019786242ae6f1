/*
 * Declares two login result shapes: the first carries IYAStartupSettings, the second
 * IYAAccountInfo, and each also carries an ILicense.
 */
using SyriFen.Licensing;

namespace SyriFen.YA3 {
  public interface IYAClientProfile {
    IYAStartupSettings YAStartupSettings { get; set; }
    ILicense License { get; set; }
  }

  public interface IYAClientProfile2 {
    IYAAccountInfo YAAccountInfo { get; set; }
    ILicense License { get; set; }
  }
}
