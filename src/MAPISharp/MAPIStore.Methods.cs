namespace MAPISharp
{
    /// <summary>
    /// IMsgStore: Advise (14), Unadvise (15), OpenEntry (17), GetReceiveFolderTable (20).
    /// </summary>
    internal partial class MAPIStore
    {
        /// <summary>
        /// MAPI_BEST_ACCESS (0x10): opened for writing where the store allows it.
        /// </summary>
        public override IMAPIObject OpenEntry(byte[] id)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenEntryAt(17, id, 0x00000010);
            }
            finally
            {
                Leave();
            }
        }

        public virtual IMAPITable GetReceiveFolderTable()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenTable(20);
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
                return AdviseAt(14, id, sink, (int)mask);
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
                UnadviseAt(15, ticket);
            }
            finally
            {
                Leave();
            }
        }
    }
}
