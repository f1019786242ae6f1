using System.Resources;
using System.Reflection;
using System.Globalization;

namespace SyriFen.PIM
{
	/// <summary>
	/// Strongly typed for accessing resources.
	/// </summary>
	public sealed class PimResources
	{
        private static readonly ResourceManager rm;
		private static CultureInfo culture;

		private PimResources()
		{
		}

		static PimResources()
		{
			rm = new ResourceManager("CoreLibrary.Messages", Assembly.GetExecutingAssembly());
            // The invariant culture is used until LoadCulture sets another one.
            culture = CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Get a given resource string for the PIM Library project. These strings are meant to be localized.
		/// </summary>
		/// <param name="name">The resource name.</param>
		/// <returns>A resource string from Messages.resx.</returns>
		public static string GetString(string name)
		{
			return rm.GetString(name, PimResources.culture);
		}

		/// <summary>
		/// Load the key user-readable strings for a given culture.
		/// </summary>
		/// <param name="cultureInfo">The culture that should be used on all classes.</param>
		public static void LoadCulture(CultureInfo cultureInfo)
		{
			// Culture-dependent label tables are cached elsewhere, so they are reloaded right
			// after the culture changes.
			PimResources.culture = cultureInfo;
			SyriFen.PIM.BaseClasses.LabelStrings.Load();
			SyriFen.PIM.WAB.Constants.Load();
		}
	}
}
