using MAPISharp;
using SyriFen.PIM.OutlookEx;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Testing facility for SyriFen.PIM.OutlookEx.
	/// </summary>
	public sealed class TestFacility
	{
		private TestFacility()
		{
			// deny instances
		}
		/// <summary>
		/// Creates an Outlook source for testing purposes
		/// </summary>
		public static IOutlookExPIMSource CreateSource(object system)
		{
			// system must be an IMAPISystem or the cast throws.
			return new PIMSource((IMAPISystem)system);
		}
	}
}
