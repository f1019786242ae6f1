/*
 * Names four change kinds; Add is value 0 and so the default Operation.
 */
namespace SyriFen.YA3 {
  public enum Operation {
    Add,
    Update,
    Remove,
    Reset
  }
}
