/*
 * Looks up localized strings from the SyriFen.Messages resources, creating one shared helper
 * lazily on the first GetString call.
 */
using System.Resources;

namespace SyriFen
{
  internal sealed class ResourceHelper
  {
    static ResourceHelper helper;
    ResourceManager resourceManager = new ResourceManager("SyriFen.Messages", typeof(ResourceHelper).Assembly);
    private ResourceHelper()
    {
    }

    internal static string GetString(string key)
    {
      if (helper == null) {helper = new ResourceHelper();}
      return helper.resourceManager.GetString(key);
    }
  }
}
