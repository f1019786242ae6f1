using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// Where the client gets its telephony from; kept with the application settings.
	/// </summary>
	public enum TelephonySource
	{
		LanTelephony
	}
}
