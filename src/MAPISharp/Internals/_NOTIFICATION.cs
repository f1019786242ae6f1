namespace MAPISharp.Internals
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// NOTIFICATION: the event type, a pad and the union of the event blocks; only the object
    /// and table blocks are read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _NOTIFICATION
    {
        public int ulEventType;
        public int ulAlignPad;
        public _NOTIFICATION_INFO info;
    }

    [StructLayout(LayoutKind.Explicit)]
    internal struct _NOTIFICATION_INFO
    {
        [FieldOffset(0)] public _OBJECT_NOTIFICATION obj;
        [FieldOffset(0)] public _TABLE_NOTIFICATION tab;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _OBJECT_NOTIFICATION
    {
        public int cbEntryID;
        public byte* lpEntryID;
        public int ulObjType;
        public int cbParentID;
        public byte* lpParentID;
        public int cbOldID;
        public byte* lpOldID;
        public int cbOldParentID;
        public byte* lpOldParentID;
        public int* lpPropTagArray;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct _TABLE_NOTIFICATION
    {
        public int ulTableEvent;
        public int hResult;
        public _SPropValue propIndex;
        public _SPropValue propPrior;
        public _SRow row;
        public int ulPad;
    }
}
