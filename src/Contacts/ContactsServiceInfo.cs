using System;
using System.Runtime.Serialization;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Holds only the version the contact store was last upgraded to; it is written and read under
	/// the single key "LastUpgradedVersion".
	/// </summary>
	[Serializable]
	public class ContactsServiceInfo : ISerializable
	{
        public Version lastUpgradedVersion;

        public ContactsServiceInfo()
        {
        }

        #region ISerializable Members

        /// <summary>
        /// Populates a System.Runtime.Serialization.SerializationInfo with the data needed to serialize the callers.
        /// </summary>
        /// <param name="info">The object to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("LastUpgradedVersion", this.lastUpgradedVersion);
        }

        /// <summary>
        /// This special constructor is used to deserialize values.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        protected ContactsServiceInfo(SerializationInfo info, StreamingContext context)
        {
            // A stream without "LastUpgradedVersion" leaves lastUpgradedVersion null instead of
            // failing deserialization, so readers must treat null as "never upgraded".
            try
            {
                this.lastUpgradedVersion = (Version)info.GetValue("LastUpgradedVersion", typeof(Version));
            }
            catch (SerializationException)
            {
            }
        }

        #endregion
	}
}
