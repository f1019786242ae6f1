/*
 * Holds a chat room's participants-type value and name as a serializable struct, writing both
 * under fixed keys and reading them back.
 */
using System;
using System.Runtime.Serialization;

namespace SyriFen.Collaboration
{
	[Serializable]
	public struct ChatRoomSettings : ISerializable
    {
        public int ParticipantsTypes;
        public string Name;

		public ChatRoomSettings(int participantsTypes, string name)
		{
            ParticipantsTypes = participantsTypes;
            Name = name;
		}

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ParticipantsTypes", ParticipantsTypes);
            info.AddValue("Name", Name);
        }

        /// <summary>
        /// Chaining to this(0, string.Empty) sets the defaults first, and each read is caught
        /// separately, so a missing key leaves only that field at zero or empty.
        /// </summary>
        public ChatRoomSettings(SerializationInfo info, StreamingContext context)
            :this(0, string.Empty)
		{
			try 
			{
				Name = info.GetString("Name");
			}
			catch (SerializationException)
			{
			}
			try 
			{
				ParticipantsTypes = info.GetInt32("ParticipantsTypes");
			}
			catch (SerializationException)
			{
			}
		}

		#endregion

    }
}
