namespace MAPISharp
{
    using System;
    using MAPISharp.Internals;

    /// <summary>
    /// IAddrBook: OpenEntry (14), Advise (16), Unadvise (17), Details (22), GetPAB (25) and
    /// GetDefaultDir (27).
    /// </summary>
    internal partial class MAPIAddressBook
    {
        /// <summary>
        /// A null id opens the root container of the address book.
        /// </summary>
        public override IMAPIObject OpenEntry(byte[] id)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenEntryAt(14, id, 0);
            }
            finally
            {
                Leave();
            }
        }

        public virtual byte[] GetPersonalAddressBook()
        {
            return GetEntryID(25);
        }

        public virtual byte[] GetDefaultDirectory()
        {
            return GetEntryID(27);
        }

        /// <summary>
        /// Calls a method of the form (ULONG* lpcbEntryID, LPENTRYID* lppEntryID) and copies the
        /// id out of MAPI memory.
        /// </summary>
        private unsafe byte[] GetEntryID(int slot)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int cb = 0;
                byte* id = null;
                int hr = ((delegate* unmanaged[Stdcall]<void*, int*, byte**, int>)(*(void***)p)[slot])(p, &cb, &id);
                Check(hr, p);
                try
                {
                    return Error.ToBytes(cb, id);
                }
                finally
                {
                    if(id != null) System.MAPIFreeBuffer(id);
                }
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
                return AdviseAt(16, id, sink, (int)mask);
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
                UnadviseAt(17, ticket);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Shows the modal details dialog (DIALOG_MODAL, 1) of an entry without an owner window;
        /// it returns when the user closes the dialog. The lock is not held while the dialog is
        /// up.
        /// </summary>
        public virtual unsafe void Details(byte[] id)
        {
            void* p;
            try
            {
                Enter(true);
                ThrowIfDisposed();
                p = QueryInterface(null);
            }
            finally
            {
                Leave();
            }

            nuint ui = 0;
            fixed(byte* eid = id)
            {
                int hr = ((delegate* unmanaged[Stdcall]<void*, nuint*, void*, void*, int, byte*, void*, void*, char*, int, int>)(*(void***)p)[22])(p, &ui, null, null, id == null ? 0 : id.Length, eid, null, null, null, 0x00000001);
                if(hr < 0)
                {
                    try
                    {
                        Enter(true);
                        Check(hr, p);
                    }
                    finally
                    {
                        Leave();
                    }
                }
            }
        }
    }
}
