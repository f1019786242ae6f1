// Stand-in for the native structure dtsSearchResultsItem of the search engine library NHSEngine.dll
// (no registry serves it): one hit of a search job. SyriFen.Search.Engine's NativeModule reaches it only through
// pointers; the indexing and the search are done by its CdtSearchWrapper.
public struct dtsSearchResultsItem
{
}
