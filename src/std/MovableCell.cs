using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct MovableCell
    {
        /// <summary>
        /// Moves the cell at the source pointer into the destination through native code; both
        /// pointers must be valid.
        /// </summary>
        public unsafe static void MoveFrom(MovableCell* t, MovableCell* @as)
        {
            Module1.mb(t, @as);
        }
    }
}
