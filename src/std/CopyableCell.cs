using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct CopyableCell
    {
        /// <summary>
        /// Copies one cell into another through native code; both pointers must point at valid
        /// cells.
        /// </summary>
        public unsafe static void CopyFrom(CopyableCell* t, CopyableCell* @as)
        {
            Module1.ma(t, @as);
        }
    }
}
