namespace MAPISharp
{
    using MAPISharp.Internals;

    /// <summary>
    /// The WAB frees its memory through IWABObject::FreeBuffer rather than MAPIFreeBuffer and
    /// FreeProws.
    /// </summary>
    internal partial class WABObject
    {
        public virtual unsafe void MAPIFreeBuffer(void* ptr)
        {
            if(ptr != null && wo != null) IWABObject.FreeBuffer(wo, ptr);
        }

        /// <summary>
        /// Each row's values are a separate block, freed before the row set itself.
        /// </summary>
        public virtual unsafe void FreeProws(_SRowSet* rows)
        {
            if(rows == null) return;
            _SRow* row = &rows->aRow;
            for(int i = 0; i < rows->cRows; i++) MAPIFreeBuffer(row[i].lpProps);
            MAPIFreeBuffer(rows);
        }

        /// <summary>
        /// Releasing the address book also releases the IWABObject, which marks the WAB host
        /// disposed.
        /// </summary>
        public virtual unsafe void Release(IUnknown* u)
        {
            if(u == null) return;
            IUnknown.Release(u);
            if(u == (IUnknown*)ab && wo != null)
            {
                IUnknown.Release((IUnknown*)wo);
                wo = null;
                ab = null;
            }
        }
    }
}
