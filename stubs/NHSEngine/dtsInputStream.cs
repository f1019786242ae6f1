// Stand-in for the native structure dtsInputStream of the search engine library NHSEngine.dll (no
// registry serves it): a document handed to the indexer: name, size, dates, the owner's data and
// its read, seek and close callbacks, display name and field data (32-bit layout, up to offset 50).
// SyriFen.Search.Engine's NativeModule reaches it only through pointers; the indexing and the search are done by
// its CdtSearchWrapper.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 50)]
public struct dtsInputStream
{
}
