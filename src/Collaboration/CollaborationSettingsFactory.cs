/*
 * Builds CollaborationSettings from the caller's owner, topic, password and visibility, with video
 * always on for everyone and audio off. When feature 9 is enabled, it turns on sharing, the user
 * list and layout changes, adds one chat room named by the localized participants string and picks
 * Style3. Otherwise all three options are off, there are no chats and the layout is Style1.
 */
using Library = SyriFen.Library;
using SyriFen.Framework;
using SyriFen.YA3;

namespace SyriFen.Collaboration
{
	public class CollaborationSettingsFactory
	{
		private CollaborationSettingsFactory()
		{

		}

		public static CollaborationSettings CreateDefaultCollaborationSettings
		(
			string ownerDN,
			string topic,
			string password,
			bool isPublic
		)
		{
			CollaborationSettings collabSettings = new CollaborationSettings();
			
			collabSettings.Topic = topic;
			collabSettings.Password = password;
			collabSettings.IsPublic = isPublic;
			
			collabSettings.IsVideoEnabled = true;
			collabSettings.VideoType = VideoType.AlwaysOnEveryone;
			
			collabSettings.IsAudioEnabled = false;

			collabSettings.Owner = ownerDN;

			if(App.FeatureTable[9].Enabled)
			{
				collabSettings.IsSharingEnabled = true;
				collabSettings.IsUserListVisible = true;
				collabSettings.IsLayoutChangeable = true;
                collabSettings.Chats = new ChatRoomSettings[] {
                    new ChatRoomSettings(
                        4
                        , Library.LocalizationHelper.LoadString("participants", YA3.ResourceHelper.GetResourceManager())) };

				collabSettings.Layout = LayoutType.Style3;
			}
			else
			{
				collabSettings.IsSharingEnabled = false;
				collabSettings.IsUserListVisible = false;
				collabSettings.IsLayoutChangeable = false;
				// Uses an empty array rather than null, so code reading Chats can loop over it
				// without a null check.
				collabSettings.Chats = new ChatRoomSettings[0];

				collabSettings.Layout = LayoutType.Style1;
			}

			return collabSettings;
		}
	}
}
