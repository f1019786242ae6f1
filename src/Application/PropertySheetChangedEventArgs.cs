using System;

namespace SyriFen.Application
{
	/// <summary>
	/// Raised by a property sheet when its content changed; the holder reads Dirty from the sheet.
	/// </summary>
	public class PropertySheetChangedEventArgs : EventArgs
	{
		public PropertySheetChangedEventArgs()
		{
		}
	}
}
