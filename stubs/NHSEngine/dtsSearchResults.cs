// Stand-in for the native structure dtsSearchResults of the search engine library NHSEngine.dll (no
// registry serves it): the hits of a search job. SyriFen.Search.Engine's NativeModule reaches it only through
// pointers; the indexing and the search are done by its CdtSearchWrapper.
public struct dtsSearchResults
{
}
