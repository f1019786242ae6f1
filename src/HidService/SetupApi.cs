#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion // Using Directives

namespace SyriFen.HidService
{
	/// <summary>
	/// Wrapper around unmanaged native methods and declarations common in
    /// the Microsoft SetupApi taken from the DDK header file definitions.
    /// for use within DotNet managed code with the kernel.
	/// </summary>
	internal class SetupApi
	{
		#region Native Method Declarations
        /// <summary>
        /// SetupDiGetClassDevs.
        /// </summary>
        [ DllImport ( "Setupapi.dll", CharSet = CharSet.Auto ) ]
        public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, 
            [MarshalAs(UnmanagedType.LPStr)] string Enumerator, 
            IntPtr hwndParent, 
            uint Flags);

        /// <summary>
        /// SetupDiEnumDeviceInterfaces.
        /// </summary>
        [ DllImport ( "Setupapi.dll", CharSet = CharSet.Auto ) ]
        public static extern bool SetupDiEnumDeviceInterfaces( 
            [In] IntPtr DeviceInfoSet, 
            [In, MarshalAs(UnmanagedType.LPStruct)] SP_DEVINFO_DATA DeviceInfoData, 
            ref Guid InterfaceClassGuid, 
            [In] uint MemberIndex, 
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);


        /// <summary>
        /// SetupDiGetDeviceInterfaceDetailA.
        /// </summary>
        [ DllImport ( "Setupapi.dll", CharSet = CharSet.Auto ) ]
        public static extern bool SetupDiGetDeviceInterfaceDetailA( 
            [In] IntPtr DeviceInfoSet, 
            ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, 
            ref SP_DEVICE_INTERFACE_DETAIL_DATA_A DeviceInterfaceDetailData,
            [In] uint DeviceInterfaceDetailDataSize, 
            ref uint RequiredSize, 
            [Out, MarshalAs(UnmanagedType.LPStruct)] SP_DEVINFO_DATA DeviceInfoData);

        /// <summary>
        /// SetupDiDestroyDeviceInfoList.  Types were changed to match type of first parameter.
        /// </summary>
        [ DllImport ( "Setupapi.dll", CharSet = CharSet.Auto ) ]
        public static extern bool SetupDiDestroyDeviceInfoList ( 
            [In] IntPtr DeviceInfoSet );
		#endregion
	}
}
