/*
 * Declares policy condition kinds and a service that updates one extension's PolicySet on a
 * switch; because the set is passed by ref, the callee may replace the caller's instance.
 */
namespace SyriFen.PolicyBasedForwarding {
  public enum PolicyConditionEnum {
    None,
    IsOneOf,
    IsNotOneOf
  }

  public interface IPolicyBasedForwardingUpdateService {
    void UpdatePolicy( string switchIP, string extension, ref PolicySet policySet, string userId );
  }
}
