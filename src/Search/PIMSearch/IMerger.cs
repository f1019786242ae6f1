/*
 * Declares separate comparers, filters and ref-based rewriters for two item sets, A and B, plus a
 * Merge that builds one item from a pair.
 */
using SyriFen.Contacts;

namespace SyriFen.Search.PIMSearch
{
	internal interface IMerger
		{
			int CompareA(object x, object y);
			int CompareB(object x, object y);
			int Compare(object x, object y);
			bool Merge(object a, object b, ref object item);
			bool FilterA(object item);
			bool MangleA(ref object item);
			bool FilterB(object item);
			bool MangleB(ref object item);
		}
	}
