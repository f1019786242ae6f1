/*
 * Gives global access to a PIMIndex. The constructor stores the index and records itself as
 * Instance, so the most recently constructed service wins, and Instance is null before any is
 * built.
 */
using SyriFen.Search;
using SyriFen.Search.PIMSearch;
using System.Runtime.Remoting;
using System.Security.Principal;


namespace SyriFen.PIMSearch
{
	public class PIMIndexService
	{
		private PIMIndex pimIndex;
		private static PIMIndexService instance;
		internal PIMIndexService(PIMIndex pimIndex)
		{
			this.pimIndex = pimIndex;
			instance = this;
		}

		public static PIMIndexService Instance{
			get{ return instance;}
		}

		public PIMIndex PIMIndex{
			get{ return pimIndex;}
		}
	}
}
