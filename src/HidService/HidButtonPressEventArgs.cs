#region Using Directives

using System;

#endregion

namespace SyriFen.HidService
{
	/// <summary>
	/// Provides event arguments for the <see cref="HidController.ButtonPressed"/> event.
	/// </summary>
	public class HidButtonPressEventArgs
	{
		/// <summary>
		/// The usage page.
		/// </summary>
		public UInt16 UsagePage;

		/// <summary>
		/// The usage ID.
		/// </summary>
		public UInt16 UsageId;

        /// <summary>
        /// .ctor.
        /// </summary>
        /// <param name="usagePage">Usage page.</param>
        /// <param name="usageId">UsageId.</param>
        public HidButtonPressEventArgs(UInt16 usagePage, UInt16 usageId)
        {
            // Both values are copied from one USAGE_AND_PAGE entry that HidP_GetUsagesEx returned
            // for a single input report.
            UsagePage = usagePage;
            UsageId = usageId;
        }
	}
}
