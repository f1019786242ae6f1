// Stand-in for the native structure dtsMessage of the search engine library NHSEngine.dll (no
// registry serves it): a message from a running job to its callback: parameter block, result and
// command code. SyriFen.Search.Engine's NativeModule reaches it only through pointers; the indexing and the search
// are done by its CdtSearchWrapper.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 24)]
public struct dtsMessage
{
}
