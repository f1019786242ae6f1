namespace MAPISharp.Internals
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// MAPIERROR as GetLastError returns it (narrow strings, no MAPI_UNICODE).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _MAPIERROR
    {
        public int ulVersion;
        public sbyte* lpszError;
        public sbyte* lpszComponent;
        public int ulLowLevelError;
        public int ulContext;
    }
}
