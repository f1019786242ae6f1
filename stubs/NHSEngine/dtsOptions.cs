// Stand-in for the native structure dtsOptions of the search engine library NHSEngine.dll (no
// registry serves it): the engine-wide options. SyriFen.Search.Engine's NativeModule reaches it only through
// pointers; the indexing and the search are done by its CdtSearchWrapper.
public struct dtsOptions
{
}
