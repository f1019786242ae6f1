namespace MAPISharp
{
    using System;
    using MAPISharp.Internals;

    /// <summary>
    /// IMAPITable: Advise (4), Unadvise (5), SetColumns (7), GetRowCount (9), SeekRow (10) and
    /// QueryRows (19).
    /// </summary>
    internal partial class MAPITable
    {
        public virtual unsafe void SetColumns(int[] tags)
        {
            if(tags == null) throw new ArgumentNullException("tags");

            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int[] list = new int[tags.Length + 1];
                list[0] = tags.Length;
                Array.Copy(tags, 0, list, 1, tags.Length);
                fixed(int* t = list)
                {
                    int hr = ((delegate* unmanaged[Stdcall]<void*, int*, int, int>)(*(void***)p)[7])(p, t, 0);
                    Check(hr, p);
                }
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// An empty array means the cursor is at the end of the table.
        /// </summary>
        public virtual unsafe MAPIRow[] QueryRows(int count)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                _SRowSet* rows = null;
                int hr = ((delegate* unmanaged[Stdcall]<void*, int, int, _SRowSet**, int>)(*(void***)p)[19])(p, count, 0, &rows);
                Check(hr, p);
                if(rows == null) return new MAPIRow[0];
                try
                {
                    MAPIRow[] result = new MAPIRow[rows->cRows];
                    _SRow* row = &rows->aRow;
                    for(int i = 0; i < result.Length; i++)
                        result[i].Cells = Error.ToCells(row[i].lpProps, row[i].lpProps == null ? 0 : row[i].cValues);
                    return result;
                }
                finally
                {
                    System.FreeProws(rows);
                }
            }
            finally
            {
                Leave();
            }
        }

        public virtual unsafe int GetRowCount()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int count = 0;
                int hr = ((delegate* unmanaged[Stdcall]<void*, int, int*, int>)(*(void***)p)[9])(p, 0, &count);
                Check(hr, p);
                return count;
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Seeks to BOOKMARK_BEGINNING (0).
        /// </summary>
        public virtual unsafe void Reset()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int hr = ((delegate* unmanaged[Stdcall]<void*, nuint, int, int*, int>)(*(void***)p)[10])(p, 0, 0, null);
                Check(hr, p);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>
        /// Subscribes to fnevTableModified (0x100); the sink gets MAPITableEventInfo objects.
        /// </summary>
        public virtual unsafe object Advise(IMAPIAdviseSink sink)
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                void* p = QueryInterface(null);
                int conn = 0;
                IntPtr s = CreateSink(sink);
                try
                {
                    int hr = ((delegate* unmanaged[Stdcall]<void*, int, void*, int*, int>)(*(void***)p)[4])(p, 0x00000100, (void*)s, &conn);
                    Check(hr, p);
                }
                finally
                {
                    global::System.Runtime.InteropServices.Marshal.Release(s);
                }
                return conn;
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
                UnadviseAt(5, ticket);
            }
            finally
            {
                Leave();
            }
        }
    }
}
