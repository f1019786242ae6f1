#region Using Directives

using System.Collections.Generic;

#endregion

namespace SyriFen.HidService
{
	/// <summary>
	/// The connected devices, each with its device path.
	/// </summary>
	public class HidDevicePathsDictionary : Dictionary<IHidDeviceInformation, string>
	{
	}
}
