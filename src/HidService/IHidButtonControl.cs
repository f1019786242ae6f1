/*
 * Describes one HID button by read-only usage page and usage id, with an editable name and a
 * separate functional comparison.
 */
namespace SyriFen.HidService {
  public interface IHidButtonControl {
    ushort HidUsagePage { get; }
    ushort HidUsageId { get; }
    string Name { get; set; }
    bool FunctionallyEquals( object obj );
  }
}
