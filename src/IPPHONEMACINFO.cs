using System.Runtime.InteropServices;

/// <summary>
/// Native in/out block of MSA_GetMacAddress: the caller puts the directory number in dn as a
/// zero-terminated ANSI string, and the call fills mac with the six bytes of the virtual MAC
/// address derived from it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct IPPHONEMACINFO {
    public fixed sbyte dn[32];
    public fixed byte mac[6];
}
