namespace MAPISharp
{
    /// <summary>
    /// IProfAdmin: GetProfileTable (4).
    /// </summary>
    internal partial class MAPIProfileAdmin
    {
        public virtual IMAPITable GetProfileTable()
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
    }
}
