using System;

namespace SyriFen.YA3.SettingsShutter
{
	/// <summary>
	/// Which setting a row of the settings shutter shows.
	/// </summary>
	public enum SettingsRowTypes
	{
		status,
		callForward,
		advisory,
		dnd,
		autoAnswer
	}
}
