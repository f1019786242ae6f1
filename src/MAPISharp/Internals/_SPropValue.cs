namespace MAPISharp.Internals
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// SPropValue: a tag, a pad and the value union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _SPropValue
    {
        public int ulPropTag;
        public int dwAlignPad;
        public _PV Value;
    }

    /// <summary>
    /// The value union of SPropValue; counted values (binary, multi-valued) share the
    /// { count, pointer } shape.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal unsafe struct _PV
    {
        [FieldOffset(0)] public short i;
        [FieldOffset(0)] public int l;
        [FieldOffset(0)] public float flt;
        [FieldOffset(0)] public double dbl;
        [FieldOffset(0)] public ushort b;
        [FieldOffset(0)] public long li;
        [FieldOffset(0)] public long ft;
        [FieldOffset(0)] public sbyte* lpszA;
        [FieldOffset(0)] public char* lpszW;
        [FieldOffset(0)] public _GUID* lpguid;
        [FieldOffset(0)] public int err;
        [FieldOffset(0)] public _SBinary bin;
        [FieldOffset(0)] public _SBinary MV;
    }

    /// <summary>
    /// SBinary and the multi-valued arrays: a count and a pointer to the elements.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _SBinary
    {
        public int cb;
        public void* lpb;
    }
}
