/*
 * Callback a Search caller supplies to receive its job's results.
 */
namespace SyriFen.Search.Engine
{
    public delegate void SearchCompleteHandler(ISearchResults result);
}
