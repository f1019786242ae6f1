using System.Resources;

namespace SyriFen.Search.KMSearch {
	/// <summary>
	/// A wrapper around the resx file
	/// </summary>
	internal class ResourceHelper {
		/*******************************************
		 *
		 * helper - singleton instance
		 *
		 *******************************************/
		private static ResourceHelper helper;


		/*******************************************
		 *
		 * resourceManager - from the resx file
		 *
		 *******************************************/
		private readonly ResourceManager resourceManager = new ResourceManager("SyriFen.Search.KMSearch.Messages", typeof(ResourceHelper).Assembly);


		/*******************************************
		 *
		 * ResourceHelper - PRIVATE
		 *
		 *******************************************/
		private ResourceHelper() {
		}


		/*******************************************
		 *
		 * GetString - static GetString
		 *
		 *******************************************/
		internal static string GetString(string key) {
			// The lazy creation has no lock, so two threads may each build a helper; both load the
			// same resources.
			if (helper == null)
				helper = new ResourceHelper();
			// Returns null when the key is missing from the resources.
			return helper.resourceManager.GetString(key);
		}
	}
}
