// Stand-in for the native structure dtsFileDate of the search engine library NHSEngine.dll (no
// registry serves it): a file date: 2-byte year, then month, day, hour, minute and second. SyriFen.Search.Engine's
// NativeModule reaches it only through pointers; the indexing and the search are done by its
// CdtSearchWrapper.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 7)]
public struct dtsFileDate
{
}
