namespace MAPISharp.Internals
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// SRowSet: cRows rows follow the count in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _SRowSet
    {
        public int cRows;
        public _SRow aRow;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _SRow
    {
        public int ulAdrEntryPad;
        public int cValues;
        public _SPropValue* lpProps;
    }
}
