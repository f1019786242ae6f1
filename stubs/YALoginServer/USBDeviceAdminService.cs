// Stand-in for the YA server's USB device administration (SyriFen.YA.Admin/IYAUSBDeviceAdminService):
// hands out the device button layouts of its data file. The client only reads them.
using System;
using SyriFen.HidService;
using SyriFen.YA3;

namespace Stubs.YALoginServer
{
	public class USBDeviceAdminService : MarshalByRefObject, IYAUSBDeviceAdminService
	{
		private readonly YAServerData data;

		public USBDeviceAdminService(YAServerData data)
		{
			this.data = data;
		}

		public HidDeviceConfigurationsDictionary GetAllDevicesConfigurations()
		{
			return data.Devices;
		}

		public void SubscribeToChanges(YAUSBDeviceAdminSink sink) { throw new NotSupportedException(); }
		public void UnSubscribeToChanges(YAUSBDeviceAdminSink sink) { throw new NotSupportedException(); }
		public void AddUSBDevice(IHidDeviceInformation device, HidButtonsDictionary dictionary) { throw new NotSupportedException(); }
		public void UpdateUSBDevice(IHidDeviceInformation device, HidButtonsDictionary dictionary) { throw new NotSupportedException(); }
		public void DeleteUSBDevice(IHidDeviceInformation device) { throw new NotSupportedException(); }

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
