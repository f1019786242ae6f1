namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of SoundPlayer2Class.
    /// </summary>
    [ComImport, Guid("6C0C2CCD-693C-45BB-B8C7-FFA2B2B6152D"), CoClass(typeof(SoundPlayer2Class))]
    public interface SoundPlayer2 : ISoundPlayer
    {
    }
}
