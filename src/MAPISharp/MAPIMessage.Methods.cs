namespace MAPISharp
{
    /// <summary>
    /// IMessage: GetRecipientTable (18).
    /// </summary>
    internal partial class MAPIMessage
    {
        public virtual IMAPITable GetRecipientTable()
        {
            try
            {
                Enter(true);
                ThrowIfDisposed();
                return OpenTable(18);
            }
            finally
            {
                Leave();
            }
        }
    }
}
