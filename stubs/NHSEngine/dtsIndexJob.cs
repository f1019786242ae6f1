// Stand-in for the native structure dtsIndexJob of the search engine library NHSEngine.dll (no
// registry serves it): the description of an index job. SyriFen.Search.Engine's NativeModule reaches it only through
// pointers; the indexing and the search are done by its CdtSearchWrapper.
public struct dtsIndexJob
{
}
