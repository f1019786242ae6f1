using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// Raised by CallForwardProfilesService when the profiles, the destinations or the active
	/// profile change.
	/// </summary>
	public class CallForwardProfilesChangedEventArgs : EventArgs
	{
		public CallForwardProfilesChangedEventArgs()
		{
		}
	}
}
