namespace MAPISharp
{
    using System;
    using System.Runtime.InteropServices;
    using MAPISharp.Internals;

    /// <summary>
    /// Vtable calls that several MAPI interfaces share in the same shape, each at its own slot.
    /// Callers hold the system lock (Enter/Leave) and have checked ThrowIfDisposed.
    /// </summary>
    internal partial class MAPIObject
    {
        /// <summary>
        /// Raises the error of a failed call on the native object p with the object's own text.
        /// Warnings (positive codes such as MAPI_W_ERRORS_RETURNED) pass.
        /// </summary>
        protected unsafe void Check(int hr, void* p)
        {
            if(hr < 0) Throw(hr, IUnknown.GetLastError(p, hr));
        }

        /// <summary>
        /// Calls a method of the form (ULONG ulFlags, LPMAPITABLE* lppTable) and wraps the table.
        /// </summary>
        protected unsafe IMAPITable OpenTable(int slot)
        {
            void* p = QueryInterface(null);
            void* table = null;
            int hr = ((delegate* unmanaged[Stdcall]<void*, int, void**, int>)(*(void***)p)[slot])(p, 0, &table);
            Check(hr, p);
            return new MAPITable(System, table);
        }

        /// <summary>
        /// Calls an OpenEntry (cbEntryID, lpEntryID, lpInterface, ulFlags, lpulObjType, lppUnk)
        /// with the default interface; a null id opens the root of the object.
        /// </summary>
        protected unsafe IMAPIObject OpenEntryAt(int slot, byte[] id, int flags)
        {
            void* p = QueryInterface(null);
            int type = 0;
            void* u = null;
            fixed(byte* eid = id)
            {
                int hr = ((delegate* unmanaged[Stdcall]<void*, int, byte*, _GUID*, int, int*, void**, int>)(*(void***)p)[slot])(p, id == null ? 0 : id.Length, eid, null, flags, &type, &u);
                Check(hr, p);
            }
            return MAPIProp.Wrap(System, type, u);
        }

        /// <summary>
        /// Calls an Advise (cbEntryID, lpEntryID, ulEventMask, lpAdviseSink, lpulConnection); the
        /// ticket is the connection number.
        /// </summary>
        protected unsafe object AdviseAt(int slot, byte[] id, IMAPIAdviseSink sink, int mask)
        {
            void* p = QueryInterface(null);
            int conn = 0;
            IntPtr s = CreateSink(sink);
            try
            {
                fixed(byte* eid = id)
                {
                    int hr = ((delegate* unmanaged[Stdcall]<void*, int, byte*, int, void*, int*, int>)(*(void***)p)[slot])(p, id == null ? 0 : id.Length, eid, mask, (void*)s, &conn);
                    Check(hr, p);
                }
            }
            finally
            {
                Marshal.Release(s);
            }
            return conn;
        }

        /// <summary>
        /// Calls an Unadvise (ulConnection) with the number Advise gave out.
        /// </summary>
        protected unsafe void UnadviseAt(int slot, object ticket)
        {
            if(!(ticket is int)) Error.Raise("The ticket was not issued by Advise.");
            void* p = QueryInterface(null);
            int hr = ((delegate* unmanaged[Stdcall]<void*, int, int>)(*(void***)p)[slot])(p, (int)ticket);
            Check(hr, p);
        }

        /// <summary>
        /// A native IMAPIAdviseSink for a managed sink; the caller releases its reference once
        /// MAPI holds its own.
        /// </summary>
        protected static IntPtr CreateSink(IMAPIAdviseSink sink)
        {
            if(sink == null) throw new ArgumentNullException("sink");
            return Marshal.GetComInterfaceForObject(new MAPIAdviseSink(sink), typeof(_IMAPIAdviseSink));
        }
    }
}
