using System.Windows.Forms;

namespace SyriFen.YA3.ConfigurationWindow
{
	/// <summary>
	/// Called by the USB device programmer window with the way it was closed.
	/// </summary>
	public delegate void ProcessUSBDeviceProgrammerWindowResult(DialogResult result);
}
