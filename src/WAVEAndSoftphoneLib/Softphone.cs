namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of SoftphoneClass: the softphone calls and its events.
    /// </summary>
    [ComImport, Guid("1B68EF6D-06FC-4C39-9963-E2124BD43F89"), CoClass(typeof(SoftphoneClass))]
    public interface Softphone : ISoftphone, _ISoftphoneEvents_Event
    {
    }
}
