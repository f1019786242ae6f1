// Stand-in for the native structure dtsFileInfo of the search engine library NHSEngine.dll (no
// registry serves it): the name, display name, dates and size of a document. SyriFen.Search.Engine's NativeModule
// reaches it only through pointers; the indexing and the search are done by its CdtSearchWrapper.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 1624)]
public struct dtsFileInfo
{
}
