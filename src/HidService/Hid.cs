/*
 * Declares the HID.DLL entry points that the controller classes use. HidControllerBase.HidOpenFile
 * calls them in this order: it reads the manufacturer and product strings, then the attributes,
 * then the preparsed data, then the capabilities, and finally the maximum usage list length.
 * HidController passes each input report and that preparsed data to HidP_GetUsagesEx to find the
 * buttons that are down. The preparsed data pointer is released through HidD_FreePreparsedData in
 * HidCloseFile.
 */
#region Using Directives

using System;
using System.Text;
using System.Runtime.InteropServices;

#endregion // Using Directives
    
namespace SyriFen.HidService
{
	/// <summary>
	/// Wrapper around unmanaged native methods.  Members and types supporting
    /// communication with modular Hid.dll
	/// </summary>
	internal class Hid
	{
		#region Native Method Declarations

        #region HID functions

        /// <summary>
        /// Fills buffer with the manufacturer text, and Unicode marshalling matches its wide
        /// characters. HidOpenFile passes the buffer capacity of 512 and ignores the return value.
        /// </summary>
        [ DllImport ( "HID.DLL", CharSet = CharSet.Unicode ) ]
        public static extern IntPtr HidD_GetManufacturerString(
            [In] IntPtr HidDeviceObject,
            StringBuilder buffer,
            [In] uint bufferLength);

        /// <summary>
        /// HidOpenFile reuses the same StringBuilder here, so this call refills the buffer that
        /// held the manufacturer text.
        /// </summary>
        [ DllImport ( "HID.DLL", CharSet = CharSet.Unicode ) ]
        public static extern IntPtr HidD_GetProductString(
            [In] IntPtr HidDeviceObject,
            StringBuilder buffer,
            [In] uint bufferLength);


        /// <summary>
        /// HidD_GetHidGuid.
        /// </summary>
		[ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
        public static extern void HidD_GetHidGuid(ref Guid HidGuid);

		/// <summary>
        /// HidD_GetAttributes.
		/// </summary>
		[ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
		public static extern bool HidD_GetAttributes(
			[In] IntPtr HidDeviceObject,
			[Out, MarshalAs(UnmanagedType.LPStruct)] HIDD_ATTRIBUTES Attributes);

		/// <summary>
		/// HidD_FreePreparsedData.
		/// </summary>
		[ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
		public static extern bool HidD_FreePreparsedData (
			[In] IntPtr PreparsedData);

		/// <summary>
		/// HidD_GetPreparsedData.
		/// </summary>
		[ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
		public static extern bool HidD_GetPreparsedData (
			[In] IntPtr HidDeviceObject,
			ref IntPtr PreparsedData);

        /// <summary>
        /// HidP_GetCaps.
        /// </summary>
        [ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
        public static extern IntPtr HidP_GetCaps(
            IntPtr PreparsedData,
            [Out, MarshalAs(UnmanagedType.LPStruct)] HIDP_CAPS Capabilities);

		/// <summary>
		/// HidP_MaxUsageListLength.
		/// </summary>
		[ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
		public static extern uint HidP_MaxUsageListLength(
			[In] HIDP_REPORT_TYPE ReportType,
			ushort UsagePage,
			[In] IntPtr PreparsedData);

		/// <summary>
		/// On entry, usageLength is the array capacity that HidP_MaxUsageListLength gave; on
		/// return, it is the count of usages currently down. ReadCallback walks only those first
		/// entries, and only when the result equals HIDP_STATUS_SUCCESS.
		/// </summary>
		[ DllImport ( "HID.DLL", CharSet = CharSet.Auto ) ]
        public static extern uint HidP_GetUsagesEx(
			[In] HIDP_REPORT_TYPE reportType,
			[In] ushort linkCollection,
			[In, Out, MarshalAs(UnmanagedType.LPArray)] USAGE_AND_PAGE[] buttonList,
			ref uint usageLength,
			[In] IntPtr preparsedData,
			[In] byte[] Report,
			[In] uint ReportLength);
		#endregion // HID functions
		#endregion // Native Method Declarations
	}
}
