// Stand-in for the native structure dtsOptions of the search engine library NHSEngine.dll (no
// registry serves it): the engine-wide options. 027's NativeModule reaches it only through
// pointers; the indexing and the search are done by 027's CdtSearchWrapper.
public struct dtsOptions
{
}
