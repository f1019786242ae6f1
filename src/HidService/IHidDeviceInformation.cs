/*
 * Describes a HID device by read-only vendor, product and version numbers, with editable vendor
 * and product names and an InformationEquals comparison.
 */
namespace SyriFen.HidService {
  public interface IHidDeviceInformation {
    ushort VendorId { get; }
    string VendorName { get; set; }
    ushort ProductId { get; }
    string ProductName { get; set; }
    ushort VersionNumber { get; }
    bool InformationEquals( object obj );
  }
}
