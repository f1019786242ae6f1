/*
 * Creates the resource manager for the assembly's message resources on first request and then
 * hands the same instance to all callers.
 */
using System.Resources;
using System.Reflection;

namespace SyriFen.YA3
{
	internal class ResourceHelper
	{
		private static System.Resources.ResourceManager rm;
	
		private ResourceHelper()
		{
		}

		public static ResourceManager GetResourceManager()
		{
 
			if( rm == null ) 
			{
				rm = new ResourceManager("SyriFen.YA3.Messages", Assembly.GetExecutingAssembly());
			}
			
			return rm;
		}		
	}
}
