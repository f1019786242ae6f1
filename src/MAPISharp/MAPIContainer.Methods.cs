namespace MAPISharp
{
    /// <summary>
    /// IMAPIContainer: GetContentsTable (14), GetHierarchyTable (15), OpenEntry (16).
    /// </summary>
    internal partial class MAPIContainer
    {
        public virtual IMAPITable GetContentsTable()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenTable(14);
            }
            finally
            {
                Leave();
            }
        }

        public virtual IMAPITable GetHierarchyTable()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenTable(15);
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
                return OpenEntryAt(16, id, 0);
            }
            finally
            {
                Leave();
            }
        }
    }
}
