namespace MAPISharp.Internals
{
    /// <summary>
    /// A native COM object: a pointer to its table of methods. Every MAPI interface starts with
    /// QueryInterface (0), AddRef (1) and Release (2); slot 3 is GetLastError on all of them.
    /// </summary>
    internal unsafe struct IUnknown
    {
        public void** lpVtbl;

        public static uint Release(IUnknown* u)
        {
            return ((delegate* unmanaged[Stdcall]<IUnknown*, uint>)u->lpVtbl[2])(u);
        }

        /// <summary>
        /// Asks the object for the text of the error behind hres; null when it has none.
        /// </summary>
        public static _MAPIERROR* GetLastError(void* obj, int hres)
        {
            IUnknown* u = (IUnknown*)obj;
            _MAPIERROR* err = null;
            if(u == null) return null;
            int hr = ((delegate* unmanaged[Stdcall]<IUnknown*, int, uint, _MAPIERROR**, int>)u->lpVtbl[3])(u, hres, 0, &err);
            return hr < 0 ? null : err;
        }
    }
}
