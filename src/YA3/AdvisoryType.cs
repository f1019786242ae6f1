using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// Where the away ("advisory") message comes from: none, text the user typed, or the
	/// Outlook calendar.
	/// </summary>
	public enum AdvisoryType
	{
		NoAdvisory,
		TextBased,
		OutlookCalendar
	}
}
