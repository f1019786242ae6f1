namespace MAPISharp.Internals
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// MAPINAMEID: a property set and either a numeric id (ulKind 0, MNID_ID) or a wide name
    /// (ulKind 1, MNID_STRING).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _MAPINAMEID
    {
        public _GUID* lpguid;
        public int ulKind;
        public void* Kind;
    }
}
