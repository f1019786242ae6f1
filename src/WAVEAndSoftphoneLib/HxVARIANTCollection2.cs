namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of HxVARIANTCollection2Class.
    /// </summary>
    [ComImport, Guid("EBF4E1EB-F5DE-4331-AEC3-5007F734F73C"), CoClass(typeof(HxVARIANTCollection2Class))]
    public interface HxVARIANTCollection2 : IHxVARIANTCollection
    {
    }
}
