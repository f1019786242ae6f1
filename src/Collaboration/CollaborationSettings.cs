using System;
using System.Runtime.Serialization;

namespace SyriFen.Collaboration
{
	/// <summary>
	///		Base definition of a Configuration of Collaboration Service;
	/// </summary>
	[Serializable]
	public class CollaborationSettings : ISerializable, IComparable
	{
		/// <summary>
		///		Comparator of Collaboration Configurations
		/// </summary>
		public static CollaborationComparatorByOwner ComparatorByOwner = new CollaborationComparatorByOwner();

		/// <summary>
		/// Contact's distinguishedName. This parameter will be used by matrix to place the contact in the group hierarchy
		/// </summary>
		public string DN = String.Empty;
		
		/// <summary>
		/// Owner identifier (login).
		/// </summary>
		public string Owner = String.Empty;

		/// <summary>
		/// Owner display name.
		/// </summary>
		public string OwnerDisplayName = String.Empty;

		/// <summary>
		/// Collaboration topic
		/// </summary>
		public string Topic = String.Empty;
		
		/// <summary>
		/// Collaboration password
		/// </summary>
		public string Password = String.Empty;
		
		/// <summary>
		/// Collaboration Url suffix
		/// </summary>
		public string JoinCollabURLSufix = String.Empty;
		
		/// <summary>
		/// Indicates if the collaboration configuration is public
		/// </summary>
		public bool IsPublic;
		
		/// <summary>
		/// Indicates if the participants list is visible
		/// </summary>
		public bool IsUserListVisible = true;
		
		/// <summary>
		/// Indicates if audio is enabled
		/// </summary>
		public bool IsAudioEnabled;

        /// <summary>
        /// Indicates if sharing is enabled
        /// </summary>
        public bool IsSharingEnabled = true;

        /// <summary>
        /// Indicates if video is enabled
        /// </summary>
        public bool IsVideoEnabled = true;

        /// <summary>
        /// The video type
        /// </summary>
        public VideoType VideoType = VideoType.AlwaysOnEveryone;

        /// <summary>
		/// Collaboration scheduled timestamp
		/// </summary>
		public DateTime StartDateTime = DateTime.Now;

		/// <summary>
		///		Indicates if the collaboration is programmed (or now)
		/// </summary>
		public bool IsScheduled;

		/// <summary>
		/// Indicates if the layout is changeable
		/// </summary>
		public bool IsLayoutChangeable = true;

		/// <summary>
		/// Default collaboration layout
		/// </summary>
		public LayoutType Layout = LayoutType.Style1;

        /// <summary>
        /// Indicates if the collaboration is on hold
        /// </summary>
        public bool IsOnHold;

        /// <summary>
        /// Collaboration URL
        /// </summary>
        public string JoinCollabURL = String.Empty;

        /// <summary>
        /// Collaboration public URL
        /// </summary>
        public string JoinCollabPublicURL = String.Empty;

		/// <summary>
		/// Collaboration Chats
		/// </summary>
		public ChatRoomSettings[] Chats = new ChatRoomSettings[0];

        /// <summary>
        /// The user count
        /// </summary>
        public int UserCount;


		/// <summary>
		/// Field initializers give the defaults: user list, sharing, video and layout changes on,
		/// everyone's video always on, layout Style1, start time now, and an empty chat array.
		/// </summary>
		public CollaborationSettings()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="c"></param>
		public CollaborationSettings(CollaborationSettings c)
		{
            // Chats is not copied, so the copy keeps its own empty chat array rather than sharing
            // or repeating the source's chats.
            this.DN						= c.DN;
			this.Owner					= c.Owner;
			this.OwnerDisplayName		= c.OwnerDisplayName;
			this.Topic					= c.Topic;
			this.Password				= c.Password;
			this.JoinCollabURLSufix		= c.JoinCollabURLSufix;
			this.IsPublic				= c.IsPublic;
			this.IsUserListVisible		= c.IsUserListVisible;
			this.IsAudioEnabled			= c.IsAudioEnabled;
            this.IsSharingEnabled       = c.IsSharingEnabled;
            this.IsOnHold               = c.IsOnHold;
            this.IsVideoEnabled         = c.IsVideoEnabled;
			this.VideoType				= c.VideoType;
			this.IsScheduled			= c.IsScheduled;
			this.StartDateTime			= c.StartDateTime;
			this.IsLayoutChangeable		= c.IsLayoutChangeable;
			this.Layout					= c.Layout;
			this.JoinCollabURL			= c.JoinCollabURL;
			this.JoinCollabPublicURL	= c.JoinCollabPublicURL;
            this.UserCount              = c.UserCount;
		}


		/// <summary>
		/// Collaboration configuration constructor
		/// </summary>
		/// <param name="topic">Collaboration topic</param>
		/// <param name="password">Collabortion password</param>
		/// <param name="publicconf">Indicates if the conference is public</param>
		/// <param name="joinCollabURLSufix">Collaboration URL suffix</param>
		/// <param name="startnow">Indicates if the collaboration is programmed</param>
		/// <param name="startdt">Start timestamp</param>
		/// <param name="deflayout">Default layout</param>
		/// <param name="showuserlist">Indicates if the participants list is visible</param>
		/// <param name="isLayoutChangeable">Indicates if the layout is changeable</param>
        /// <param name="videotype">Indicates wheter or not collabroation has video turned on, off by hold, or off</param>
		/// <param name="isSharingEnabled">Indicates if sharing is possible</param>
		public CollaborationSettings(string topic, string password, bool publicconf, string joinCollabURLSufix, bool startnow, DateTime startdt, LayoutType deflayout, bool showuserlist, bool isLayoutChangeable, Collaboration.VideoType videotype, bool isSharingEnabled)
		{
			this.Topic					= topic;
			this.Password				= password;
			this.IsPublic				= publicconf;
			this.JoinCollabURLSufix		= joinCollabURLSufix;
			// The argument says whether to start now, so it is inverted: startnow true means not
			// scheduled.
			this.IsScheduled			= !startnow;
			this.StartDateTime			= startdt;
			this.Layout					= deflayout;
			this.IsUserListVisible		= showuserlist;
			this.IsLayoutChangeable		= isLayoutChangeable;
            this.VideoType = videotype;
			this.IsSharingEnabled		= isSharingEnabled;
		}


        #region ISerializable Members

        /// <summary>
        /// Every public field is written under its own name; the reading constructor must use the
        /// same keys or the value silently falls back to its default.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DN", DN);
            info.AddValue("Topic", Topic);
            info.AddValue("Password", Password);
            info.AddValue("IsPublic", IsPublic);
            info.AddValue("JoinCollabURLSufix", JoinCollabURLSufix);
            info.AddValue("IsScheduled", IsScheduled);
            info.AddValue("StartDateTime", StartDateTime);
            info.AddValue("Layout", Layout);
            info.AddValue("IsUserListVisible", IsUserListVisible);
            info.AddValue("IsLayoutChangeable", IsLayoutChangeable);
            info.AddValue("VideoType", VideoType);
            info.AddValue("IsSharingEnabled", IsSharingEnabled);
            info.AddValue("Chats", Chats);
            info.AddValue("Owner", Owner);
            info.AddValue("OwnerDisplayName", OwnerDisplayName);
            info.AddValue("IsAudioEnabled", IsAudioEnabled);
            info.AddValue("IsVideoEnabled", IsVideoEnabled);
            info.AddValue("IsOnHold", IsOnHold);
            info.AddValue("JoinCollabURL", JoinCollabURL);
            info.AddValue("JoinCollabPublicURL", JoinCollabPublicURL);
            info.AddValue("UserCount", UserCount);
        }

        /// <summary>
        /// Chains to the default constructor first so any entry absent from an older stream keeps
        /// its field initializer value, for example IsUserListVisible stays true.
        /// </summary>
        protected CollaborationSettings(SerializationInfo info, StreamingContext context)
            : this()
        {
            // Each entry is read in a separate try block so one missing key does not stop the rest
            // from loading.
            try
            {
                DN = info.GetString("DN");
            }
            catch (SerializationException)
            {
            }

            try
            {
                Topic = info.GetString("Topic");
            }
            catch (SerializationException)
            {
            }

            try
            {
                Password = info.GetString("Password");
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsPublic = info.GetBoolean("IsPublic");
            }
            catch (SerializationException)
            {
            }

            try
            {
                JoinCollabURLSufix = info.GetString("JoinCollabURLSufix");
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsScheduled = info.GetBoolean("IsScheduled");
            }
            catch (SerializationException)
            {
            }

            try
            {
                StartDateTime = info.GetDateTime("StartDateTime");
            }
            catch (SerializationException)
            {
            }

            try
            {
                Layout = (LayoutType)info.GetValue("Layout", typeof(LayoutType));
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsUserListVisible = info.GetBoolean("IsUserListVisible");
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsLayoutChangeable = info.GetBoolean("IsLayoutChangeable");
            }
            catch (SerializationException)
            {
            }

            try
            {
                // An unknown or absent video type leaves AlwaysOnEveryone, the initializer
                // default.
                VideoType = (VideoType)info.GetValue("VideoType", typeof(VideoType));
            }
            catch (SerializationException serializationException)
            {
                // If the video type doesn't exist, keep the default video type.
                serializationException.ToString();
            }

            try
            {
                IsSharingEnabled = info.GetBoolean("IsSharingEnabled");
            }
            catch (SerializationException)
            {
            }

            try
            {
                // Without a "Chats" entry the array stays empty rather than null.
                Chats = (ChatRoomSettings[])info.GetValue("Chats", typeof(ChatRoomSettings[]));
            }
            catch (SerializationException)
            {
            }

            try
            {
                Owner = info.GetString("Owner");
            }
            catch (SerializationException)
            {
            }

            try
            {
                OwnerDisplayName = info.GetString("OwnerDisplayName");
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsAudioEnabled = info.GetBoolean("IsAudioEnabled");
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsVideoEnabled = info.GetBoolean("IsVideoEnabled");
            }
            catch (SerializationException)
            {
            }

            try
            {
                IsOnHold = info.GetBoolean("IsOnHold");
            }
            catch (SerializationException)
            {
            }

            try
            {
                JoinCollabURL = info.GetString("JoinCollabURL");
            }
            catch (SerializationException)
            {
            }

            try
            {
                JoinCollabPublicURL = info.GetString("JoinCollabPublicURL");
            }
            catch (SerializationException)
            {
            }
            try
            {
                // Streams written before user counts were stored leave UserCount at zero.
                UserCount = info.GetInt32("UserCount");
            }
            catch (SerializationException)
            {
            }
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Sorts by owner display name only, unlike the comparer, which uses owner login and topic;
        /// a null or foreign object sorts as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            CollaborationSettings collab = obj as CollaborationSettings;
            if(collab == null)
                return -1;

            return string.Compare(this.OwnerDisplayName, collab.OwnerDisplayName);
        }

        #endregion
    }
}
