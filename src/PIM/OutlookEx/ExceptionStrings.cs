/*
 * Holds localized exception messages, which the static constructor loads from the resources; Load
 * can be called again to reload them.
 */
namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for ExceptionStrings.
	/// </summary>
	internal sealed class ExceptionStrings
	{
		static ExceptionStrings()
		{
			Load();
		}

		private ExceptionStrings()
		{
		}

		public static void Load()
		{
			DifferentProfile = PimResources.GetString("ProfileException.General");
		}

		public static string DifferentProfile;
	}
}
