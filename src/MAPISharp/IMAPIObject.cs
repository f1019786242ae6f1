namespace MAPISharp
{
    using System;

    /// <summary>
    /// Any wrapped MAPI object; disposing it releases the native object.
    /// </summary>
    public interface IMAPIObject : IDisposable
    {
    }
}
