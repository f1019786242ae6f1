/*
 * Declares two login services that take the same IYAClientID and differ only in the profile type
 * they return.
 */
using SyriFen.YA3;

namespace SyriFen.YA3 {
  public interface IYALoginService {
    IYAClientProfile Login( IYAClientID clientID );
  }

  public interface IYALoginService2 {
    IYAClientProfile2 Login( IYAClientID clientID );
  }
}
