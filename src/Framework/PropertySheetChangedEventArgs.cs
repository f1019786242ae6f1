using System;

namespace SyriFen.Framework
{
	/// <summary>
	/// Tells that a property sheet's settings were changed by the user.
	/// </summary>
	public class PropertySheetChangedEventArgs : EventArgs
	{
	}
}
