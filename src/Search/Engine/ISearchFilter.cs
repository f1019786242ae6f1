/*
 * Describes one search: query string or item, text or field matching, sort direction, inclusion
 * rules and whether results are associated.
 */
namespace SyriFen.Search.Engine
{
	public enum SearchType
	{
		Text,
		Field
	};

	public interface ISearchFilter
	{
		bool Ascending
		{
			get;
		}

		uint[] InclusionRules
		{
			get;
		}

		object SearchItem
		{
			get;
		}

		string SearchString
		{
			get;
		}

		SearchType SearchType
		{
			get;
		}

        bool AssociateResults
        {
            get;
        }
	}
}
