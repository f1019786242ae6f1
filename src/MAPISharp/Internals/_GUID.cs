namespace MAPISharp.Internals
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native GUID as MAPI lays it out (LPGUID, LPCIID, MAPINAMEID.lpguid).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        public unsafe fixed byte Data4[8];
    }
}
