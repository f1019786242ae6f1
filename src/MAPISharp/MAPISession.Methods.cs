namespace MAPISharp
{
    using System.Runtime.InteropServices;
    using MAPISharp.Internals;

    /// <summary>
    /// IMAPISession: GetMsgStoresTable (4), OpenMsgStore (5), OpenAddressBook (6),
    /// GetStatusTable (8), OpenEntry (9), CompareEntryIDs (10), Advise (11), Unadvise (12) and
    /// Logoff (17).
    /// </summary>
    internal partial class MAPISession
    {
        public virtual IMAPITable GetStoreTable()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenTable(4);
            }
            finally
            {
                Leave();
            }
        }

        public virtual IMAPITable GetStatusTable()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenTable(8);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Opened without dialogs (MDB_NO_DIALOG, 1) and with MAPI_BEST_ACCESS (0x10).
        /// </summary>
        public virtual unsafe IMAPIStore OpenStore(byte[] id)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                void* store = null;
                fixed(byte* eid = id)
                {
                    int hr = ((delegate* unmanaged[Stdcall]<void*, nuint, int, byte*, _GUID*, int, void**, int>)(*(void***)p)[5])(p, 0, id == null ? 0 : id.Length, eid, null, 0x00000011, &store);
                    Check(hr, p);
                }
                return new MAPIStore(System, store);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Opened without dialogs (AB_NO_DIALOG, 1); MAPI_W_ERRORS_RETURNED, when one of the
        /// address book providers failed, still gives the book.
        /// </summary>
        public virtual unsafe IMAPIAddressBook OpenAddressBook()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                void* ab = null;
                int hr = ((delegate* unmanaged[Stdcall]<void*, nuint, _GUID*, int, void**, int>)(*(void***)p)[6])(p, 0, null, 0x00000001, &ab);
                Check(hr, p);
                return new MAPIAddressBook(System, ab);
            }
            finally
            {
                Leave();
            }
        }

        public override IMAPIObject OpenEntry(byte[] id)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenEntryAt(9, id, 0x00000010);
            }
            finally
            {
                Leave();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool CompareEntryIDs(byte[] id0, byte[] id1)
        {
            if(id0 == null || id1 == null) return id0 == id1;

            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int result = 0;
                fixed(byte* e0 = id0)
                fixed(byte* e1 = id1)
                {
                    int hr = ((delegate* unmanaged[Stdcall]<void*, int, byte*, int, byte*, int, int*, int>)(*(void***)p)[10])(p, id0.Length, e0, id1.Length, e1, 0, &result);
                    Check(hr, p);
                }
                return result != 0;
            }
            finally
            {
                Leave();
            }
        }

        public virtual object Advise(byte[] id, IMAPIAdviseSink sink, MAPIObjectEventCode mask)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return AdviseAt(11, id, sink, (int)mask);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Session-wide subscription without an entry: critical errors (fnevCriticalError, 1).
        /// </summary>
        public virtual object Advise(IMAPIAdviseSink sink)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return AdviseAt(11, null, sink, 0x00000001);
            }
            finally
            {
                Leave();
            }
        }

        public virtual void Cancel(object ticket)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                UnadviseAt(12, ticket);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// The session is logged off before its pointer is released.
        /// </summary>
        protected override unsafe void OnDispose()
        {
            void* p = QueryInterface(null);
            if(p != null) ((delegate* unmanaged[Stdcall]<void*, nuint, int, int, int>)(*(void***)p)[17])(p, 0, 0, 0);
            base.OnDispose();
        }
    }
}
