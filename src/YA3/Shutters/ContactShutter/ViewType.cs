using System;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// The contact list a row, menu or information window was opened from: the user's own
	/// groups, the corporate directory, or search results.
	/// </summary>
	public enum ViewType
	{
		Personal,
		Corporate,
		Search
	}
}
