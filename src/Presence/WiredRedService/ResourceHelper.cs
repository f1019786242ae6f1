/*
 * Lazily creates one ResourceManager for the Messages resources embedded in this assembly and
 * caches it; the server service loads its localized login name through it.
 */
using System.Reflection;
using System.Resources;

namespace SyriFen.Presence.WiredRedService
{
	internal class ResourceHelper
	{
		private static ResourceManager rm = null;
		private ResourceHelper() {}

		public static ResourceManager GetResourceManager()
		{
			if (ResourceHelper.rm == null)
			{
				ResourceHelper.rm = new ResourceManager("SyriFen.Presence.WiredRedService.Messages", Assembly.GetExecutingAssembly());
			}

			return ResourceHelper.rm;
		}
	}
}
