/*
 * Exception whose message is the localized rs_no_search_fields resource string.
 */
namespace SyriFen.Search.KMSearch
{
	using System;

	public class NoSearchFieldException : System.ApplicationException 
	{
		public NoSearchFieldException ()
			: base (ResourceHelper.GetString ("rs_no_search_fields"))
		{
			// do nothing
		}
	}
}
