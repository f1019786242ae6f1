/*
 * Declares administration of USB HID devices: sink subscription, a read of all device
 * configurations, add and update of a device with its button map, and delete by device information
 * alone.
 */
using SyriFen.HidService;

namespace SyriFen.YA3 {
  public interface IYAUSBDeviceAdminService {
    void SubscribeToChanges( YAUSBDeviceAdminSink sink );
    void UnSubscribeToChanges( YAUSBDeviceAdminSink sink );
    HidDeviceConfigurationsDictionary GetAllDevicesConfigurations();
    void AddUSBDevice( IHidDeviceInformation device, HidButtonsDictionary dictionary );
    void UpdateUSBDevice( IHidDeviceInformation device, HidButtonsDictionary dictionary );
    void DeleteUSBDevice( IHidDeviceInformation device );
  }
}
