/*
 * Hands out one shared ResourceManager for the PIM message strings. It is created from the
 * executing assembly on the first request and reused afterwards, and the private constructor
 * leaves the class static-only.
 */
using System.Resources;
using System.Reflection;
using System.Runtime.Remoting;

using SyriFen.Search.Engine;

using SyriFen.Branding;
using SyriFen.Controls;
using SyriFen.Library;
using static SyriFen.Framework.App;

namespace SyriFen.DesktopAssistant.PIM
{
	internal class ResourceHelper
	{
		private ResourceHelper()
		{
		}
		
		private static System.Resources.ResourceManager rm;
		public static ResourceManager GetResourceManager()
		{
			if ( rm == null )
				rm = new ResourceManager( "SyriFen.DesktopAssistant.PIM.Messages", System.Reflection.Assembly.GetExecutingAssembly() );
			
			return rm;
		}
	}
}
