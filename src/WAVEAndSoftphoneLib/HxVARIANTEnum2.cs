namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of HxVARIANTEnum2Class.
    /// </summary>
    [ComImport, Guid("083AA993-A7D0-4EC5-B4C8-79DA9151117B"), CoClass(typeof(HxVARIANTEnum2Class))]
    public interface HxVARIANTEnum2 : IHxVARIANTEnum
    {
    }
}
