namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of HxWave2Class: creating it with new makes an HxWave2Class.
    /// </summary>
    [ComImport, Guid("518454E4-5142-4BF9-9288-277651409218"), CoClass(typeof(HxWave2Class))]
    public interface HxWave2 : IHxWave
    {
    }
}
