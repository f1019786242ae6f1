namespace MAPISharp.Internals
{
    /// <summary>
    /// The WAB's IWABObject: it owns the memory the WAB hands out (FreeBuffer, slot 6).
    /// </summary>
    internal unsafe struct IWABObject
    {
        public void** lpVtbl;

        public static int FreeBuffer(IWABObject* wo, void* p)
        {
            return ((delegate* unmanaged[Stdcall]<IWABObject*, void*, int>)wo->lpVtbl[6])(wo, p);
        }
    }
}
