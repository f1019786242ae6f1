/*
 * Links a HID device's information to its path and its current and default button configurations,
 * and gives the text shown for the entry.
 */
using SyriFen.HidService;
using SyriFen.Library;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for USBDeviceEntry.
	/// </summary>
	internal class USBDeviceEntry
	{
		public IHidDeviceInformation device;
		public string path;
		public HidButtonsDictionary configuration;
		public HidButtonsDictionary defaultConfiguration;
		public USBDeviceEntry(IHidDeviceInformation device, string path)
		{
			this.device = device;
			this.path = path;
		}

		public override string ToString()
		{
			// A null device shows the localized "None" entry. An empty path puts the localized
			// unavailable word in parentheses before the product name, while a null path shows
			// only the product name.
			if(this.device == null)
			{
				return LocalizationHelper.LoadString("None", ResourceHelper.GetResourceManager());
			}
			else if(path == string.Empty)
			{
				return "(" + LocalizationHelper.LoadString("unavailable", ResourceHelper.GetResourceManager()) + ") " + device.ProductName;
			}
			else
			{
				return device.ProductName;
			}
		}
	}
}
