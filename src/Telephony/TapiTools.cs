namespace SyriFen.Telephony
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Helpers over the Windows telephony API (tapi32.dll).
    /// </summary>
    public class TapiTools
    {
        private const int TapiVersion = 0x00020000;
        private const int LineTranslateOutputSize = 40;
        private const int DialableStringSizeOffset = 12;
        private const int DialableStringOffsetOffset = 16;

        /// <summary>
        /// Turns a canonical address such as "+1(613)5551234" into the string to dial from the
        /// user's current dialing location, as set in the Windows telephony options.
        /// </summary>
        /// <exception cref="InvalidOperationException">The telephony API refused the address.</exception>
        public string LineTranslateAddress(string canonicalAddress)
        {
            int size = 1024;
            while (true)
            {
                IntPtr output = Marshal.AllocHGlobal(size);
                try
                {
                    for (int i = 0; i < LineTranslateOutputSize; i += 4)
                    {
                        Marshal.WriteInt32(output, i, 0);
                    }
                    Marshal.WriteInt32(output, 0, size);

                    int result = lineTranslateAddress(IntPtr.Zero, 0, TapiVersion, canonicalAddress, 0, 0, output);
                    if (result != 0)
                    {
                        throw new InvalidOperationException("lineTranslateAddress failed with 0x" + result.ToString("X8") + " for " + canonicalAddress);
                    }

                    // dwNeededSize
                    int needed = Marshal.ReadInt32(output, 4);
                    if (needed > size)
                    {
                        size = needed;
                        continue;
                    }

                    int dialableSize = Marshal.ReadInt32(output, DialableStringSizeOffset);
                    int dialableOffset = Marshal.ReadInt32(output, DialableStringOffsetOffset);
                    return Marshal.PtrToStringAnsi(new IntPtr(output.ToInt64() + dialableOffset), dialableSize);
                }
                finally
                {
                    Marshal.FreeHGlobal(output);
                }
            }
        }

        [DllImport("tapi32.dll", CharSet = CharSet.Ansi, EntryPoint = "lineTranslateAddressA")]
        private static extern int lineTranslateAddress(IntPtr hLineApp, int dwDeviceID, int dwAPIVersion,
            string lpszAddressIn, int dwCard, int dwTranslateOptions, IntPtr lpTranslateOutput);
    }
}
