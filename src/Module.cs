/*
 * Declares the native functions that MiSslTunnel and ManagedCRTHelper call, as static extern
 * methods with no managed body. MethodImplOptions.Unmanaged marks each one as native code.
 * PreserveSig hands back the raw return value instead of turning it into an exception.
 * SuppressUnmanagedCodeSecurity skips the security stack walk on every call. The wrapper starts
 * the CRT through ManagedCRTHelper before its first tunnel call.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;

/// <summary>
/// Internal, so only code in this assembly can reach these entry points.
/// </summary>
internal class Module {
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int _DllMainCRTStartup(
        void* hinstDLL, 
        uint fdwReason, 
        void* lpvReserved);
    
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static void Sleep(
        uint milliseconds);
    
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int InterlockedExchange(
        int* target, 
        int value);
    
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static uint GetCurrentThreadId();
    
    /// <summary>
    /// CalculateVirtualMAC fills info.dn before this call and treats any nonzero return as failure.
    /// On success it reads six bytes from info.mac.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int MSA_GetMacAddress(
        IPPHONEMACINFO* info);
    
    /// <summary>
    /// The length in count bounds the copy; the target buffer must be at least that large.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe sbyte* strncpy(
        sbyte* target, 
        sbyte* source, 
        uint count);
    
    /// <summary>
    /// cfgFile must be a zero-terminated ANSI string that stays valid for the duration of the call.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int MiSslTunnelInit(
        sbyte* cfgFile);
    
    /// <summary>
    /// The wrapper casts the int straight to TunnelStatus, so a value outside 0 to 5 becomes an
    /// unnamed enum value instead of an error.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int MiSslTunnelQueryStatus();
    
    /// <summary>
    /// The caller frees mac right after this returns, so the native side cannot keep the pointer.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int MiSslTunnelGenerateCertRequest(
        sbyte* mac);
    
    /// <summary>
    /// Each wrapper casts these results to TunnelOperationResults. The wrapper's documented order
    /// is GenerateCertRequest, then SendCertRequest, then QueryCertificateStatus until SUCCESS,
    /// then RetrieveCertificate, and last StartTunnels.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int MiSslTunnelSendCertRequest();
    
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int MiSslTunnelQueryCertificateStatus();
    
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int MiSslTunnelRetrieveCertificate();
    
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int MiSslTunnelStartTunnels();
    
    /// <summary>
    /// Returns nothing, so StopTunnels has no way to report a failure.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static void MiSslTunnelStopTunnels();
    
    /// <summary>
    /// Starts and stops the native CRT of the library; ManagedCRTHelper calls them.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int __crt_dll_initialize();
    
    /// <summary>
    /// mterminate passes this result through unchanged and returns 0 if the call throws.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurityAttribute()]
    public extern static int __crt_dll_terminate();
}
