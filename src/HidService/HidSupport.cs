#region Using Directives

using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// Constants of the native calls, and the listing of the connected HID devices.
	/// </summary>
	internal class HidSupport
	{
		/// <summary>
		/// What CreateFile returns when it fails.
		/// </summary>
		public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		/// <summary>
		/// CreateFile flag for a handle that allows asynchronous reads.
		/// </summary>
		public const uint FILE_FLAG_OVERLAPPED = 0x40000000;

		/// <summary>
		/// HIDP_STATUS_SUCCESS from hidpi.h.
		/// </summary>
		public const uint HIDP_STATUS_SUCCESS = 0x00110000;

		/// <summary>
		/// SetupDiGetClassDevs flags: only devices present now, listed by device interface.
		/// </summary>
		private const uint DIGCF_PRESENT = 0x00000002;
		private const uint DIGCF_DEVICEINTERFACE = 0x00000010;

		/// <summary>
		/// Gets the device paths of every HID device present.
		/// </summary>
		public static StringCollection GetConnectedHidDevicePaths()
		{
			StringCollection paths = new StringCollection();

			Guid hidGuid = Guid.Empty;
			Hid.HidD_GetHidGuid(ref hidGuid);

			IntPtr deviceInfoSet = SetupApi.SetupDiGetClassDevs(ref hidGuid, null, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
			if (deviceInfoSet == INVALID_HANDLE_VALUE)
			{
				return paths;
			}

			try
			{
				SP_DEVICE_INTERFACE_DATA interfaceData = new SP_DEVICE_INTERFACE_DATA();
				interfaceData.cbSize = Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DATA));

				// The enumeration ends when no interface is left at the index.
				for (uint index = 0; SetupApi.SetupDiEnumDeviceInterfaces(deviceInfoSet, null, ref hidGuid, index, ref interfaceData); index++)
				{
					SP_DEVICE_INTERFACE_DETAIL_DATA_A detailData = new SP_DEVICE_INTERFACE_DETAIL_DATA_A();
					detailData.cbSize = (IntPtr.Size == 8) ? 8 : 5;
					uint requiredSize = 0;

					if (SetupApi.SetupDiGetDeviceInterfaceDetailA(deviceInfoSet,
						ref interfaceData,
						ref detailData,
						(uint)Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DETAIL_DATA_A)),
						ref requiredSize,
						null))
					{
						paths.Add(detailData.DevicePath);
					}
				}
			}
			finally
			{
				SetupApi.SetupDiDestroyDeviceInfoList(deviceInfoSet);
			}

			return paths;
		}
	}
}
