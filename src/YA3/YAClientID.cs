/*
 * Carries a client's user id and an optional license, and serializes both by hand under the keys
 * "userID" and "license". The id is fixed once constructed, while the license can be replaced
 * later. On deserialization a missing entry leaves its field null.
 */
using System;
using System.Runtime.Serialization;

using SyriFen.Licensing;

namespace SyriFen.YA3 {
	[Serializable]
	public class YAClientID : IYAClientID, ISerializable {
		private readonly string userID;

		private ILicense license;

		public YAClientID(string userID) {
			this.userID = userID;
		}

		public YAClientID(string userID, ILicense license) {
			this.userID = userID;
			this.license = license;
		}

		#region IYAClientID Members

		public string UserID {
			get {
				// A null id is reported as an empty string, but the field itself stays null and
				// GetObjectData writes it as null.
				if (userID == null) {
					return string.Empty;
				}

				return userID;
			}
		}

		public ILicense License {
			get {return this.license;}
			set {this.license = value;}
		}
		#endregion

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("userID", this.userID);
			info.AddValue("license", this.license);
		}

		protected YAClientID(SerializationInfo info, StreamingContext context) {
			try {
				this.userID = info.GetString("userID");
			}
			catch (SerializationException) {
				// do nothing, leave as null...
			}

			try {
				this.license = info.GetValue("license", typeof(ILicense)) as ILicense;
			}
			catch (SerializationException) {
				// do nothing, leave as null...
			}
		}
	}
}
