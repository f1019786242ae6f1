/*
 * Pairs a screen-pop description with the ringtone tied to it, holding both as plain mutable
 * references that the constructor fills and the properties read and replace.
 */
using SyriFen.YA3.ConfigurationWindow;
using SyriFen.Framework;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class CallNotificationSettings
	{
		ScreenPopInfo screenPopInfo = null;
		Ringtone associatedRingtone = null;
		public CallNotificationSettings( ScreenPopInfo screenPopInfo, Ringtone associatedRingtone )
		{
			this.screenPopInfo = screenPopInfo;
			this.associatedRingtone = associatedRingtone;
		}
		
		public ScreenPopInfo ScreenPopInfo
		{
			get { return screenPopInfo; }
			set { screenPopInfo = value; }
		}
		
		public Ringtone AssociatedRingtone
		{
			get { return associatedRingtone; }
			set { associatedRingtone = value; }
		}
		
	}
}
