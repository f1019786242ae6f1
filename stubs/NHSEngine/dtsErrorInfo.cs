// Stand-in for the native structure dtsErrorInfo of the search engine library NHSEngine.dll (no
// registry serves it): the errors of a job: five message strings and an error code. SyriFen.Search.Engine's
// NativeModule reaches it only through pointers; the indexing and the search are done by its
// CdtSearchWrapper.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 40)]
public struct dtsErrorInfo
{
}
