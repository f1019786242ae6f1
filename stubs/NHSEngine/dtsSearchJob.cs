// Stand-in for the native structure dtsSearchJob of the search engine library NHSEngine.dll (no
// registry serves it): the description of a search job. 027's NativeModule reaches it only through
// pointers; the indexing and the search are done by 027's CdtSearchWrapper.
public struct dtsSearchJob
{
}
